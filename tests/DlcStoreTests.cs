/*
 * Checks that DlcStore installs marketplace packages made for DlcStore.TitleId into its content
 * folder, lists them with their size, treats a second install as done, and removes a pack by its
 * folder name. It also checks that saves, title updates and packs for other titles are refused
 * without creating anything.
 */
using System.Text;

namespace Launcher.Tests;

public class DlcStoreTests
{
    /// <summary>
    /// Each package holds one content.bin of size zero bytes; that byte count is the size List
    /// reports.
    /// </summary>
    static string Package(TempDir dir, string file, uint contentType, uint titleId, string displayName, int size) =>
        Stfs.Write(Path.Combine(dir.Path, file), contentType, titleId, displayName, new Item("content.bin", new byte[size]));

    [Fact]
    public void InstallListAndRemove()
    {
        using var dir = new TempDir();
        var store = new DlcStore(Path.Combine(dir.Path, "userdata"));
        var zebra = Package(dir, "zebra_pack", StfsPackage.MarketplaceContent, DlcStore.TitleId, "Zebra Pack", 5000);
        var arena = Package(dir, "arena_pack", StfsPackage.MarketplaceContent, DlcStore.TitleId, "arena Pack", 100);

        Assert.Equal("Installed.", store.Install(zebra).Message);
        Assert.True(store.Install(arena).Ok);
        // arena_pack comes first although "Zebra Pack" sorts before "arena Pack" in ordinal order;
        // each size equals the content.bin length.
        Assert.Equal(
            [new DlcStore.InstalledDlc("arena_pack", "arena Pack", 100), new("zebra_pack", "Zebra Pack", 5000)],
            store.List());

        // Installing the same file again still counts as success, with its own message.
        var again = store.Install(zebra);
        Assert.True(again.Ok);
        Assert.Equal("Already installed.", again.Message);

        store.Remove("zebra_pack");
        Assert.Equal("arena_pack", Assert.Single(store.List()).Name);
        // Removal deletes the folder named after the package file under ContentFolder.
        Assert.False(Directory.Exists(Path.Combine(store.ContentFolder, "zebra_pack")));
    }

    [Fact]
    public void InstallRefusesWhatIsNotThisGamesDlc()
    {
        using var dir = new TempDir();
        var store = new DlcStore(Path.Combine(dir.Path, "userdata"));

        // Content type 1 is refused with the saved-game message.
        var save = store.Install(Package(dir, "save", 1, DlcStore.TitleId, "Save", 10));
        var update = store.Install(Package(dir, "tu", GameSetup.TitleUpdateContent, DlcStore.TitleId, "TU", 10));
        var other = store.Install(Package(dir, "other", StfsPackage.MarketplaceContent, 0x4D5307E6, "Other", 10));

        Assert.Equal((false, "This is a saved game, not DLC."), (save.Ok, save.Message));
        Assert.Equal((false, "This is a title update, not DLC."), (update.Ok, update.Message));
        Assert.False(other.Ok);
        Assert.StartsWith("This DLC is for another game", other.Message);
        Assert.Empty(store.List());
        // Refused packages must not even create ContentFolder.
        Assert.False(Directory.Exists(store.ContentFolder));
        // Remove rejects a name that leads out of ContentFolder.
        Assert.Throws<ArgumentException>(() => store.Remove(".."));
    }
}
