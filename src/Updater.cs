using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;

namespace Launcher;

public static class Updater
{
    /// <summary>
    /// Keeps only major, minor and build, and Math.Max turns an undefined component (-1) into 0, so
    /// an assembly version of 1.4 compares as 1.4.0.
    /// </summary>
    public static Version Current =>
        Assembly.GetExecutingAssembly().GetName().Version is { } v
            ? new Version(v.Major, Math.Max(v.Minor, 0), Math.Max(v.Build, 0))
            : new Version(0, 0, 0);

    // The zip is downloaded through the same client and it can take minutes, hence the long
    // timeout. The check against the API has its own deadline.
    private static readonly HttpClient Http = CreateClient();

    /// <summary>
    /// Both default headers go out with every request made through this client, including the zip
    /// download, not just the API call.
    /// </summary>
    private static HttpClient CreateClient()
    {
        var client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("WWE2K17Launcher", "1"));
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.github+json"));
        return client;
    }

    private const string Api = "https://api.github.com/repos/jallaVio/wwe2k17-pc/releases/latest";
    /// <summary>
    /// A non-empty environment variable replaces the built-in endpoint; an unset or empty one falls
    /// back to Api.
    /// </summary>
    private static string ApiUrl =>
        Environment.GetEnvironmentVariable("WWE2K17_LAUNCHER_UPDATE_API") is { Length: > 0 } u ? u : Api;

    /// <summary>Null when up to date. Throws when the service can't be reached, the caller decides.</summary>
    public static async Task<ReleaseInfo?> CheckAsync()
    {
        // The 20-second token covers both the request and reading the body, independent of the
        // client's 10-minute timeout; expiry surfaces as a cancellation exception to the caller.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        using var response = await Http.GetAsync(ApiUrl, cts.Token);
        response.EnsureSuccessStatusCode();
        using var doc = JsonDocument.Parse(await response.Content.ReadAsStringAsync(cts.Token));
        var root = doc.RootElement;
        // Drafts and prereleases mean "no update" rather than an error; GetBoolean throws if the
        // field is not a JSON boolean.
        if (root.TryGetProperty("draft", out var d) && d.GetBoolean()) return null;
        if (root.TryGetProperty("prerelease", out var p) && p.GetBoolean()) return null;
        var tag = root.GetProperty("tag_name").GetString() ?? "";
        // Only leading v or V is stripped, so "v1.2.3" becomes "1.2.3"; a tag like "release-1.2"
        // fails TryParse and throws, and the stripped string is what ReleaseInfo carries.
        var version = tag.TrimStart('v', 'V');
        if (!Version.TryParse(version, out var v)) throw new InvalidDataException("The release tag is not a version number: " + tag);
        // Equal or older means up to date, e.g. tag v1.2.0 against Current 1.2.0 returns null.
        if (v <= Current) return null;
        // The first asset whose name ends in .zip is chosen and any later ones are ignored.
        foreach (var a in root.GetProperty("assets").EnumerateArray())
        {
            var name = a.GetProperty("name").GetString() ?? "";
            if (!name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)) continue;
            // A missing body gives "", a missing size gives 0, and a digest such as "sha256:ab12"
            // keeps only "ab12"; with no digest Sha256 is null and verification is skipped.
            return new ReleaseInfo(version,
                root.TryGetProperty("body", out var b) ? b.GetString() ?? "" : "",
                new Uri(a.GetProperty("browser_download_url").GetString()!),
                a.TryGetProperty("size", out var s) ? s.GetInt64() : 0,
                a.TryGetProperty("digest", out var dg) ? dg.GetString()?.Replace("sha256:", "", StringComparison.OrdinalIgnoreCase) : null);
        }
        // Reached only when a newer release exists but has no zip asset.
        throw new InvalidDataException("The latest release has no zip file.");
    }

    /// <summary>Downloads the zip, unpacks it into "update_staging" and starts the script that applies the update.</summary>
    public static void DownloadAndStage(string root, ReleaseInfo release, Action<long, long> progress, CancellationToken cancel)
    {
        // Wiping an earlier staging folder first means payload holds files from this download
        // only.
        var staging = Path.Combine(root, "update_staging");
        if (Directory.Exists(staging)) Directory.Delete(staging, true);
        Directory.CreateDirectory(staging);
        var zip = Path.Combine(staging, "release.zip");
        try
        {
            // ResponseHeadersRead returns once headers arrive, so the body streams to disk in 1 MB
            // chunks instead of being buffered in memory.
            using (var response = Http.GetAsync(release.Asset, HttpCompletionOption.ResponseHeadersRead, cancel).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                // Content-Length wins; without it the size from the release JSON is used, which
                // can be 0, so progress may report a total of 0.
                var total = response.Content.Headers.ContentLength ?? release.Size;
                using var net = response.Content.ReadAsStream(cancel);
                using var file = File.Create(zip);
                var buf = new byte[1024 * 1024];
                long done = 0;
                int n;
                while ((n = net.Read(buf, 0, buf.Length)) > 0)
                {
                    // Checked after every read, so a cancel takes effect within one chunk and the
                    // catch below removes staging.
                    cancel.ThrowIfCancellationRequested();
                    file.Write(buf, 0, n);
                    done += n;
                    progress(done, total);
                }
            }

            if (!string.IsNullOrWhiteSpace(release.Sha256))
            {
                using var stream = File.OpenRead(zip);
                // ToHexString yields uppercase hex, hence the case-insensitive comparison with the
                // published digest.
                var hash = Convert.ToHexString(SHA256.HashData(stream));
                if (!hash.Equals(release.Sha256, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("Le fichier téléchargé est endommagé (la somme de contrôle ne correspond pas).");
            }

            // Unpack. "WWE2K17-PC/" is the root folder inside the zip.
            var payload = Path.Combine(staging, "payload");
            using (var archive = ZipFile.OpenRead(zip))
                foreach (var entry in archive.Entries)
                {
                    // Backslashes are normalised so both separator styles match ZipRoot; directory
                    // entries are skipped because folders are created per file.
                    var name = entry.FullName.Replace('\\', '/');
                    if (name.EndsWith('/')) continue;
                    if (!name.StartsWith(ZipRoot, StringComparison.OrdinalIgnoreCase))
                        throw new InvalidDataException("The zip does not look like a release of this game.");
                    // The path relative to the zip root, e.g. ZipRoot + "plume/a.dll" gives
                    // "plume/a.dll".
                    var rel = name[ZipRoot.Length..];
                    // Nobody writes outside the game folder.
                    if (rel.StartsWith('/') || rel.Split('/').Any(p => p == ".." || p.Contains(':')))
                        throw new InvalidDataException("The zip contains an unsafe path.");
                    // Entries whose first segment is game, userdata, logs or update_staging, in
                    // any case, are never staged, so the script cannot replace them.
                    var first = rel.Split('/')[0].ToLowerInvariant();
                    if (first is "game" or "userdata" or "logs" or "update_staging") continue;
                    // Your own port settings stay.
                    if (rel.Equals("wwe2k17.toml", StringComparison.OrdinalIgnoreCase) &&
                        File.Exists(Path.Combine(root, "wwe2k17.toml"))) continue;
                    // After the segment checks above, resolving the full path and testing its
                    // prefix is a second guard against landing outside payload.
                    var dest = Path.GetFullPath(Path.Combine(payload, rel.Replace('/', Path.DirectorySeparatorChar)));
                    if (!dest.StartsWith(Path.GetFullPath(payload), StringComparison.OrdinalIgnoreCase))
                        throw new InvalidDataException("The zip contains an unsafe path.");
                    Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
                    // Overwrite is on, so a repeated entry name keeps the last copy.
                    entry.ExtractToFile(dest, true);
                }
            // Only payload and the script remain in staging after this.
            File.Delete(zip);

            // Rejected here, before the script runs, nothing in the game folder has been touched
            // yet.
            if (!File.Exists(Path.Combine(payload, LauncherExe)) ||
                !File.Exists(Path.Combine(payload, NativeExe)))
                throw new InvalidDataException("The zip is missing the launcher or the game files.");

            var script = Path.Combine(staging, "apply-update.ps1");
            File.WriteAllText(script, Script);
            var psi = new ProcessStartInfo("powershell.exe")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            // ArgumentList quotes each value, so paths with spaces reach the script's param block
            // intact, in the order PidToWait, Source, Target, Staging; Bypass lets the script run
            // whatever the machine's execution policy is.
            foreach (var a in new[] { "-NoProfile", "-ExecutionPolicy", "Bypass", "-File", script,
                Environment.ProcessId.ToString(), payload, root.TrimEnd('\\'), staging })
                psi.ArgumentList.Add(a);
            // The script waits on this process ID for up to 120 seconds before moving anything, so
            // files this process holds open are replaced after it exits.
            Process.Start(psi);
        }
        catch
        {
            // Cleanup errors are swallowed so the original exception is the one rethrown.
            try { Directory.Delete(staging, true); } catch { }
            throw;
        }
    }

    /// <summary>
    /// Removes *.old files in the root and anywhere under plume; any error ends the sweep quietly,
    /// leaving remaining files for a later run.
    /// </summary>
    public static void CleanOld(string root)
    {
        try
        {
            foreach (var f in Directory.EnumerateFiles(root, "*.old", SearchOption.TopDirectoryOnly)) File.Delete(f);
            var p = Path.Combine(root, "plume");
            if (Directory.Exists(p))
                foreach (var f in Directory.EnumerateFiles(p, "*.old", SearchOption.AllDirectories)) File.Delete(f);
        }
        catch { }
    }

    private const string ZipRoot = "WWE2K17-PC/";
    /// <summary>
    /// Must match the file name the script starts after applying the update.
    /// </summary>
    private const string LauncherExe = "WWE2K17 Launcher.exe";
    internal const string NativeExe = "wwe2k17_native.exe";

    /// <remarks>
    /// The script gets paths through parameters (not a heredoc with a quote in it) and writes an
    /// error file if something goes wrong, so it's cheap to see what failed.
    /// </remarks>
    private const string Script = """
        param($PidToWait,$Source,$Target,$Staging)
        try { Wait-Process -Id ([int]$PidToWait) -Timeout 120 -ErrorAction Stop } catch {}
        $ErrorActionPreference = 'Stop'
        $list = @()
        $started = @{}
        $failed = $null
        try {
          Get-ChildItem -LiteralPath $Source -File -Recurse | ForEach-Object {
            $rel = $_.FullName.Substring($Source.Length).TrimStart('\')
            $dst = Join-Path $Target $rel
            New-Item -ItemType Directory -Force -Path (Split-Path $dst) | Out-Null
            Move-Item -LiteralPath $_.FullName -Destination ($dst + '.new') -Force
            $list += $dst
          }
          foreach ($dst in $list) {
            $hadOld = Test-Path -LiteralPath $dst
            if ($hadOld) { Move-Item -LiteralPath $dst -Destination ($dst + '.old') -Force }
            $started[$dst] = $hadOld
            Move-Item -LiteralPath ($dst + '.new') -Destination $dst -Force
          }
        } catch {
          $failed = $_.Exception.Message
          foreach ($dst in $started.Keys) {
            if (Test-Path -LiteralPath $dst) { Remove-Item -LiteralPath $dst -Force -ErrorAction SilentlyContinue }
            if ($started[$dst]) { Move-Item -LiteralPath ($dst + '.old') -Destination $dst -Force -ErrorAction SilentlyContinue }
          }
          foreach ($dst in $list) { Remove-Item -LiteralPath ($dst + '.new') -Force -ErrorAction SilentlyContinue }
        }
        if ($failed) {
          New-Item -ItemType Directory -Force -Path (Join-Path $Target 'userdata') | Out-Null
          Set-Content -LiteralPath (Join-Path $Target 'userdata\update_error.txt') -Value $failed -Encoding UTF8
        } else {
          foreach ($dst in $list) { Remove-Item -LiteralPath ($dst + '.old') -Force -ErrorAction SilentlyContinue }
        }
        Remove-Item -LiteralPath $Staging -Recurse -Force -ErrorAction SilentlyContinue
        Start-Process -FilePath (Join-Path $Target 'WWE2K17 Launcher.exe') -WorkingDirectory $Target

        """;
}
