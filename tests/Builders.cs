/*
 * Helpers that build test fixtures on disk. TempDir gives each test a private folder, Xdvdfs
 * writes a minimal Xbox disc image with a nested folder tree, and Stfs writes a minimal package
 * whose file table sits in its first data block and whose block chains sit in a hash table. The
 * other test files give these files to GameSetup, DlcStore, StfsPackage and XdvdfsReader.
 */
using System.Buffers.Binary;
using System.Text;

namespace Launcher.Tests;

/// <summary>A folder of its own for each test, removed afterwards.</summary>
public sealed class TempDir : IDisposable
{
    /// <summary>
    /// Each instance gets a new uniquely named folder under the system temp folder.
    /// </summary>
    public string Path { get; } = Directory.CreateTempSubdirectory("launcher-test-").FullName;

    public string File(string name, byte[]? data = null)
    {
        var path = System.IO.Path.Combine(Path, name);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path)!);
        // The default content is the name itself in ASCII, so every file is non-empty and differs
        // from the others; names with slashes create their subfolders first.
        System.IO.File.WriteAllBytes(path, data ?? Encoding.ASCII.GetBytes(name));
        return path;
    }

    /// <summary>
    /// Deletes recursively, so files made by the code under test go too.
    /// </summary>
    public void Dispose() => Directory.Delete(Path, true);
}

/// <summary>A file (Data set) or a folder (Children set) of a disc image.</summary>
public sealed record Node(string Name, byte[]? Data = null, params Node[] Children);

/// <summary>Writes XDVDFS disc images: each folder's entries form a chain sorted by name, each
/// pointing right to the next.</summary>
public static class Xdvdfs
{
    /// <summary>
    /// partition is the byte offset of the file system inside the image: 0 puts it at the start,
    /// and GameSetupTests also writes one at 0x2080000.
    /// </summary>
    public static void Write(string path, long partition, params Node[] root)
    {
        using var file = File.Create(path);
        // Next free 2048-byte sector. It starts at 34, past sector 32, which holds the volume
        // header at offset 0x10000.
        uint free = 34;
        (uint, uint) Put(byte[] data)
        {
            var sector = free;
            // Each write takes at least one sector, rounded up: 5000 bytes take 3 sectors and an
            // empty table takes 1.
            free += (uint)Math.Max(1, (data.Length + 2047) / 2048);
            // Sector numbers count from the partition start, not from the file start.
            file.Position = partition + sector * 2048L;
            file.Write(data);
            return (sector, (uint)data.Length);
        }
        (uint, uint) Folder(Node[] nodes)
        {
            var table = new MemoryStream();
            // Entries are sorted by name, ignoring case. Subfolders are written before their
            // parent's table, so a table always lands after its contents.
            var sorted = nodes.OrderBy(n => n.Name, StringComparer.OrdinalIgnoreCase).ToArray();
            for (var i = 0; i < sorted.Length; i++)
            {
                var n = sorted[i];
                var (sector, size) = n.Data is null ? Folder(n.Children) : Put(n.Data);
                // 14 fixed bytes plus the name, rounded up to a multiple of 4: "default.xex" has
                // 11 characters, giving 25 bytes, padded to 28.
                var entry = new byte[(14 + n.Name.Length + 3) & ~3];
                // The offset of the next entry, counted in 4-byte units from the table start;
                // after a 28-byte first entry it is 7. The last entry gets 0, which ends the
                // chain.
                var right = i + 1 < sorted.Length ? (table.Length + entry.Length) / 4 : 0;
                BinaryPrimitives.WriteUInt16LittleEndian(entry.AsSpan(2), (ushort)right);
                BinaryPrimitives.WriteUInt32LittleEndian(entry.AsSpan(4), sector);
                BinaryPrimitives.WriteUInt32LittleEndian(entry.AsSpan(8), size);
                // Attribute byte: 0x10 marks a folder, 0x80 a plain file.
                entry[12] = (byte)(n.Data is null ? 0x10 : 0x80);
                entry[13] = (byte)n.Name.Length;
                Encoding.ASCII.GetBytes(n.Name).CopyTo(entry, 14);
                table.Write(entry);
            }
            // The finished table is stored like file data, and its sector and length go into the
            // parent entry.
            return Put(table.ToArray());
        }
        // The root table is written after everything else, so it takes the highest sectors.
        var (rootSector, rootSize) = Folder(root);
        var header = new byte[28];
        // Magic string at offset 0, root table sector at 20, root table size at 24.
        Encoding.ASCII.GetBytes("MICROSOFT*XBOX*MEDIA").CopyTo(header, 0);
        BinaryPrimitives.WriteUInt32LittleEndian(header.AsSpan(20), rootSector);
        BinaryPrimitives.WriteUInt32LittleEndian(header.AsSpan(24), rootSize);
        // The header sits 0x10000 bytes into the partition, not into the file.
        file.Position = partition + 0x10000;
        file.Write(header);
    }
}

