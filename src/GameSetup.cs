using System.IO;
using System.Security.Cryptography;

namespace Launcher;

/// <summary>
/// The game's own files: where they live, whether the title update is in place, and how either of
/// them is installed from a user-chosen source.
/// </summary>
public sealed class GameSetup
{
    public const uint TitleId = 0x545408BA; // 1414793402 — WWE 2K17
    public const uint TitleUpdateContent = 0x000B0000;

    readonly string _root;

    public GameSetup(string root)
    {
        _root = root;
    }

    public string GameFolder => Path.Combine(_root, "game");

    /// <summary>Where the title update's files are extracted.</summary>
    public string UpdateFolder => Path.Combine(_root, "userdata", "title_update");

    public bool HasGame => File.Exists(Path.Combine(GameFolder, "default.xex"));

    public bool HasTitleUpdate =>
        File.Exists(Path.Combine(UpdateFolder, "default.xexp")) &&
        File.Exists(Path.Combine(GameFolder, "default.xexp"));

    public enum UpdateState { Missing, Wrong, Ok }

    /// <summary>
    /// The digest is compared as uppercase hex, the form Convert.ToHexString returns.
    /// </summary>
    const string ExpectedXexpSha256 = "A144CBE9A842841B86AD0E99F3C0A88F9F30561231CF6A6E525040CAA513840D";

    /// <summary>
    /// State of the installed update executable: both copies present with the expected digest,
    /// a copy that does not match, or missing outright.
    /// </summary>
    public UpdateState CheckUpdate()
    {
        var update = Path.Combine(UpdateFolder, "default.xexp");
        var game = Path.Combine(GameFolder, "default.xexp");
        // Both copies must exist; the emulator loads the copy in the game folder, and the copy in
        // the update folder is what ApplyUpdateExecutable copies from.
        if (!File.Exists(update) || !File.Exists(game))
        {
            return UpdateState.Missing;
        }

        try
        {
            using var sha = SHA256.Create();
            using var updateFile = File.OpenRead(update);
            using var gameFile = File.OpenRead(game);
            // One SHA256 instance can be reused because ComputeHash resets it after each call.
            var same = Convert.ToHexString(sha.ComputeHash(gameFile)) == ExpectedXexpSha256 &&
                       Convert.ToHexString(sha.ComputeHash(updateFile)) == ExpectedXexpSha256;
            return same ? UpdateState.Ok : UpdateState.Wrong;
        }
        catch (IOException)
        {
            // A file that cannot be read is reported as Wrong, not Missing, because both files
            // were found to exist.
            return UpdateState.Wrong;
        }
    }

    /// <summary>Extract every file of an Xbox 360 game disc image into the game folder.</summary>
    public void InstallIso(string iso, Action<long, long> progress, CancellationToken cancel)
    {
        using var disc = XdvdfsReader.Open(iso) ??
                         throw new InvalidDataException("Ce fichier n'est pas une image de disque Xbox 360.");

        if (!disc.Exists("default.xex"))
        {
            throw new InvalidDataException("Cette image ne contient pas default.xex : ce n'est pas le disque du jeu.");
        }

        disc.ExtractAll(GameFolder, progress, cancel);
        // This runs after extraction so that a title update installed before the game still gets
        // its executable into the new game folder.
        ApplyUpdateExecutable();
    }

    /// <summary>Copy a folder that already holds an extracted copy of the game.</summary>
    public void InstallFolder(string folder, Action<long, long> progress, CancellationToken cancel)
    {
        if (!File.Exists(Path.Combine(folder, "default.xex")))
        {
            throw new InvalidDataException("Ce dossier ne contient pas default.xex.");
        }

        // Copying a folder onto itself would open each file for reading and recreate it at the
        // same time.
        if (Path.GetFullPath(folder).TrimEnd('\\').Equals(Path.GetFullPath(GameFolder).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException("C'est déjà le dossier du jeu.");
        }

        // Files are listed up front so the total is known for progress before any copying begins.
        var files = new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories).ToList();
        var total = files.Sum(f => f.Length);
        var copied = 0L;
        var root = Path.GetFullPath(folder);

        var buffer = new byte[1 << 20];
        foreach (var file in files)
        {
            cancel.ThrowIfCancellationRequested();
            var target = Path.Combine(GameFolder, Path.GetRelativePath(root, file.FullName));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            using var src = file.OpenRead();
            // File.Create overwrites files that already exist; files in the game folder that are
            // not in the source are left in place.
            using var dst = File.Create(target);
            int read;
            while ((read = src.Read(buffer, 0, buffer.Length)) > 0)
            {
                cancel.ThrowIfCancellationRequested();
                dst.Write(buffer, 0, read);
                copied += read;
                progress(copied, total);
            }
        }

        ApplyUpdateExecutable();
    }

    /// <summary>
    /// Install a title update package (CON): its files are extracted into the update folder and
    /// the executable is copied into the game folder. Returns the update's display name.
    /// </summary>
    public string InstallTitleUpdate(string package, Action<long, long> progress)
    {
        using var con = StfsPackage.Open(package);
        if (con.TitleId != TitleId)
        {
            throw new InvalidDataException("Cette mise à jour n'est pas pour WWE 2K17.");
        }

        if (con.ContentType != TitleUpdateContent)
        {
            throw new InvalidDataException("Ce fichier n'est pas un Title Update.");
        }

        // The old update is deleted so that files from a previous version cannot stay mixed with
        // the new ones.
        if (Directory.Exists(UpdateFolder))
        {
            Directory.Delete(UpdateFolder, true);
        }
        con.ExtractTo(UpdateFolder, progress);
        ApplyUpdateExecutable();
        return con.DisplayName;
    }

    /// <summary>
    /// Copy the title update's executable next to the base one in the game folder.
    /// </summary>
    void ApplyUpdateExecutable()
    {
        var source = Path.Combine(UpdateFolder, "default.xexp");
        // With no game installed yet, this does nothing; InstallIso or InstallFolder copies the
        // executable later.
        if (File.Exists(source) && Directory.Exists(GameFolder))
        {
            File.Copy(source, Path.Combine(GameFolder, "default.xexp"), true);
        }
    }
}
