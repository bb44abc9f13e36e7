/*
 * Reads files out of an XDVDFS disc image without modifying it. Open probes a fixed list of
 * partition offsets for a volume descriptor 0x10000 bytes in and keeps the open stream plus the
 * root directory's sector and size. Each directory is a table of entries forming a binary tree
 * linked by offsets in 4-byte units. Find resolves one path segment at a time through
 * FindInDirectory for single lookups, while ExtractAll first lists every file with CollectFiles
 * and then copies each file's contiguous sectors. All reads share one FileStream and set its
 * position, so calls on one instance must not overlap.
 */
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Launcher;

/// <summary>
/// Minimal read-only reader for XDVDFS, the Xbox 360 disc filesystem.
/// </summary>
public sealed class XdvdfsReader : IDisposable
{
    /// <summary>
    /// Entry sector numbers are multiplied by this and added to the partition offset to get a byte
    /// position in the image.
    /// </summary>
    private const int SectorSize = 2048;
    private static readonly byte[] Magic = Encoding.ASCII.GetBytes("MICROSOFT*XBOX*MEDIA");
    /// <summary>
    /// Probed in this order; the first offset whose descriptor matches Magic is used.
    /// </summary>
    private static readonly long[] PartitionOffsets = { 0, 0xFD90000, 0x2080000, 0x18300000 };

    private readonly FileStream _file;
    private readonly long _partition;
    private readonly uint _rootSector;
    private readonly uint _rootSize;

    private XdvdfsReader(FileStream file, long partition, uint rootSector, uint rootSize)
    {
        _file = file;
        _partition = partition;
        _rootSector = rootSector;
        _rootSize = rootSize;
    }

    /// <summary>Null if the file isn't a recognisable XDVDFS partition.</summary>
    public static XdvdfsReader? Open(string imagePath)
    {
        FileStream? file = null;
        try
        {
            file = File.OpenRead(imagePath);
            // Magic followed by two little-endian uint32 values: the root directory table's sector
            // and its size in bytes.
            var buf = new byte[Magic.Length + 8];
            foreach (var offset in PartitionOffsets)
            {
                var pos = offset + 0x10000;
                // Offsets past the end of the file are skipped, so small images are still probed
                // at the offsets that fit.
                if (pos + buf.Length > file.Length) continue;
                file.Position = pos;
                if (file.Read(buf, 0, buf.Length) != buf.Length) continue;
                if (!buf.AsSpan(0, Magic.Length).SequenceEqual(Magic)) continue;
                var rootSector = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(Magic.Length));
                var rootSize = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(Magic.Length + 4));
                // The reader takes ownership of the stream here, so the dispose below runs only
                // when no offset matched or an I/O error occurred.
                return new XdvdfsReader(file, offset, rootSector, rootSize);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        file?.Dispose();
        return null;
    }

    public static bool IsXboxImage(string imagePath)
    {
        // Opens and at once disposes a reader just to test for the descriptor.
        using var r = Open(imagePath);
        return r is not null;
    }

    /// <summary>Copies one file out of the image. Path uses backslash or slash separators, case insensitive.</summary>
    public bool Extract(string relativePath, string destination)
    {
        var entry = Find(relativePath);
        // Missing paths and directories both give false; an empty path resolves to the root
        // directory, so it gives false too.
        if (entry is null || entry.Value.IsDirectory) return false;
        Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
        using var dst = File.Create(destination);
        // A file occupies consecutive sectors, so one seek and sequential reads copy it.
        _file.Position = _partition + entry.Value.Sector * (long)SectorSize;
        var buf = new byte[1024 * 1024];
        long remaining = entry.Value.Size;
        while (remaining > 0)
        {
            var n = _file.Read(buf, 0, (int)Math.Min(buf.Length, remaining));
            if (n <= 0) return false;
            dst.Write(buf, 0, n);
            remaining -= n;
        }
        return true;
    }

    /// <summary>
    /// True for directories as well as files; an empty path resolves to the root and so is true.
    /// </summary>
    public bool Exists(string relativePath) => Find(relativePath) is not null;

