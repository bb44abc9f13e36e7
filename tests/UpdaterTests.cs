/*
 * Feed serves release JSON at /latest and the zip at any other path on a loopback port, and points
 * the updater at it through an environment variable. The tests check that CheckAsync reads and
 * filters releases, that DownloadAndStage verifies the zip and stages only program files, and that
 * CleanOld removes .old files.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace Launcher.Tests;

/// <summary>A release feed and its zip, served on 127.0.0.1; the updater is pointed at it.</summary>
public sealed class Feed : IDisposable
{
    readonly HttpListener _listener = new();
    public string Url { get; }
    public string Json { get; set; } = "{}";
    public byte[] Zip { get; set; } = [];

    public Feed()
    {
        // Port 0 lets the system pick a free port. The probe is stopped so that HttpListener can
        // bind the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        // The variable is set for the whole process, so every Updater call in these tests goes to
        // this feed.
        Environment.SetEnvironmentVariable("WWE2K17_LAUNCHER_UPDATE_API", Url + "latest");
        _ = Serve();
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            // Only /latest returns the JSON; every other path returns the zip.
            var body = context.Request.Url!.AbsolutePath == "/latest" ? Encoding.UTF8.GetBytes(Json) : Zip;
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}

public class UpdaterTests : IClassFixture<Feed>
{
    /// <summary>
    /// Each zip entry sits under this folder prefix.
    /// </summary>
    const string Root = "WWE2K17-PC/";
    readonly Feed _feed;

    public UpdaterTests(Feed feed) => _feed = feed;

    /// <summary>
    /// Double-dollar raw string, so single braces are JSON text. Only the zip asset supplies the
    /// URL, size and digest; the notes asset has to be ignored.
    /// </summary>
    static string Release(string tag, bool draft = false, bool prerelease = false, string zip = "release.zip") => $$"""
        {"tag_name":"{{tag}}","draft":{{(draft ? "true" : "false")}},"prerelease":{{(prerelease ? "true" : "false")}},"body":"Notes",
         "assets":[{"name":"notes.txt","browser_download_url":"http://127.0.0.1/notes.txt"},
                   {"name":"{{zip}}","browser_download_url":"http://127.0.0.1/{{zip}}","size":1234,"digest":"sha256:ABCD"}]}
        """;

    [Fact]
    public async Task CheckAsyncGivesANewerReleasesZip()
    {
        _feed.Json = Release("v99.2.1");

        var release = await Updater.CheckAsync();

        // The leading "v" is dropped from the version, and the digest is the text after "sha256:".
        Assert.Equal(new ReleaseInfo("99.2.1", "Notes", new Uri("http://127.0.0.1/release.zip"), 1234, "ABCD"), release);
    }

    [Fact]
    public async Task CheckAsyncSkipsTheCurrentVersionDraftsAndPrereleasesAndRefusesBadReleases()
    {
        foreach (var json in new[] { Release("v" + Updater.Current), Release("v99.0", draft: true), Release("v99.0", prerelease: true) })
        {
            _feed.Json = json;
            Assert.Null(await Updater.CheckAsync());
        }
        _feed.Json = Release("latest");
        // A tag with no version number, and below it a release without a zip, both throw.
        await Assert.ThrowsAsync<InvalidDataException>(Updater.CheckAsync);
        _feed.Json = Release("v99.0", zip: "release.7z");
        await Assert.ThrowsAsync<InvalidDataException>(Updater.CheckAsync);
    }

    static byte[] Zip(params string[] entries)
    {
        var memory = new MemoryStream();
        using (var zip = new ZipArchive(memory, ZipArchiveMode.Create))
            foreach (var name in entries)
                using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    writer.Write("new " + name);
        return memory.ToArray();
    }

    ReleaseInfo Serve(byte[] zip, string? sha256 = null)
    {
        _feed.Zip = zip;
        // Uses the real SHA-256 of the zip in hex unless a test passes another value.
        return new ReleaseInfo("99.0", "", new Uri(_feed.Url + "release.zip"), zip.Length, sha256 ?? Convert.ToHexString(SHA256.HashData(zip)));
    }

    [Fact]
    public void DownloadAndStageStagesTheReleaseWithoutTheUsersFiles()
    {
        using var dir = new TempDir();
        dir.File("wwe2k17.toml");
        // The zip mixes program files with user files: config, game, userdata and logs.
        var release = Serve(Zip(Root + "WWE2K17 Launcher.exe", Root + "wwe2k17_native.exe", Root + "plume/shaders.bin",
            Root + "wwe2k17.toml", Root + "game/default.xex", Root + "userdata/launcher.json", Root + "logs/a.log"));
        long done = 0;

        Updater.DownloadAndStage(dir.Path, release, (d, _) => done = d, default);

        var payload = Path.Combine(dir.Path, "update_staging", "payload");
        Assert.Equal(release.Size, done);
        // Only the three program files are staged, compared in ordinal path order.
        Assert.Equal(["WWE2K17 Launcher.exe", "plume/shaders.bin", "wwe2k17_native.exe"],
            Directory.GetFiles(payload, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(payload, f)).Order(StringComparer.Ordinal));
        Assert.Equal("new " + Root + "plume/shaders.bin", File.ReadAllText(Path.Combine(payload, "plume", "shaders.bin")));
        // The staging folder also receives the apply-update.ps1 script.
        Assert.True(File.Exists(Path.Combine(dir.Path, "update_staging", "apply-update.ps1")));
        // The downloaded zip does not stay in the staging folder.
        Assert.False(File.Exists(Path.Combine(dir.Path, "update_staging", "release.zip")));
    }

    [Theory]
    [InlineData("00", Root + "WWE2K17 Launcher.exe", Root + "wwe2k17_native.exe")]
    [InlineData(null, Root + "WWE2K17 Launcher.exe", Root + "wwe2k17_native.exe", Root + "../evil.dll")]
    [InlineData(null, Root + "WWE2K17 Launcher.exe")]
    public void DownloadAndStageRefusesABadZipAndLeavesNoStaging(string? sha256, params string[] entries)
    {
        using var dir = new TempDir();

        Assert.Throws<InvalidDataException>(() => Updater.DownloadAndStage(dir.Path, Serve(Zip(entries), sha256), (_, _) => { }, default));

        // A refused zip leaves no update_staging folder.
        Assert.False(Directory.Exists(Path.Combine(dir.Path, "update_staging")));
    }

    [Fact]
    public void CleanOldRemovesLeftoverOldFiles()
    {
        using var dir = new TempDir();
        var files = new[] { "a.exe.old", "a.exe", "plume/sub/b.dll.old", "plume/b.dll", "game/c.old" }.Select(f => dir.File(f)).ToArray();

        Updater.CleanOld(dir.Path);

        // .old files are removed at the root and under plume, while game/c.old and the current
        // files stay.
        Assert.Equal([false, true, false, true, true], files.Select(File.Exists));
    }
}
