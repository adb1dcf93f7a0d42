using Xunit;
using static ColorfulGlowStick.Tests.StandInGame;

namespace ColorfulGlowStick.Tests;

public class Part003Tests
{
    /// <summary>
    /// The pool is read in order, and the non-default range and lifetime show that both settings
    /// reach each stick; 300,-5,51 gives 10,0,2 at brightness 1.
    /// </summary>
    private const string PoolInOrder = "[A: GlowStick Properties Setting]\nBrightness = 1\nUseColorGenerator = false\nLightRange = 7.5\nLightTime = 30\n"
        + "[C: Prefined Color Mode]\nColorPool = 300,-5,51 0,255,0 0,0,255\nRandomPickColor = false\n";

    [Fact]
    public void FirstStartWritesAllSettingsLogsLoadFinishedAndAnEditedOneTakesEffectOnTheNextStart()
    {
        GameRun first = AssertFirstStartWritesSettingsAndReadsAnEdit("003", "5", "LightRange = 5", "Brightness = 0.3", "LightTime = 60",
            "UseColorGenerator = True", "LogColorValue = False", "ForceBright = True", "ColorPool = 255,63,0 0,255,63 63,0,255",
            "RandomPickColor = True", "EnableSync = False");
        Assert.Contains("[Message:ColorfulGlowStick] Load Finished.", first.Output);
    }

    [Fact]
    public void LocalColourGeneratorGivesEachStickRangeLifetimeABrightColourAndTheMarker()
    {
        GameRun run = Run("003", "[A: GlowStick Properties Setting]\nBrightness = 5\n", Throws(2000));
        Assert.Equal(2000, run.Sticks.Count);
        Assert.All(run.Sticks, stick =>
        {
            Assert.Equal((5f, 60f, 1.1f), (stick.Range, stick.Lifetime, stick.A));
            AssertBrightRolls(stick);
        });
        // LogColorValue is off by default, so no colour line may appear.
        Assert.DoesNotContain("Made color", run.Output);
    }

    [Fact]
    public void LocalColourPoolInOrderClampsIsNotAdvancedByLaterFramesAndWhenBlankTheGeneratorColours()
    {
        // Each stick runs three Update frames, yet the colours step one entry per stick and wrap
        // to the first on the fourth.
        GameRun run = Run("003", PoolInOrder, "GlowStick", "GlowStick", "GlowStick", "GlowStick");
        Assert.Equal(new[] { (10f, 0f, 2f), (0f, 10f, 0f), (0f, 0f, 10f), (10f, 0f, 2f) }, run.Sticks.Select(s => (s.R, s.G, s.B)));
        Assert.All(run.Sticks, stick => Assert.Equal((7.5f, 30f, 1.1f), (stick.Range, stick.Lifetime, stick.A)));
        // A pool of one space counts as blank and falls back to the generator.
        GameRun blank = Run("003", PoolInOrder.Replace("300,-5,51 0,255,0 0,0,255", " "), Throws(2));
        Assert.Equal(2, blank.Sticks.Count);
        Assert.All(blank.Sticks, AssertBrightRolls);
    }

    [Fact]
    public void SyncSendsOneColourPerThrownGlowStickAndTheNextStickTakesItOnce()
    {
        // The CFoam throw sends no colour, so the second glow stick gets the second pool entry,
        // and two packets arrive for the two glow-stick throws.
        GameRun run = Run("003", PoolInOrder + "[D: Network Sync]\nEnableSync = true\n", "GlowStick", "CFoam", "GlowStick");
        Assert.Equal(new[] { (10f, 0f, 2f), (0f, 10f, 0f) }, run.Sticks.Select(s => (s.R, s.G, s.B)));
        Assert.All(run.Sticks, stick => Assert.Equal((7.5f, 30f, 1.1f), (stick.Range, stick.Lifetime, stick.A)));
        Assert.Equal(2, run.Output.Split('\n').Count(l => l == "[Message:ColorfulGlowStick] Network.Package_Received"));
    }

    [Theory]
    [InlineData("True")]
    [InlineData("False")]
    public void LogColorValueLogsEachColourMadeOnTheUnscaledRange(string useColorGenerator)
    {
        string cfg = $"[A: GlowStick Properties Setting]\nBrightness = 0.5\nLogColorValue = true\nUseColorGenerator = {useColorGenerator}\n";
        GameRun run = Run("003", cfg, Throws(3));
        IEnumerable<string> expected = run.Sticks.Select(s =>
            $"[Message:ColorfulGlowStick] Made color( {(int)(s.R / 0.5f * 25.5f)}/255 , {(int)(s.G / 0.5f * 25.5f)}/255 , {(int)(s.B / 0.5f * 25.5f)}/255 , 0.5/1.0 ).");
        Assert.Equal(expected, run.Output.Split('\n').Where(l => l.Contains("Made color")));
    }
}
