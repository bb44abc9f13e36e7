/*
 * Mutable bag of launcher options whose property initializers supply the defaults that remain
 * until something assigns a new value.
 */
namespace Launcher;

public class LauncherSettings
{
    public string Resolution { get; set; } = "1600x900";
    public bool Fullscreen { get; set; }
    public int Scale { get; set; } = 1;

    public int Aa { get; set; }

    /// <summary>
    /// Starts at -1, unlike the other numeric options, which start at 0 or 1.
    /// </summary>
    public int Aniso { get; set; } = -1;

    public string Language { get; set; } = "english";
    public bool VSync { get; set; }
    public bool Fps60 { get; set; } = true;
    public bool Shadows { get; set; } = true;
    public bool Vibration { get; set; } = true;
    public bool Mute { get; set; }

    public string Engine { get; set; } = "native";

    /// <summary>
    /// These free-form values default to empty strings rather than null.
    /// </summary>
    public string Extra { get; set; } = "";
    public string Gpu { get; set; } = "";
    public bool Upscaler { get; set; }

    public int Internal { get; set; }

    public bool CheckUpdates { get; set; } = true;
}
