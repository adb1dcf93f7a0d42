/*
 * Sets up the plugin: Load binds the settings to their own config file, patches the game's
 * glowstick update and throw methods with the prefixes in ColorfulGlowStick, and registers the
 * network event that receives colors from other players. Settings are exposed as static properties
 * that read their config entry on each access, so the patched methods see current values. Binding
 * comes before patching because the properties dereference entries that stay null until bound.
 */
using BepInEx.Logging;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using GTFO.API;
using SNetwork;

namespace ColorfulGlowStick
{
    /// <summary>
    /// Requires the gtfo-api plugin, which supplies NetworkAPI.
    /// </summary>
    [BepInPlugin("ColorfulGlowStick", "ColorfulGlowStick", "2.0.0")]
    [BepInDependency("dev.gtfomodding.gtfo-api", BepInDependency.DependencyFlags.HardDependency)]
    public class EntryPoint : BasePlugin
    {
        /// <summary>
        /// One shared generator serves both random channels and random pool picks.
        /// </summary>
        public static System.Random shinestick_random = new System.Random();
        public static ConfigFile configFile = 
            new ConfigFile(Path.Combine(BepInEx.Paths.ConfigPath,"OBREREX.ColorfulGlowStick.cfg"),true);
        
        private static ConfigEntry<float> _lightrange;
        public static float CGSlightRange => _lightrange.Value;
        private static ConfigEntry<bool> _forcelight;
        public static bool CGSforceLight => _forcelight.Value;
        private static ConfigEntry<float> _coloralpha;
        public static float CGScolorAlpha => _coloralpha.Value;
        private static ConfigEntry<bool> _logcolor;
        public static bool CGSlogColor => _logcolor.Value;
        private static ConfigEntry<bool> _usecolorgenerator;
        public static bool CGSuseColorGenerator => _usecolorgenerator.Value;
        private static ConfigEntry<string> _prefid_origin;
        public static string CGSprefid_origin => _prefid_origin.Value;
        private static ConfigEntry<float> _lighttime;
        public static float CGSlightTime => _lighttime.Value;
        private static ConfigEntry<bool> _prefid_rolling;
        public static bool CGSprefid_rolling => _prefid_rolling.Value;
        /// <summary>
        /// Index of the next ColorPool entry in order mode; MakeColor advances and wraps it.
        /// </summary>
        public static int CGSprefidRoller = 0;
        private static ConfigEntry<bool> _enable_network;
        public static bool CGSenable_network => _enable_network.Value;

        /// <summary>
        /// Bound defaults: range 5 m, brightness 0.3, lifetime 60 s, generator on, ForceBright on,
        /// a pool of three colors, random pick on, sync off.
        /// </summary>
        public override void Load()
        {
            Logout.LogInstance = Log;
            Harmony harmony = new Harmony("ColorfulGlowStick");
            _lightrange = configFile.Bind(
                "A: GlowStick Properties Setting"
                ,"LightRange",5f
                ,"The light range of glowsticks.( Meters )");
            _coloralpha = configFile.Bind(
                "A: GlowStick Properties Setting",
                "Brightness",0.3f,"The brightness of glowsticks.( Min 0.0 - Max 1.0 )");
            _lighttime = configFile.Bind(
                "A: GlowStick Properties Setting",
                "LightTime",60f,"The brightest duration of glowsticks.( Seconds )");
            _usecolorgenerator = configFile.Bind(
                "A: GlowStick Properties Setting",
                "UseColorGenerator",true,"Use the [Color Generator Mode], generate a completely random color everytime.(Else use [Prefined Color Mode])");
            // When on, the generator redraws until the channel sum exceeds 120; when off, the
            // first draw is kept.
            _forcelight = configFile.Bind(
                "B: Color Generator Mode",
                "ForceBright",true,"Allow glow sticks appear dark color when this option disable.");
            _logcolor = configFile.Bind(
                "A: GlowStick Properties Setting",
                "LogColorValue",false,"Use for debug. Out print the color value of the glow stick to log when throwing a new glowstick.");
            // Each entry takes three comma-separated numbers; MakeColor counts a missing one as 0.
            _prefid_origin = configFile.Bind(
                "C: Prefined Color Mode",
                "ColorPool","255,63,0 0,255,63 63,0,255","All possible colors the glowsticks can use. Each color use three 0-255 RGB value, and separate other color with space.");
            _prefid_rolling = configFile.Bind(
                "C: Prefined Color Mode",
                "RandomPickColor",true,"If this option disable, the [Prefined Color Mode] will pick colors keeping the sort of color pool rather than randomly.");
            // Off by default; each player then colors glowsticks locally and nothing is sent.
            _enable_network = configFile.Bind(
                "D: Network Sync",
                "EnableSync",false,"[TESTING]Enable multiplayer glowsticks color sync.");

            // Both methods are found by name, and Throw is the overload taking a single float.
            MethodInfo method_to_patch = typeof(GlowstickInstance).GetMethod("Update");
            MethodInfo method_patch = typeof(ColorfulGlowStick).GetMethod("UpdateProperties");
            // Passing the method as the first HarmonyMethod argument installs it as a prefix.
            harmony.Patch(method_to_patch,new HarmonyMethod(method_patch));

            MethodInfo method_to_patch_B = typeof(ThrowingWeapon).GetMethod("Throw",new Type[]{typeof(float)});
            MethodInfo method_patch_B = typeof(ColorfulGlowStick).GetMethod("SendColorOnThrow");
            harmony.Patch(method_to_patch_B,new HarmonyMethod(method_patch_B));

            harmony.PatchAll();

            // The sender id is ignored, and each received message replaces InNetworkStorage, so a
            // message no glowstick has used yet is lost when another arrives.
            NetworkAPI.RegisterEvent<GlowStickMessage>("GlowStickMessage",delegate (ulong _ulong, GlowStickMessage Package)
    		{
                ColorfulGlowStick.InNetworkStorage = Package;
                Logout.LogInstance.Log(LogLevel.Message,"Network.Package_Received");
    		});

            Logout.LogInstance.Log(LogLevel.Message,"Load Finished.");
        }


    }
}
