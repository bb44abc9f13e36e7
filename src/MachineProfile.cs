using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Launcher;

// Snapshot of the host hardware.
public sealed record MachineInfo(
    bool Deck,
    bool Wine,
    string Gpu,
    bool Integrated,
    long VramMb,
    int Cores,
    double RamGb);

public sealed record Profile(string Kind, int Internal, bool Fullscreen, int Score);

/// Decide how hard the box is hit before the game even starts.
public static class MachineProfile
{
    // Handheld: detected from the GPU name.
    static readonly string[] DeckNames = { "vangogh", "van gogh", "custom gpu 0405", "custom gpu 0932", "steam deck" };

    public static bool IsDeckName(string name)
    {
        var low = name.ToLowerInvariant();
        return DeckNames.Any(low.Contains);
    }

    public static bool IsIntegrated(string name)
    {
        var low = name.ToLowerInvariant();

        // Takes the lowered name, which IsDeckName lowers again harmlessly.
        if (IsDeckName(low) || low.Contains("custom gpu")) return true;

        // Intel Iris/UHD/HD are the integrated lines; Arc "A"/"B" models are dGPUs.
        if (low.Contains("intel"))
            return !Regex.IsMatch(low, @"arc\s*(\(tm\)\s*)?(pro\s*)?[ab]\d");

        // RX, desktop Vega and Pro W cards are discrete; the names matched below are APU graphics.
        if (low.Contains("radeon") || low.Contains("amd"))
        {
            if (Regex.IsMatch(low, @"\brx\b|vega\s*(56|64|frontier|vii)|radeon\s+pro\s+w"))
                return false;
            return Regex.IsMatch(low, @"graphics\s*$|vega\s*\d+|radeon\s*(\(tm\)\s*)?\d{3}m|radeon\s*(\(tm\)\s*)?r[2-7]\b");
        }

        return false;
    }

    public static bool IsWine()
    {
        try
        {
            // Only Wine's ntdll exports this function, so its presence marks the compatibility
            // layer; a failed load counts as native Windows.
            return NativeLibrary.TryGetExport(NativeLibrary.Load("ntdll.dll"), "wine_get_version", out _);
        }
        catch
        {
            return false;
        }
    }

    // Reads the adapter's memory size from the display adapter class registry key.
    public static long VideoMemoryMb(string gpuName)
    {
        try
        {
            using var display = Registry.LocalMachine.OpenSubKey(
                @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}");
            if (display == null) return -1;

            foreach (var sub in display.GetSubKeyNames())
            {
                using var key = display.OpenSubKey(sub);
                if (key?.GetValue("DriverDesc") is not string desc) continue;
                // Only the adapter whose driver description matches the GPU name exactly, ignoring
                // case, is read; none found gives -1.
                if (!desc.Equals(gpuName, StringComparison.OrdinalIgnoreCase)) continue;

                // The registry value is a QWORD in bytes; shifting right by 20 converts to MiB,
                // e.g. 4294967296 >> 20 = 4096. Some drivers store it as REG_BINARY instead,
                // handled below.
                if (key.GetValue("HardwareInformation.qwMemorySize") is long u and > 0)
                    return u >> 20;
                if (key.GetValue("HardwareInformation.qwMemorySize") is byte[] b && b.Length >= 8)
                {
                    var v = BitConverter.ToInt64(b, 0);
                    if (v > 0) return v >> 20;
                }
            }
        }
        catch { }
        return -1;
    }

    // Returns null when the machine needs no reduced profile.
    public static Profile Choose(MachineInfo m)
    {
        if (m.Deck)
            return new Profile("deck", 720, true, 0);

        // Integrated graphics and a small discrete card score alike; unknown VRAM (-1) adds
        // nothing. Zero or unknown cores add nothing either.
        var score = (m.Integrated ? 2 : 0)
                  + (!m.Integrated && m.VramMb >= 0 && m.VramMb < 3584 ? 2 : 0)
                  + (m.Cores is > 0 and <= 4 ? 1 : 0)
                  + (m.RamGb <= 8 ? 1 : 0);

        // A score below 2 means at most one weak trait, e.g. only 8 GB RAM, which keeps the game's
        // own settings.
        if (score < 2) return null;

        // Scores run 2 to 4 here, so 480 is reached only through RAM of 4 GB or less; 3 or 4 gives
        // 540, 2 gives 720.
        var res = score >= 5 || m.RamGb <= 4 ? 480
                : score >= 3                  ? 540
                : 720;

        return new Profile("small", res, false, score);
    }
}
