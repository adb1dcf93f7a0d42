// Stand-in game program: does the loader's part (loads a plug-in DLL, creates its plug-in class,
// calls Load) and the game's part (the player throws the items named on the command line; a
// glow stick lands, is set up and runs a few frames), then prints what each stick ends with.
// Run it from the game folder: StandInGame <plug-in DLL> <item> [<item> ...]
using System.Globalization;
using System.Reflection;
using BepInEx;
using BepInEx.Unity.IL2CPP;

Assembly plugin = Assembly.LoadFrom(Path.GetFullPath(args[0]));
Type pluginType = plugin.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null && typeof(BasePlugin).IsAssignableFrom(t));
((BasePlugin)Activator.CreateInstance(pluginType)).Load();

int sticks = 0;
foreach (string item in args.Skip(1))
{
    new ThrowingWeapon { LeftHandGripAnim = item }.Throw(1f);
    if (item != "GlowStick")
    {
        continue;
    }
    var stick = new GlowstickInstance();
    stick.Setup();
    for (int frame = 0; frame < 3; frame++)
    {
        stick.Update();
    }
    UnityEngine.Color c = stick.m_LightColorTarget;
    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "stick {0}: color {1} {2} {3} {4} range {5} lifetime {6}",
        ++sticks, c.r, c.g, c.b, c.a, stick.s_lightRange, stick.s_lightLifeTime));
}