    /// <summary>Copies every file in the image under <paramref name="destination"/>. Read-only, the disc itself is never touched. Progress reports the bytes copied and the total.</summary>
    public void ExtractAll(string destination, Action<long, long>? progress = null, CancellationToken cancel = default)
    {
        var files = new List<(string path, uint sector, uint size)>();
        // Listing the whole tree first lets the total byte count be known before the first
        // progress report.
        CollectFiles(_rootSector, _rootSize, "", files, 0);
        var total = files.Sum(static f => (long)f.size);
        long done = 0;
        var full = Path.GetFullPath(destination);
        var buf = new byte[1024 * 1024];
        foreach (var (path, sector, size) in files)
        {
            cancel.ThrowIfCancellationRequested();
            // Collected paths use backslashes and the prefix check rejects anything resolving
            // outside the destination.
            var target = Path.GetFullPath(Path.Combine(full, path));
            // A disc image doesn't contain "..", but nobody wants a launcher writing outside its own folder.
            if (!target.StartsWith(full, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Unsafe path in the disc image: " + path);
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            using var dst = File.Create(target);
            _file.Position = _partition + sector * (long)SectorSize;
            long remaining = size;
            while (remaining > 0)
            {
                cancel.ThrowIfCancellationRequested();
                var n = _file.Read(buf, 0, (int)Math.Min(buf.Length, remaining));
                // A short read here throws, unlike Extract, which returns false; files already
                // written stay on disk.
                if (n <= 0) throw new EndOfStreamException("The disc image is truncated.");
                dst.Write(buf, 0, n);
                remaining -= n;
                done += n;
                progress?.Invoke(done, total);
            }
        }
    }

    /// <summary>
    /// Loads one directory table, adds each file with its backslash-joined path and recurses into
    /// subdirectories, with depth counting the nesting.
    /// </summary>
    private void CollectFiles(uint sector, uint size, string prefix, List<(string, uint, uint)> files, int depth)
    {
        // Sanity limits: a directory table over 64 MB or nested deeper than any real disc is skipped.
        if (size == 0 || size > 64u << 20 || depth > 32) return;
        var buf = new byte[(int)size];
        _file.Position = _partition + sector * (long)SectorSize;
        if (_file.Read(buf, 0, buf.Length) != buf.Length) return;
        // Every node of the binary tree is visited with a stack; the visited set stops cycles.
        var visited = new HashSet<int>();
        var stack = new Stack<int>();
        stack.Push(0);
        while (stack.Count > 0)
        {
            var offset = stack.Pop();
            // Offsets outside the table, too close to its end for the 14-byte header, or already
            // visited are skipped without abandoning the rest of the directory.
            if (offset < 0 || offset + 14 > buf.Length || !visited.Add(offset)) continue;
            // Entry layout: left and right child offsets (uint16), start sector, size, attribute
            // byte, name length, then the ASCII name.
            var left = BinaryPrimitives.ReadUInt16LittleEndian(buf.AsSpan(offset));
            var right = BinaryPrimitives.ReadUInt16LittleEndian(buf.AsSpan(offset + 2));
            // Both child fields at 0xFFFF mark a terminator rather than an entry; other nodes on
            // the stack are still visited.
            if (left == 0xFFFF && right == 0xFFFF) continue;
            var esector = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(offset + 4));
            var esize = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(offset + 8));
            var attr = buf[offset + 12];
            var nameLen = buf[offset + 13];
            if (offset + 14 + nameLen <= buf.Length)
            {
                var entryName = Encoding.ASCII.GetString(buf, offset + 14, nameLen);
                // Empty names, dot entries and names containing a separator or colon are not
                // collected, though their children are still followed, so no segment can climb out
                // of the destination.
                if (entryName.Length > 0 && entryName.IndexOfAny(new[] { '\\', '/', ':' }) < 0 && entryName != ".." && entryName != ".")
                {
                    var p = prefix.Length == 0 ? entryName : prefix + "\\" + entryName;
                    // Attribute bit 0x10 marks a directory; its own table is read with a fresh
                    // visited set.
                    if ((attr & 0x10) != 0) CollectFiles(esector, esize, p, files, depth + 1);
                    else files.Add((p, esector, esize));
                }
                // Links are in 4-byte units, so a link of 3 means byte 12; 0 means no child, since
                // offset 0 is the table's first node.
                if (left != 0) stack.Push(left * 4);
                if (right != 0) stack.Push(right * 4);
            }
        }
    }

    private readonly record struct Entry(uint Sector, uint Size, bool IsDirectory);

    /// <summary>
    /// Splitting drops empty segments, so "a//b", "/a/b" and "a\b" resolve alike; a non-final
    /// segment that names a file ends the lookup with null.
    /// </summary>
    private Entry? Find(string relativePath)
    {
        var parts = relativePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        var current = new Entry(_rootSector, _rootSize, true);
        foreach (var part in parts)
        {
            if (!current.IsDirectory) return null;
            var next = FindInDirectory(current, part);
            if (next is null) return null;
            current = next.Value;
        }
        return current;
    }

    /// <summary>
    /// Searches a directory of the disc. The tree is a binary search tree, so the walk follows one
    /// branch per step and is bounded by the directory size and a step limit: a corrupt or hostile
    /// image just gets fewer hits.
    /// </summary>
    private Entry? FindInDirectory(Entry dir, string name)
    {
        // Same 64 MB bound as CollectFiles; the whole table is reread for each lookup, so a deep
        // path loads one table per segment.
        if (dir.Size == 0 || dir.Size > 64u << 20) return null;
        var buf = new byte[(int)dir.Size];
        _file.Position = _partition + dir.Sector * (long)SectorSize;
        if (_file.Read(buf, 0, buf.Length) != buf.Length) return null;
        int offset = 0;
        for (int guard = 0; guard < 65536; guard++)
        {
            if (offset < 0 || offset + 14 > buf.Length) return null;
            var left = BinaryPrimitives.ReadUInt16LittleEndian(buf.AsSpan(offset));
            var right = BinaryPrimitives.ReadUInt16LittleEndian(buf.AsSpan(offset + 2));
            if (left == 0xFFFF && right == 0xFFFF) return null; // 0xFFFF,0xFFFF terminates a directory
            var sector = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(offset + 4));
            var size = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(offset + 8));
            var attr = buf[offset + 12];
            var nameLen = buf[offset + 13];
            if (offset + 14 + nameLen > buf.Length) return null;
            var entryName = Encoding.ASCII.GetString(buf, offset + 14, nameLen);
            // The ordinal case-insensitive comparison steers the search: a name that sorts before
            // the entry goes left, after it right, e.g. "b" at node "C" follows left.
            var cmp = string.Compare(name, entryName, StringComparison.OrdinalIgnoreCase);
            if (cmp == 0) return new Entry(sector, size, (attr & 0x10) != 0);
            var next = cmp < 0 ? left : right;
            // A zero link means no child on that side, so the name is not in this directory.
            if (next == 0) return null;
            offset = next * 4;
        }
        return null;
    }

    /// <summary>
    /// Closes the shared stream; later calls on this instance will fail.
    /// </summary>
    public void Dispose() => _file.Dispose();
}
