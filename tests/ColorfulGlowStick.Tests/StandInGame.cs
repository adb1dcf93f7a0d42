using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace ColorfulGlowStick.Tests;

public record Stick(float R, float G, float B, float A, float Range, float Lifetime);

public record GameRun(string Output, List<Stick> Sticks, string Cfg);

/// <summary>
/// Starts the stand-in game program with one part's DLL in a fresh game folder, and reads what
/// it prints and the .cfg it leaves. Each run is its own process, so static state and Harmony
/// patches start anew.
/// </summary>
public static class StandInGame
{
    private static string Metadata(string key) =>
        typeof(StandInGame).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value!;

    public static GameRun Run(string part, string? cfg, params string[] items)
    {
        string root = Metadata("Root"), configuration = Metadata("Configuration");
        string game = Directory.CreateTempSubdirectory("cgs").FullName;
        string cfgPath = Path.Combine(game, "BepInEx", "config", "OBREREX.ColorfulGlowStick.cfg");
        if (cfg != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(cfgPath)!);
            File.WriteAllText(cfgPath, cfg);
        }
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = game, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(root, "stubs", "StandInGame", "bin", configuration, "net10.0", "StandInGame.dll"));
        start.ArgumentList.Add(Path.Combine(root, part + "_ColorfulGlowStick", "bin", configuration, "net6.0", "ColorfulGlowStick.dll"));
        items.ToList().ForEach(start.ArgumentList.Add);
        using Process process = Process.Start(start)!;
        Task<string> error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, error.Result);
        List<Stick> sticks = Regex.Matches(output, @"^stick \d+: color (\S+) (\S+) (\S+) (\S+) range (\S+) lifetime (\S+)$", RegexOptions.Multiline)
            .Select(m => m.Groups.Values.Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray())
            .Select(v => new Stick(v[0], v[1], v[2], v[3], v[4], v[5])).ToList();
        return new GameRun(output, sticks, File.ReadAllText(cfgPath));
    }

    /// <summary>
    /// The first start writes each setting with its default; LightRange edited in that file takes
    /// effect on the next start.
    /// </summary>
    public static GameRun AssertFirstStartWritesSettingsAndReadsAnEdit(string part, string lightRange, params string[] settings)
    {
        GameRun first = Run(part, null, "GlowStick");
        Assert.All(settings, setting => Assert.Contains(setting, first.Cfg));
        Assert.Equal(float.Parse(lightRange, CultureInfo.InvariantCulture), first.Sticks.Single().Range);
        GameRun next = Run(part, first.Cfg.Replace("LightRange = " + lightRange, "LightRange = 7.5"), "GlowStick");
        Assert.Equal(7.5f, next.Sticks.Single().Range);
        return first;
    }

    public static string[] Throws(int glowSticks) => Enumerable.Repeat("GlowStick", glowSticks).ToArray();

    /// <summary>
    /// At brightness 1 a generated channel is its roll / 10: each roll is 1..99, and with
    /// ForceBright the three sum above 120.
    /// </summary>
    public static void AssertBrightRolls(Stick stick)
    {
        int[] rolls = new[] { stick.R, stick.G, stick.B }.Select(c => (int)Math.Round(c * 10)).ToArray();
        Assert.All(rolls, roll => Assert.InRange(roll, 1, 99));
        Assert.True(rolls.Sum() > 120, $"rolls {string.Join(",", rolls)} sum to 120 or less");
    }
}
