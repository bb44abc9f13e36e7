/*
 * Checks how MachineProfile sorts GPU names into Steam Deck and integrated adapters, and how
 * Choose picks a preset that shrinks as the machine gets weaker.
 */
namespace Launcher.Tests;

public class MachineProfileTests
{
    [Theory]
    [InlineData("AMD Custom GPU 0405", true)]
    [InlineData("NVIDIA GeForce RTX 3060", false)]
    public void IsDeckName(string name, bool deck) => Assert.Equal(deck, MachineProfile.IsDeckName(name));

    [Theory]
    [InlineData("AMD Custom GPU 0405", true)]
    [InlineData("Intel(R) UHD Graphics 620", true)]
    [InlineData("Intel(R) Arc(TM) Graphics", true)]
    [InlineData("Intel(R) Arc(TM) A770 Graphics", false)]
    [InlineData("Intel(R) Arc Pro B50", false)]
    [InlineData("AMD Radeon(TM) Graphics", true)]
    [InlineData("AMD Radeon 780M", true)]
    [InlineData("AMD Radeon RX 6600", false)]
    [InlineData("Radeon Vega 64", false)]
    [InlineData("NVIDIA GeForce GTX 1650", false)]
    public void IsIntegrated(string name, bool integrated) => Assert.Equal(integrated, MachineProfile.IsIntegrated(name));

    /// <summary>
    /// The defaults describe 8192 MB of video memory, 8 cores and 16 GB of RAM, and no integrated
    /// GPU or Deck; each case changes only the arguments it names.
    /// </summary>
    static MachineInfo Machine(bool integrated = false, long vram = 8192, int cores = 8, double ram = 16, bool deck = false) =>
        new(deck, false, "GPU", integrated, vram, cores, ram);

    [Fact]
    public void ChooseScalesThePresetWithTheMachine()
    {
        // A Deck gets the "deck" kind with 720p internal rendering and fullscreen.
        Assert.Equal(new Profile("deck", 720, true, 0), MachineProfile.Choose(Machine(integrated: true, deck: true)));
        Assert.Equal(new Profile("small", 720, false, 2), MachineProfile.Choose(Machine(integrated: true)));
        Assert.Equal(new Profile("small", 540, false, 3), MachineProfile.Choose(Machine(vram: 2048, cores: 4)));
        // Integrated graphics with 4 GB of RAM drop to 480p.
        Assert.Equal(new Profile("small", 480, false, 3), MachineProfile.Choose(Machine(integrated: true, ram: 4)));
        // Choose gives no preset for this input, so the window shows no panel.
        Assert.Null(MachineProfile.Choose(Machine(vram: -1, cores: 0, ram: 8)));
    }
}
