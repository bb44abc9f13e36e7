/*
 * Positional record grouping an engine's identifying strings with a native flag; instances compare
 * by value.
 */
namespace Launcher;

internal record Engine(string Id, string Name, string Exe, bool Native, string Info);
