using Xunit;
using static ColorfulGlowStick.Tests.StandInGame;

namespace ColorfulGlowStick.Tests;

public class Part001Tests
{
    /// <summary>
    /// At brightness 1 a pool channel is clamped/255*10, and with the generator off the pool is
    /// used; each test appends its pool keys under the section header that ends this string.
    /// </summary>
    private const string Pool = "[A: GlowStick Properties Setting]\nBrightness = 1\nUseColorGenerator = false\n[C: Prefined Color Mode]\n";

    [Fact]
    public void FirstStartWritesAllSettingsAndAnEditedOneTakesEffectOnTheNextStart()
    {
        AssertFirstStartWritesSettingsAndReadsAnEdit("001", "5", "LightRange = 5", "Brightness = 0.3", "LightTime = 60", "UseColorGenerator = True",
            "LogColorValue = False", "ForceBright = True", "ColorPool = 255,63,0 0,255,63 63,0,255", "RandomPickColor = True",
            "# The light range of glowsticks.( Meters )");
    }

    [Fact]
    public void ColourGeneratorGivesEachStickRangeLifetimeAndABrightColourScaledByClampedBrightness()
    {
        // Brightness 5 must act as 1, because AssertBrightRolls expects roll/10 in each channel
        // and a larger factor would break its 1..99 range; 2000 sticks give the random rolls many
        // tries.
        GameRun run = Run("001", "[A: GlowStick Properties Setting]\nBrightness = 5\n", Throws(2000));
        Assert.Equal(2000, run.Sticks.Count);
        Assert.All(run.Sticks, stick =>
        {
            Assert.Equal((5f, 60f, 1f), (stick.Range, stick.Lifetime, stick.A));
            AssertBrightRolls(stick);
        });
    }

    [Fact]
    public void ColourPoolPicksAtRandomClampsChannelsIgnoresExtraSpacesAndWhenBlankTheGeneratorColours()
    {
        // 300 clamps to 255 and gives 10, -5 gives 0 and 51 gives 2; forty random picks make it
        // near certain that both entries appear, and the run of extra spaces must not add an
        // entry.
        GameRun run = Run("001", Pool + "ColorPool = 300,-5,51    0,255,0\n", Throws(40));
        var colours = run.Sticks.Select(s => (s.R, s.G, s.B)).ToHashSet();
        Assert.Equal(new HashSet<(float, float, float)> { (10f, 0f, 2f), (0f, 10f, 0f) }, colours);
        GameRun blank = Run("001", Pool + "ColorPool = \n", Throws(2));
        Assert.Equal(2, blank.Sticks.Count);
        Assert.All(blank.Sticks, AssertBrightRolls);
    }

    [Fact]
    public void ColourPoolInOrderWrapsAround()
    {
        // Four throws over three entries show the fourth stick wrapping back to the first.
        GameRun run = Run("001", Pool + "ColorPool = 255,0,0 0,255,0 0,0,255\nRandomPickColor = false\n", Throws(4));
        Assert.Equal(new[] { (10f, 0f, 0f), (0f, 10f, 0f), (0f, 0f, 10f), (10f, 0f, 0f) }, run.Sticks.Select(s => (s.R, s.G, s.B)));
    }

    [Theory]
    [InlineData("True", "A new glow stick has been throwed with color")]
    [InlineData("False", "Glow sticks using predefined light color ( 255/255 , 63/255 , 0/255 , 0.3/1.0 ) in total 3.")]
    public void LogColorValueLogsTheColourOfEachStick(string useColorGenerator, string line)
    {
        string cfg = $"[A: GlowStick Properties Setting]\nLogColorValue = true\nUseColorGenerator = {useColorGenerator}\n[C: Prefined Color Mode]\nRandomPickColor = false\n";
        GameRun run = Run("001", cfg, "GlowStick", "GlowStick", "GlowStick", "GlowStick");
        // Four glow sticks give four plug-in log lines in both modes; with the generator off, the
        // expected line names the default pool of three and the default brightness 0.3.
        Assert.Equal(4, run.Output.Split('\n').Count(l => l.StartsWith("[Message:OBREREX.ColorfulGlowStick] ")));
        Assert.Contains(line, run.Output);
    }
}
