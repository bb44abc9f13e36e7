/*
 * The constructor parses the fixed header into public metadata and the private layout fields every
 * later read depends on: where block data begins, how many hash-table copies sit at each level,
 * and how many blocks the package claims. ReadFileTable walks the file-table blocks into a flat
 * list whose Parent values are list indexes. ExtractTo replays that list, rebuilding paths from
 * the parent chain and copying each file block by block. BlockToOffset turns block numbers into
 * file offsets by skipping the interleaved hash blocks, and NextBlock follows chained blocks.
 * ReadAt repositions the one shared stream before each read, so calls on an instance must not
 * overlap.
 */
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Launcher;

/// <summary>Reads Xbox 360 STFS packages - the CON/LIVE/PIRS containers the game ships inside -
/// and unpacks them.</summary>
public sealed class StfsPackage : IDisposable
{
    public const uint MarketplaceContent = 2;
    private const int BlockSize = 0x1000;
    /// <summary>
    /// 170 entries of 24 bytes fill 4080 of a 4096-byte hash block, and the addressing code divides
    /// block numbers by this to find a block's table.
    /// </summary>
    private const int BlocksPerHashTable = 170;
    private const int HashEntrySize = 24;

    public string Magic { get; }
    public uint ContentType { get; }
    public uint TitleId { get; }
    public string DisplayName { get; }
    public string TitleName { get; }
    public bool IsSvod { get; }

    private readonly FileStream _file;
    private readonly long _dataStart;
    private readonly int _tablesPerLevel;
    /// <summary>
    /// Either 0 or 1; when it is 1, hash-block counts are doubled, and _tablesPerLevel is 1
    /// &lt;&lt; this.
    /// </summary>
    private readonly int _blockShift;
    /// <summary>
    /// Zero turns off every range check against it in ReadFileTable, ExtractTo and NextBlock.
    /// </summary>
    private readonly uint _totalBlocks;
    private readonly int _fileTableBlocks;
    private readonly uint _fileTableStart;