/// <summary>One file table entry of a package: Data null is a folder; a file that is not
/// Consecutive gets its blocks in reverse order, chained through the hash table.</summary>
public sealed record Item(string Name, byte[]? Data = null, int Parent = -1, bool Consecutive = true);

/// <summary>Writes STFS packages with one hash table per level and the file table in block 0.</summary>
public static class Stfs
{
    /// <summary>
    /// Block is the 4096-byte data block; Data is the header offset where the hash table starts and
    /// is written into the header at 0x340.
    /// </summary>
    const int Block = 0x1000, Data = 0xA000;

    public static string Write(string path, uint contentType, uint titleId, string displayName, params Item[] items)
    {
        // Block 0 is the file table, with one 0x40-byte entry per item at index * 0x40, so 64
        // entries fill it.
        var blocks = new List<byte[]> { new byte[Block] };
        // Maps a block to the one that follows it; it is filled only between blocks of the same
        // file.
        var next = new Dictionary<int, int>();
        for (var i = 0; i < items.Length; i++)
        {
            var item = items[i];
            var data = item.Data ?? [];
            // Rounded up: 10 bytes take 1 block, 4097 bytes take 2, and a folder with no data
            // takes 0.
            var count = (data.Length + Block - 1) / Block;
            var ids = Enumerable.Range(blocks.Count, count).ToArray();
            // Three blocks allocated at 1, 2 and 3 become 3, 2 and 1, so the data starts at block
            // 3 and the chain runs 3→2→1.
            if (!item.Consecutive) Array.Reverse(ids);
            for (var k = 0; k < count; k++)
            {
                blocks.Add(new byte[Block]);
                // The last block of a file gets no entry.
                if (k + 1 < count) next[ids[k]] = ids[k + 1];
            }
            // Each 4096-byte slice goes to its block in chain order; the last slice may be
            // shorter.
            for (var k = 0; k < count; k++) data.AsSpan(k * Block, Math.Min(Block, data.Length - k * Block)).CopyTo(blocks[ids[k]]);

            var entry = blocks[0].AsSpan(i * 0x40);
            Encoding.ASCII.GetBytes(item.Name).CopyTo(entry);
            // The low bits hold the name length, 0x80 marks a folder and 0x40 marks consecutive
            // blocks.
            entry[0x28] = (byte)(item.Name.Length | (item.Data is null ? 0x80 : 0) | (item.Consecutive ? 0x40 : 0));
            entry[0x29] = (byte)count;
            // Number of the first block, in one byte; 0 for items with no blocks.
            entry[0x2F] = (byte)(count > 0 ? ids[0] : 0);
            // Parent -1 is the root; otherwise it is the index of the folder's entry in items.
            BinaryPrimitives.WriteInt16BigEndian(entry[0x32..], (short)item.Parent);
            BinaryPrimitives.WriteInt32BigEndian(entry[0x34..], data.Length);
        }

        // Header area, the hash table block, then every data block, each shifted one block further
        // on.
        var file = new byte[Data + Block * (blocks.Count + 1)];
        // The file starts with the "CON " magic.
        Encoding.ASCII.GetBytes("CON ").CopyTo(file, 0);
        BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(0x340), Data);
        BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(0x344), contentType);
        BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(0x360), titleId);
        file[0x37B] = 1;
        file[0x37C] = 1;
        // Total number of data blocks.
        BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(0x395), (uint)blocks.Count);
        // The display name is UTF-16 big-endian at 0x411.
        Encoding.BigEndianUnicode.GetBytes(displayName).CopyTo(file, 0x411);
        // Each block has a 24-byte record in the hash table at Data; byte 0x17 of it holds the
        // next block number.
        foreach (var (from, to) in next) file[Data + from * 24 + 0x17] = (byte)to;
        // Block b sits at Data + (b + 1) * Block, right after the hash table block.
        for (var b = 0; b < blocks.Count; b++) blocks[b].CopyTo(file, Data + (b + 1) * Block);
        File.WriteAllBytes(path, file);
        return path;
    }
}
