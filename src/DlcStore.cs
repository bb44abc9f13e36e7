using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Launcher;

/// <summary>
/// Installed downloadable content. Each package lives in its own folder under the profile's
/// content folder for this game (<c>00000002</c>), with a ".header" index file next to it
/// under <c>Headers/00000002</c>.
/// </summary>
public sealed class DlcStore
{
    /// <summary>WWE 2K17's title id, used here to recognise the right game for a download.</summary>
    public const uint TitleId = GameSetup.TitleId;

    /// <summary>
    /// Size of the header index file up to, but not including, the trailing 0xFFFFFFFF marker;
    /// header files shorter than this are not read for a display name.
    /// </summary>
    const int HeaderSize = 0x148;

    readonly string _contentRoot;
    readonly string _headerRoot;

    /// <param name="userDataRoot">The <c>userdata</c> folder of the game.</param>
    public DlcStore(string userDataRoot)
    {
        // The folder layout is the profile folder of sixteen zeros, then the title id as eight
        // uppercase hex digits; with 0x545408BA this gives 0000000000000000/545408BA.
        var game = Path.Combine(userDataRoot, "0000000000000000", TitleId.ToString("X8"));
        _contentRoot = Path.Combine(game, "00000002");
        _headerRoot = Path.Combine(game, "Headers", "00000002");
    }

    /// <summary>Name of the folder that holds the installed packages, as returned by <see cref="List"/>.</summary>
    public string ContentFolder => _contentRoot;

    /// <summary>One installed downloadable content package.</summary>
    public sealed record InstalledDlc(string Name, string DisplayName, long SizeBytes);