    private StfsPackage(FileStream file)
    {
        _file = file;
        // 0x1712 bytes reach the end of the last field read, the 0x80-byte title name at 0x1691.
        var head = new byte[0x1712];
        if (file.Length < head.Length || ReadAt(0, head) != head.Length)
            throw new InvalidDataException("File too small to be an Xbox 360 package.");

        Magic = Encoding.ASCII.GetString(head, 0, 4);
        if (Magic is not ("CON " or "LIVE" or "PIRS"))
            throw new InvalidDataException("Not an Xbox 360 package (no CON/LIVE/PIRS header).");

        // Header numbers are big-endian, except the file-table block count and start, which are
        // read little-endian below.
        var headerSize = BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(0x340));
        ContentType = BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(0x344));
        TitleId = BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(0x360));
        IsSvod = head[0x3A9] == 1;
        DisplayName = ReadUtf16Be(head, 0x411, 0x80);
        TitleName = ReadUtf16Be(head, 0x1691, 0x80);

        // Data starts after the header, padded up to a block boundary.
        _dataStart = (headerSize + BlockSize - 1) & ~(BlockSize - 1);

        var metaFlags = head[0x37B];
        _fileTableBlocks = BinaryPrimitives.ReadUInt16LittleEndian(head.AsSpan(0x37C));
        _fileTableStart = ReadInt24Le(head, 0x37E);
        _totalBlocks = BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(0x395));

        var productionBlock = (headerSize + BlockSize - 1) & 0xB000;
        var levelNTables = (metaFlags & 1) != 0;
        // Two table copies per level are assumed unless the masked header size equals 0xB000 or
        // flag bit 0 is set.
        _blockShift = productionBlock == 0xB000 || levelNTables ? 0 : 1;
        _tablesPerLevel = 1 << _blockShift;
    }

    public static StfsPackage Open(string path)
    {
        var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 64 * 1024);
        try
        {
            return new StfsPackage(file);
        }
        catch
        {
            // The caller never receives an object it could dispose, so a rejected file is closed
            // here.
            file.Dispose();
            throw;
        }
    }

    public List<Entry> ReadFileTable()
    {
        if (IsSvod)
            throw new NotSupportedException("SVOD packages (large on-disc style content) are not supported yet.");

        var entries = new List<Entry>();
        var block = new byte[BlockSize];
        var tableBlock = _fileTableStart;
        for (var i = 0; i < _fileTableBlocks; i++)
        {
            // A table block holds 0x40 entries of 0x40 bytes, exactly one 4096-byte block.
            ReadBlock(tableBlock, block);
            for (var slot = 0; slot < 0x40; slot++)
            {
                var off = slot * 0x40;
                // This byte packs the name length into its low six bits, with the directory and
                // consecutive flags in bits 7 and 6.
                var nameLen = block[off + 0x28] & 0x3F;
                if (nameLen == 0) return entries; // end of the table
                if (nameLen > 0x28) return entries; // bad entry, stop instead of guessing

                var flags = block[off + 0x28];
                var isDir = (flags & 0x80) != 0;
                var consecutive = (flags & 0x40) != 0;
                // Start block and count are 24-bit little-endian, unlike the big-endian parent and
                // size.
                var startBlock = ReadInt24Le(block, off + 0x2F);
                var blockCount = ReadInt24Le(block, off + 0x29);
                var parent = BinaryPrimitives.ReadInt16BigEndian(block.AsSpan(off + 0x32));
                var size = BinaryPrimitives.ReadUInt32BigEndian(block.AsSpan(off + 0x34));
                if (!isDir && _totalBlocks > 0 && startBlock >= _totalBlocks)
                    return entries; // guessed the file table wrong, don't walk garbage forever
                // -1 marks a root entry; any lower value ends the walk and keeps the entries read
                // so far.
                if (parent < -1) return entries;
                var name = Encoding.ASCII.GetString(block, off, nameLen);
                if (name.Any(c => c < 0x20 || c > 0x7E)) return entries;

                // An entry's list position is the index other entries name as Parent, so the order
                // must be kept.
                entries.Add(new Entry(name, isDir, consecutive, startBlock, blockCount, parent, size));
            }
            // Later table blocks are found through the hash chain rather than by adding one.
            tableBlock = NextBlock(tableBlock);
        }
        return entries;
    }

    /// <summary>Writes every file under <paramref name="destination"/>. Entry paths come from the
    /// container, so each one is checked against the destination folder before it is written -
    /// a package must not be able to write anywhere outside the install.</summary>
    public void ExtractTo(string destination, Action<long, long> progress = null)
    {
        var entries = ReadFileTable();
        // Directories are left out, so done equals total once the last file is written.
        var total = entries.Where(e => !e.IsDirectory).Sum(e => (long)e.Size);
        var done = 0L;
        var root = Path.GetFullPath(destination);
        // A drive root or a path given with a trailing separator already ends in one.
        var inside = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(root);

        var buffer = new byte[BlockSize];
        for (var i = 0; i < entries.Count; i++)
        {
            var e = entries[i];
            var path = Path.GetFullPath(Path.Combine(root, RelativePath(i, entries)));
            // Ending the prefix in a separator also rejects the root itself and sibling folders
            // that merely share its prefix.
            if (!path.StartsWith(inside, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Package entry escapes the install folder: " + e.Name);

            if (e.IsDirectory)
            {
                Directory.CreateDirectory(path);
                continue;
            }
            // Parent folders are created here too, so a file listed before its directory still has
            // a place to go.
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // Create overwrites an existing file, and a zero-size entry still leaves an empty file
            // because the loop does not run.
            using var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 64 * 1024);
            var remaining = (long)e.Size;
            var block = e.StartBlock;
            while (remaining > 0)
            {
                // Checked on every block, since later block numbers come from the chain.
                if (block >= _totalBlocks && _totalBlocks != 0)
                    throw new InvalidDataException($"{e.Name}: block {block} is outside the package.");
                ReadBlock(block, buffer);
                // Only the last block is partial: a 5000-byte file writes 4096 bytes and then 904.
                var chunk = (int)Math.Min(remaining, BlockSize);
                fs.Write(buffer, 0, chunk);
                remaining -= chunk;
                done += chunk;
                if (remaining > 0)
                    block = e.Consecutive ? block + 1 : NextBlock(block);
            }
            // Progress is reported once per file, after its last block.
            progress?.Invoke(done, total);
        }
    }

    // --- STFS block addressing --------------------------------------------------------

    private long BlockToOffset(uint blockIndex)
    {
        // Counts the data block plus each hash block stored before it. With shift 0, block 0 adds
        // one level-0 table, giving _dataStart + 0x1000; block 170 adds 2 at level 0 and 1 at
        // level 1, giving 173 blocks in.
        long hashBlocks = blockIndex;
        long shift = BlocksPerHashTable;
        for (var level = 0; level < 3; level++)
        {
            hashBlocks += ((long)blockIndex + shift) / shift << _blockShift;
            // Blocks below the current span need no higher table, so the loop stops early; at most
            // three levels count.
            if (blockIndex < shift) break;
            shift *= BlocksPerHashTable;
        }
        // << 12 multiplies by the 4096-byte block size.
        return _dataStart + (hashBlocks << 12);
    }

    private long Level0HashBlock(uint blockIndex)
    {
        if (blockIndex < BlocksPerHashTable) return 0;
        // With one table per level, block 170 gives 171 here, plus 1, returning hash block 172,
        // just before the data block at 173 that BlockToOffset gives it.
        long hb = blockIndex / BlocksPerHashTable * (BlocksPerHashTable + _tablesPerLevel);
        hb += ((long)blockIndex / (BlocksPerHashTable * BlocksPerHashTable) + 1) * _tablesPerLevel;
        if (blockIndex < BlocksPerHashTable * BlocksPerHashTable) return hb;
        return hb + _tablesPerLevel;
    }

    /// <summary>The hash entry lives in the table of the block it belongs to; /170 gives which of
    /// the level-0 tables holds it (+ the top-level table when there are several).</summary>
    private uint NextBlock(uint blockIndex)
    {
        var entry = new byte[HashEntrySize];
        var hashBlock = Level0HashBlock(blockIndex);
        // For example, block 171 uses the entry at byte 24 of its table.
        var offset = (blockIndex % BlocksPerHashTable) * HashEntrySize;
        // Each table copy is tried in turn, and the first pointer that is set and in range wins.
        for (var t = 0; t < _tablesPerLevel; t++)
        {
            ReadAt(_dataStart + ((hashBlock + t) << 12) + offset, entry);
            var next = ReadInt24Be(entry, 0x15); // next-block pointer at 0x15
            if (next == 0xFFFFFF) continue; // the 0xFFFFFF "none" marker
            if (_totalBlocks == 0 || next < _totalBlocks)
                return next;
        }
        return blockIndex + 1; // no valid pointer - assume contiguous
    }

    private void ReadBlock(uint blockIndex, byte[] buffer)
    {
        var got = ReadAt(BlockToOffset(blockIndex), buffer);
        // A short read at end of file leaves the tail zeroed instead of holding the previous
        // block's bytes.
        if (got < buffer.Length)
            Array.Clear(buffer, got, buffer.Length - got);
    }

    private int ReadAt(long offset, byte[] buffer)
    {
        _file.Position = offset;
        var total = 0;
        // Read may return fewer bytes than asked, so it loops until the buffer is full or the file
        // ends.
        while (total < buffer.Length)
        {
            var n = _file.Read(buffer, total, buffer.Length - total);
            if (n == 0) break;
            total += n;
        }
        return total;
    }

    private static uint ReadInt24Le(byte[] b, int o) =>
        (uint)b[o] | ((uint)b[o + 1] << 8) | ((uint)b[o + 2] << 16);

    private static uint ReadInt24Be(byte[] b, int o) =>
        ((uint)b[o] << 16) | ((uint)b[o + 1] << 8) | b[o + 2];

    private static string ReadUtf16Be(byte[] b, int offset, int length)
    {
        // The 0x80-byte field holds 64 UTF-16 characters; the text is cut at the first NUL and
        // trimmed.
        var s = Encoding.BigEndianUnicode.GetString(b, offset, length);
        var nul = s.IndexOf('\0');
        return (nul >= 0 ? s[..nul] : s).Trim();
    }

    /// <summary>Rebuilds an entry's path by walking the Parent chain up to the root (-1).</summary>
    private static string RelativePath(int index, List<Entry> entries)
    {
        var parts = new List<string>();
        // At most 64 segments are taken, so a Parent cycle cannot loop forever; an out-of-range
        // index also ends the walk.
        for (var steps = 0; index >= 0 && index < entries.Count && steps < 64; steps++)
        {
            // Inserting at the front puts the name nearest the root first.
            parts.Insert(0, SafeName(entries[index].Name));
            index = entries[index].Parent;
        }
        return Path.Combine(parts.ToArray());
    }

    private static string SafeName(string name)
    {
        // Dots and spaces are legal in file names on Windows - only the reserved characters are
        // replaced, and "." / ".." segments or empty names become "_".
        char[] invalid = Path.GetInvalidFileNameChars();
        var clean = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        return clean is "." or ".." || clean.Length == 0 ? "_" : clean;
    }

    public void Dispose() => _file.Dispose();

    /// <summary>
    /// Parent is an index into the list ReadFileTable returns, or -1 for the root; Size sets how
    /// many bytes ExtractTo copies.
    /// </summary>
    public sealed record Entry(string Name, bool IsDirectory, bool Consecutive,
        uint StartBlock, uint BlockCount, int Parent, uint Size);
}
