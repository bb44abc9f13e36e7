/*
 * Checks Loc.T: "german" translates the key, "french" and "English" give it back unchanged, a key
 * with no entry returns itself, and Loc.Force overrides the language asked for.
 */
namespace Launcher.Tests;

public class LocTests
{
    [Fact]
    public void TTranslatesFromTheFrenchKey()
    {
        Assert.Equal("ZURÜCK", Loc.T("RETOUR", "german"));
        Assert.Equal("RETOUR", Loc.T("RETOUR", "french"));
        Assert.Equal("RETOUR", Loc.T("RETOUR", "English"));
        Assert.Equal("Pas de ligne", Loc.T("Pas de ligne", "italian"));
        try
        {
            Loc.Force = "spanish";
            Assert.Equal("VOLVER", Loc.T("RETOUR", "german"));
        }
        finally
        {
            // Reset in finally so a failed assertion cannot leave the override on for other tests.
            Loc.Force = null!;
        }
    }
}
