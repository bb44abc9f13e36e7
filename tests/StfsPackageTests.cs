/*
 * Writes a package holding a chained file with its blocks in reverse order and a consecutive file
 * inside a folder, extracts it, and compares the bytes and the final progress value.
 */
namespace Launcher.Tests;

public class StfsPackageTests
{
    [Fact]
    public void ExtractToFollowsChainedAndConsecutiveBlocksIntoFolders()
    {
        using var dir = new TempDir();
        // Every byte holds its block number plus one, so blocks read in the wrong order show up as
        // a mismatch; 3 * 4096 + 10 bytes span 4 blocks.
        var chained = Enumerable.Range(0, 3 * 4096 + 10).Select(i => (byte)(i / 4096 + 1)).ToArray();
        var consecutive = Enumerable.Range(0, 2 * 4096 + 7).Select(i => (byte)(i * 7)).ToArray();
        var path = Stfs.Write(Path.Combine(dir.Path, "package"), StfsPackage.MarketplaceContent, DlcStore.TitleId, "Pack",
            new Item("chained.bin", chained, Consecutive: false), new Item("data"), new Item("consecutive.bin", consecutive, Parent: 1));
        using var package = StfsPackage.Open(path);
        var progress = new List<long>();

        package.ExtractTo(Path.Combine(dir.Path, "out"), (done, _) => progress.Add(done));

        Assert.Equal(chained, File.ReadAllBytes(Path.Combine(dir.Path, "out", "chained.bin")));
        Assert.Equal(consecutive, File.ReadAllBytes(Path.Combine(dir.Path, "out", "data", "consecutive.bin")));
        // The last progress value is the total of both files: 12,298 + 8,199 = 20,497.
        Assert.Equal(chained.Length + consecutive.Length, progress.Last());
    }
}