    /// <summary>Lists installed DLC. A package is listed only when its header and content are both present.</summary>
    public List<InstalledDlc> List()
    {
        var result = new List<InstalledDlc>();
        if (!Directory.Exists(_headerRoot))
        {
            // With no header folder, nothing can count as installed, so the result is an empty
            // list.
            return result;
        }
        // A package counts only when BOTH the data folder and its header are present.
        foreach (var header in Directory.EnumerateFiles(_headerRoot, "*.header"))
        {
            // The header's file name, without ".header", is also the name of the content folder it
            // pairs with.
            var name = Path.GetFileNameWithoutExtension(header);
            var data = Path.Combine(_contentRoot, name);
            if (!Directory.Exists(data))
            {
                continue;
            }

            string displayName = name;
            try
            {
                // A header that cannot be read keeps the folder name as its display name instead
                // of dropping the package.
                var head = File.ReadAllBytes(header);
                if (head.Length >= HeaderSize)
                {
                    // The display name is stored NUL-terminated in UTF-16BE.
                    var wide = Encoding.BigEndianUnicode.GetString(head, 0x08, 0x100);
                    // The name field spans 0x100 bytes, which is 128 UTF-16 characters; text after
                    // the first NUL is ignored, and a field with no NUL is used whole.
                    var end = wide.IndexOf('\0');
                    var text = (end >= 0 ? wide[..end] : wide).Trim();
                    if (text.Length > 0)
                    {
                        displayName = text;
                    }
                }
            }
            catch (IOException)
            {
            }

            var size = 0L;
            try
            {
                // The size is the sum over all files in every subfolder; if enumeration fails
                // partway, it stays 0.
                size = new DirectoryInfo(data).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            }
            catch (IOException)
            {
            }

            result.Add(new InstalledDlc(name, displayName, size));
        }

        // The sort ignores case, so a listing stays in the same order whatever case the package
        // names use.
        return result.OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase).ToList();
    }

    public sealed record InstallResult(string File, bool Ok, string Message, string? DisplayName = null);

    /// <summary>
    /// Install one STFS package as DLC: the package's files are extracted into its own content
    /// folder and a header file is written beside it.
    /// </summary>
    public InstallResult Install(string packagePath, Action<long, long>? progress = null)
    {
        var file = Path.GetFileName(packagePath);
        // Two package files whose names map to the same folder name share one install slot, and
        // the second one reports "Already installed."
        var name = ContentName(file);
        var data = Path.Combine(_contentRoot, name);
        var header = Path.Combine(_headerRoot, name + ".header");
        // Files are extracted into a side folder first, so a failed or interrupted extraction
        // never leaves a half-filled content folder under the real name.
        var work = data + ".installing";

        try
        {
            using var package = StfsPackage.Open(packagePath);

            if (package.ContentType != StfsPackage.MarketplaceContent)
            {
                return new InstallResult(file, false, package.ContentType switch
                {
                    0x00000001u => "This is a saved game, not DLC.",
                    0x00010000u => "This is a gamer profile, not DLC.",
                    GameSetup.TitleUpdateContent => "This is a title update, not DLC.",
                    _ => $"Not a DLC package (content type {package.ContentType:X8}).",
                });
            }

            if (package.TitleId != TitleId)
            {
                return new InstallResult(
                    file,
                    false,
                    $"This DLC is for another game ({(package.TitleName.Length > 0 ? package.TitleName : package.TitleId.ToString("X8"))}).",
                    package.DisplayName);
            }

            // An install counts as complete only when both halves exist; a folder with no header,
            // or a header with no folder, is installed again over the top.
            if (File.Exists(header) && Directory.Exists(data))
            {
                return new InstallResult(file, true, "Already installed.", package.DisplayName);
            }

            if (Directory.Exists(work))
            {
                // Removes what was left by an earlier install that failed partway, so ExtractTo
                // starts from an empty folder.
                Directory.Delete(work, true);
            }

            package.ExtractTo(work, progress);

            if (Directory.Exists(data))
            {
                Directory.Delete(data, true);
            }
            // The header is written only after the data folder is in place, because List shows a
            // package only when both are present.
            Directory.Move(work, data);

            Directory.CreateDirectory(_headerRoot);
            File.WriteAllBytes(header, BuildHeader(name, package.DisplayName));

            return new InstallResult(file, true, "Installed.", package.DisplayName);
        }
        catch (Exception ex) when (ex is IOException or InvalidDataException or NotSupportedException or UnauthorizedAccessException)
        {
            // On failure only the side folder is removed; an existing installed folder is kept
            // unless the failure happened after it was deleted.
            TryDelete(work);
            return new InstallResult(file, false, ex.Message);
        }
    }

    /// <summary>Remove one installed package by its folder name (as returned by <see cref="List"/>).</summary>
    public void Remove(string name)
    {
        // Rejects names that could reach outside the content folder, such as ".." or names
        // containing a path separator.
        if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name == "." || name == "..")
        {
            throw new ArgumentException("Invalid DLC name.");
        }

        // Unlike TryDelete, a failure here is thrown, so the header stays with the data it indexes.
        var data = Path.Combine(_contentRoot, name);
        if (Directory.Exists(data))
        {
            Directory.Delete(data, true);
        }
        var header = Path.Combine(_headerRoot, name + ".header");
        if (File.Exists(header))
        {
            File.Delete(header);
        }
    }

    /// <summary>
    /// Folder name for a package, built from its file name: at most 42 characters, with anything
    /// outside ASCII or not allowed in a file name replaced by "_".
    /// </summary>
    static string ContentName(string fileName)
    {
        var invalid = Path.GetInvalidFileNameChars();
        var sb = new StringBuilder();
        foreach (var c in fileName)
        {
            // The limit is 42 characters, the same number of bytes BuildHeader copies into the
            // ASCII name field at 0x108.
            if (sb.Length == 42)
            {
                break;
            }
            sb.Append(c < 128 && !invalid.Contains(c) ? c : '_');
        }

        // Trailing dots and spaces are stripped because Windows drops them from folder names; a
        // name made only of them becomes "dlc".
        var name = sb.ToString().TrimEnd('.', ' ');
        return name.Length > 0 ? name : "dlc";
    }

    /// <summary>The header file: big-endian numbers at 0x000 and 0x004, the UTF-16BE
    /// display name at 0x008, the ASCII folder name at 0x108, a zero 64-bit value at 0x138,
    /// the title id at 0x140, and 0xFFFFFFFF at 0x148.</summary>
    static byte[] BuildHeader(string name, string displayName)
    {
        // Four extra bytes hold the trailing 0xFFFFFFFF written at offset HeaderSize, so the file
        // is 0x14C bytes long.
        var buffer = new byte[HeaderSize + 4];
        BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(0x000), 1);
        BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(0x004), 2);

        var displayNameBytes = Encoding.BigEndianUnicode.GetBytes(displayName.Length > 0 ? displayName : name);
        // 254 bytes is 127 UTF-16 characters, so at least one zero character stays at the end of
        // the 0x100-byte field to end the name that List reads.
        Array.Copy(displayNameBytes, 0, buffer, 0x008, Math.Min(displayNameBytes.Length, 254));

        var nameBytes = Encoding.ASCII.GetBytes(name);
        Array.Copy(nameBytes, 0, buffer, 0x108, Math.Min(nameBytes.Length, 42));

        BinaryPrimitives.WriteUInt64BigEndian(buffer.AsSpan(0x138), 0);
        BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(0x140), TitleId);
        // All four bytes are 0xFF, so writing little-endian here gives the same bytes as
        // big-endian.
        BinaryPrimitives.WriteUInt32LittleEndian(buffer.AsSpan(HeaderSize), 0xFFFFFFFFu);

        return buffer;
    }

    static void TryDelete(string dir)
    {
        try
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}
