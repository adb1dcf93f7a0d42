using Xunit;
using static ColorfulGlowStick.Tests.StandInGame;

namespace ColorfulGlowStick.Tests;

public class Part002Tests
{
    /// <summary>
    /// Fixed colour at brightness 0.5: 300 clamps to 255 and gives 255/255*10*0.5 = 5, -5 gives 0
    /// and 51 gives 1, while the log line still shows the raw 300 and -5.
    /// </summary>
    private const string Fixed = "[GlowStick Properties Setting]\nBrightness = 0.5\n[Light Colorful Setting]\nLogColorValue = true\n"
        + "[Light Color Fixed Setting]\nEnableFixedColor = true\nRed = 300\nGreen = -5\nBlue = 51\n";

    [Fact]
    public void FirstStartWritesAllSettingsAndAnEditedOneTakesEffectOnTheNextStart()
    {
        AssertFirstStartWritesSettingsAndReadsAnEdit("002", "4", "LightRange = 4", "Brightness = 0.3", "ForceBright = True", "LogColorValue = False",
            "EnableFixedColor = False", "Red = 255", "Green = 255", "Blue = 255");
    }

    [Fact]
    public void RandomColourGivesEachStickRangeAndABrightColourScaledByClampedBrightness()
    {
        // Brightness 5 must act as 1 for the roll/10 check, and the range stays at the default 4.
        GameRun run = Run("002", "[GlowStick Properties Setting]\nBrightness = 5\n", Throws(2000));
        Assert.Equal(2000, run.Sticks.Count);
        Assert.All(run.Sticks, stick =>
        {
            Assert.Equal(4f, stick.Range);
            AssertBrightRolls(stick);
        });
    }

    [Fact]
    public void FixedColourClampsEachChannelScalesItByBrightnessAndTakesTheLightRange()
    {
        GameRun run = Run("002", Fixed, Throws(3));
        Assert.All(run.Sticks, stick => Assert.Equal((5f, 0f, 1f, 1f, 4f), (stick.R, stick.G, stick.B, stick.A, stick.Range)));
    }

    [Theory]
    [InlineData("true", 1, "Glow sticks using fixed light color ( 300/255 , -5/255 , 51/255 , 0.5/1.0 ).")]
    [InlineData("false", 3, "A new glow stick has been throughed with color")]
    public void LogColorValueLogsEachRandomStickButTheFixedColourOncePerRun(string enableFixedColor, int lines, string line)
    {
        // Only EnableFixedColor is swapped: a fixed colour logs one line for three sticks, a
        // random colour one line per stick.
        GameRun run = Run("002", Fixed.Replace("EnableFixedColor = true", "EnableFixedColor = " + enableFixedColor), Throws(3));
        Assert.Equal(lines, run.Output.Split('\n').Count(l => l.StartsWith("[Message:ColorfulGlowStick] ")));
        Assert.Contains(line, run.Output);
    }
}
