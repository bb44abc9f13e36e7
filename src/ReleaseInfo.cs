/*
 * Immutable record that bundles a release's version and notes with an asset Uri, a size and a
 * Sha256 string.
 */
namespace Launcher;

public sealed record ReleaseInfo(string Version, string Notes, Uri Asset, long Size, string Sha256);
