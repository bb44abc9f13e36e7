/*
 * Builds disc images and packages with the builders and checks GameSetup. It must extract or copy
 * the game into GameFolder, report byte progress, refuse wrong inputs with French messages, stop
 * on a cancelled token and install a title update. After that install, CheckUpdate moves from
 * Missing to Wrong.
 */
using System.Text;

namespace Launcher.Tests;

public class GameSetupTests
{
    static readonly byte[] Xex = Encoding.ASCII.GetBytes("XEX2 base executable");
    static readonly byte[] Media = new byte[5000];

    /// <summary>
    /// The smallest tree GameSetup accepts: default.xex at the root plus a nested media/a.bin.
    /// </summary>
    static Node[] GameTree() => [new("default.xex", Xex), new("media", null, new Node("a.bin", Media))];

    [Fact]
    public void InstallIsoExtractsTheDiscIntoTheGameFolder()
    {
        using var dir = new TempDir();
        var iso = Path.Combine(dir.Path, "game.iso");
        Xdvdfs.Write(iso, 0, GameTree());
        var setup = new GameSetup(dir.Path);
        (long Done, long Total) last = default;

        // Keeps only the last progress call.
        setup.InstallIso(iso, (done, total) => last = (done, total), CancellationToken.None);

        Assert.True(setup.HasGame);
        Assert.Equal(Media, File.ReadAllBytes(Path.Combine(setup.GameFolder, "media\\a.bin")));
        // The final call has done equal to total, the file bytes added up: 20 + 5000 = 5020.
        Assert.Equal((Xex.Length + Media.Length, Xex.Length + Media.Length), last);
    }

    [Fact]
    public void InstallIsoRefusesWhatIsNotTheGameDiscAndStopsWhenCancelled()
    {
        using var dir = new TempDir();
        var setup = new GameSetup(dir.Path);
        var other = Path.Combine(dir.Path, "other.iso");
        Xdvdfs.Write(other, 0, new Node("setup.exe", Xex));
        var game = Path.Combine(dir.Path, "game.iso");
        Xdvdfs.Write(game, 0, GameTree());

        var noGame = Assert.Throws<InvalidDataException>(() => setup.InstallIso(other, (_, _) => { }, default));
        // The messages are French keys, which the window translates when it shows them.
        Assert.Equal("Cette image ne contient pas default.xex : ce n'est pas le disque du jeu.", noGame.Message);
        var noImage = Assert.Throws<InvalidDataException>(() => setup.InstallIso(dir.File("notes.txt"), (_, _) => { }, default));
        Assert.Equal("Ce fichier n'est pas une image de disque Xbox 360.", noImage.Message);
        // A token that is already cancelled throws and leaves no installed game behind.
        Assert.Throws<OperationCanceledException>(() => setup.InstallIso(game, (_, _) => { }, new CancellationToken(true)));
        Assert.False(setup.HasGame);
    }

    [Fact]
    public void XdvdfsReaderFindsAPartitionAtALaterOffsetAndIgnoresCase()
    {
        using var dir = new TempDir();
        var iso = Path.Combine(dir.Path, "game.iso");
        // The partition is written 0x2080000 bytes into the image, and the reader must still find
        // it.
        Xdvdfs.Write(iso, 0x2080000, GameTree());

        using var disc = XdvdfsReader.Open(iso);

        Assert.NotNull(disc);
        // Lookups ignore case and use "/" between folders.
        Assert.True(disc.Exists("DEFAULT.XEX"));
        Assert.True(disc.Exists("Media/A.BIN"));
        Assert.False(disc.Exists("media/b.bin"));
    }

    [Fact]
    public void InstallFolderCopiesTheTreeAndRefusesOtherFolders()
    {
        using var dir = new TempDir();
        dir.File("source/default.xex", Xex);
        dir.File("source/media/a.bin", Media);
        dir.File("empty/readme.txt");
        var setup = new GameSetup(dir.Path);

        setup.InstallFolder(Path.Combine(dir.Path, "source"), (_, _) => { }, default);

        Assert.True(setup.HasGame);
        Assert.Equal(Media, File.ReadAllBytes(Path.Combine(setup.GameFolder, "media", "a.bin")));
        var empty = Assert.Throws<InvalidDataException>(() => setup.InstallFolder(Path.Combine(dir.Path, "empty"), (_, _) => { }, default));
        Assert.Equal("Ce dossier ne contient pas default.xex.", empty.Message);
        // Copying GameFolder onto itself is refused.
        var itself = Assert.Throws<InvalidDataException>(() => setup.InstallFolder(setup.GameFolder, (_, _) => { }, default));
        Assert.Equal("C'est déjà le dossier du jeu.", itself.Message);
    }

    [Fact]
    public void InstallTitleUpdateExtractsThePackageAndCopiesItsExecutable()
    {
        using var dir = new TempDir();
        dir.File("game/default.xex", Xex);
        var setup = new GameSetup(dir.Path);
        // These bytes are not the 1.04 patch, so CheckUpdate reports Wrong after the install.
        var xexp = Encoding.ASCII.GetBytes("not the real patch");
        var tu = Stfs.Write(Path.Combine(dir.Path, "tu"), GameSetup.TitleUpdateContent, GameSetup.TitleId, "Title Update 4",
            new Item("default.xexp", xexp), new Item("content"), new Item("patch.bin", Media, Parent: 1));
        Assert.Equal(GameSetup.UpdateState.Missing, setup.CheckUpdate());

        // The return value is the package's display name.
        Assert.Equal("Title Update 4", setup.InstallTitleUpdate(tu, (_, _) => { }));

        Assert.Equal(Media, File.ReadAllBytes(Path.Combine(setup.UpdateFolder, "content", "patch.bin")));
        Assert.Equal(xexp, File.ReadAllBytes(Path.Combine(setup.GameFolder, "default.xexp")));
        Assert.Equal(GameSetup.UpdateState.Wrong, setup.CheckUpdate());
    }

    [Fact]
    public void InstallTitleUpdateRefusesAnotherTitleOrContentType()
    {
        using var dir = new TempDir();
        var setup = new GameSetup(dir.Path);
        var otherTitle = Stfs.Write(Path.Combine(dir.Path, "a"), GameSetup.TitleUpdateContent, 0x4D5307E6, "TU", new Item("default.xexp", Xex));
        var dlc = Stfs.Write(Path.Combine(dir.Path, "b"), StfsPackage.MarketplaceContent, GameSetup.TitleId, "DLC", new Item("default.xexp", Xex));

        Assert.Contains("n'est pas pour", Assert.Throws<InvalidDataException>(() => setup.InstallTitleUpdate(otherTitle, (_, _) => { })).Message);
        Assert.Equal("Ce fichier n'est pas un Title Update.", Assert.Throws<InvalidDataException>(() => setup.InstallTitleUpdate(dlc, (_, _) => { })).Message);
        // Refused packages leave UpdateFolder uncreated.
        Assert.False(Directory.Exists(setup.UpdateFolder));
    }
}
