/*
 * Sets glow stick light range, light lifetime and colour from user settings. EntryPoint binds
 * eight entries in a config file that its static constructor creates, and Load hooks
 * UpdateProperties in front of GlowstickInstance.Setup through Harmony. On each Setup call,
 * UpdateProperties reads the settings through EntryPoint's static properties. It either draws a
 * random colour or takes one from a space-separated pool, scales it by the clamped brightness, and
 * writes it to the stick and to the class's shared static colours. Logout forwards messages to the
 * plugin logger that Load stores.
 */
using GameData;
using HarmonyLib;
using BepInEx.Configuration;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using BepInEx.Logging;
using System;
using System.IO;
using System.Reflection;

namespace ColorfulGlowStick
{
    [BepInPlugin("OBREREX.ColorfulGlowStick", "OBREREX.ColorfulGlowStick", "1.2.1")]
    public class EntryPoint : BasePlugin
    {
        /// <summary>
        /// Runs before any static member is used, so the random source, the config file and the
        /// pool cursor exist before Load binds entries; the true argument makes the file save when
        /// it is created.
        /// </summary>
        static EntryPoint()
        {
            shinestick_random = new Random();
            configFile = new ConfigFile(Path.Combine(Paths.ConfigPath, "OBREREX.ColorfulGlowStick.cfg"), true);
            CGSprefidRoller = 0;
        }
        /// <summary>
        /// One generator is shared by all sticks and is used both for generated colours and for
        /// random pool picks.
        /// </summary>
        public static Random shinestick_random;

        public static ConfigFile configFile;

        /// <summary>
        /// Each of these getters reads a ConfigEntry bound in Load, so they only work after Load
        /// has run, and they return the entry's current Value on every read.
        /// </summary>
        public static float CGSlightRange
        {
            get
            {
                return _lightrange.Value;
            }
        }
        public static bool CGSforceLight
        {
            get
            {
                return _forcelight.Value;
            }
        }
        public static float CGScolorAlpha
        {
            get
            {
                return _coloralpha.Value;
            }
        }
        public static bool CGSlogColor
        {
            get
            {
                return _logcolor.Value;
            }
        }
        public static bool CGSuseColorGenerator
        {
            get
            {
                return _usecolorgenerator.Value;
            }
        }
        public static string CGSprefid_origin
        {
            get
            {
                return _prefid_origin.Value;
            }
        }
        public static float CGSlightTime
        {
            get
            {
                return _lighttime.Value;
            }
        }
        public static bool CGSprefid_rolling
        {
            get
            {
                return _prefid_rolling.Value;
            }
        }

        private static ConfigEntry<float> _lightrange;
        private static ConfigEntry<bool> _forcelight;
        private static ConfigEntry<float> _coloralpha;
        private static ConfigEntry<bool> _logcolor;
        private static ConfigEntry<bool> _usecolorgenerator;
        private static ConfigEntry<string> _prefid_origin;
        private static ConfigEntry<float> _lighttime;
        private static ConfigEntry<bool> _prefid_rolling;
        /// <summary>
        /// Index of the next pool entry when RandomPickColor is off; it keeps its value across
        /// sticks and wraps to 0 after the last entry.
        /// </summary>
        public static int CGSprefidRoller;
        /// <summary>
        /// Stores the logger first so Logout can write, binds every setting, then installs
        /// UpdateProperties as a prefix on GlowstickInstance.Setup; PatchAll also applies any
        /// Harmony attributes in this assembly.
        /// </summary>
        public override void Load()
        {
            Logout.LogInstance = base.Log;
            Harmony harmony = new Harmony("OBREREX.ColorfulGlowStick");
            _lightrange = configFile.Bind<float>("A: GlowStick Properties Setting", "LightRange", 5.0f, "The light range of glowsticks.( Meters )");
            _coloralpha = configFile.Bind<float>("A: GlowStick Properties Setting", "Brightness", 0.3f, "The brightness of glowsticks.( Min 0.0 - Max 1.0 )");
            _lighttime = configFile.Bind<float>("A: GlowStick Properties Setting", "LightTime", 60.0f, "The brightest duration of glowsticks.( Seconds )");
            _usecolorgenerator = configFile.Bind<bool>("A: GlowStick Properties Setting", "UseColorGenerator", true, "Use the [Color Generator Mode], generate a completely random color everytime.(Else use [Prefined Color Mode])");
            _forcelight = configFile.Bind<bool>("B: Color Generator Mode", "ForceBright", true, "Allow glow sticks appear dark color when this option disable.");
            _logcolor = configFile.Bind<bool>("A: GlowStick Properties Setting", "LogColorValue", false, "Use for debug. Out print the color value of the glow stick to log when throwing a new glowstick.");
            _prefid_origin = configFile.Bind<string>("C: Prefined Color Mode", "ColorPool", "255,63,0 0,255,63 63,0,255", "All possible colors the glowsticks can use. Each color use three 0-255 RGB value, and separate other color with space.");
            _prefid_rolling = configFile.Bind<bool>("C: Prefined Color Mode", "RandomPickColor", true, "If this option disable, the [Prefined Color Mode] will pick colors keeping the sort of color pool rather than randomly.");

            // The patch is wired by reflection, with UpdateProperties passed in the prefix slot
            // and no postfix, transpiler or finalizer.
            MethodInfo original = typeof(GlowstickInstance).GetMethod("Setup");
            MethodInfo mth = typeof(ColorfulGlowStick).GetMethod("UpdateProperties");
            harmony.Patch(original, new HarmonyMethod(mth), null, null, null);
            harmony.PatchAll();
        }
    }
    public static class ColorfulGlowStick
    {
        /// <summary>
        /// As a void prefix it never skips Setup, so the original still runs afterwards with the
        /// fields set here; Harmony fills the parameter named __instance with the stick being set
        /// up.
        /// </summary>
        public static void UpdateProperties(GlowstickInstance __instance)
        {
            __instance.s_lightRange = EntryPoint.CGSlightRange;
            __instance.s_lightLifeTime = EntryPoint.CGSlightTime;

            // Brightness is clamped to 0..1, so 1.5 becomes 1.0 and -0.2 becomes 0.0; it later
            // multiplies each channel.
            float alpha = EntryPoint.CGScolorAlpha;
            if (alpha > 1)
            {
                alpha = 1.0f;
            }
            else if (alpha < 0)
            {
                alpha = 0.0f;
            }

            // A blank ColorPool has no colours to pick, so the generator makes one instead.
            if (EntryPoint.CGSuseColorGenerator || string.IsNullOrWhiteSpace(EntryPoint.CGSprefid_origin))
            {
                float R = 0;
                float G = 0;
                float B = 0;
                if (EntryPoint.CGSforceLight)
                {
                    // With ForceBright on, all three channels are redrawn until their sum exceeds
                    // 120. This rules out dark mixes such as 10,20,30, whose sum is 60. Next(1,
                    // 100) gives 1 to 99.
                    int SUM = 0;
                    while(SUM <= 120)
                    {
                        R = EntryPoint.shinestick_random.Next(1, 100);
                        G = EntryPoint.shinestick_random.Next(1, 100);
                        B = EntryPoint.shinestick_random.Next(1, 100);

                        SUM = ((int)R) + ((int)G) + ((int)B);
                    }

                }
                else
                {
                    R = EntryPoint.shinestick_random.Next(1, 100);
                    G = EntryPoint.shinestick_random.Next(1, 100);
                    B = EntryPoint.shinestick_random.Next(1, 100);
                }

                // Dividing by 10 maps 1..99 to 0.1..9.9, the same 0..10 scale the pool branch
                // uses, where 10 stands for 255. For example, 50 becomes 5.0, is logged as
                // 127/255, and becomes 1.5 after a 0.3 brightness.
                R /= 10;
                G /= 10;
                B /= 10;

                if (EntryPoint.CGSlogColor)
                {
                    // Multiplying back by 25.5 logs each channel on a 0-255 scale before
                    // brightness is applied.
                    Logout.Log("A new glow stick has been throwed with color ( " + ((int)((R) * 25.5f)).ToString() + "/255 , " + ((int)((G) * 25.5f)).ToString() + "/255 , " + ((int)((B) * 25.5f)).ToString() + "/255 , " + alpha.ToString() + "/1.0 ).");
                }

                R *= alpha;
                G *= alpha;
                B *= alpha;

                // The colour goes to this stick's target and also overwrites the three shared
                // static colours, so those hold the latest stick's colour for every instance;
                // alpha stays 1 because brightness is already folded into RGB.
                __instance.m_LightColorTarget = new UnityEngine.Color(R, G, B, 1f);
                GlowstickInstance.s_lightColorYellow = new UnityEngine.Color(R, G, B, 1f);
                GlowstickInstance.s_lightColorChristmas = new UnityEngine.Color(R, G, B, 1f);
                GlowstickInstance.s_lightColorHalloween = new UnityEngine.Color(R, G, B, 1f);

            }
            else
            {
                // RemoveEmptyEntries lets several spaces separate colours; a blank pool never
                // reaches this line because the branch above catches it.
                string[] Color_origin = EntryPoint.CGSprefid_origin.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string[] color_value;

                // Random picks can repeat. In order mode the shared cursor advances and wraps, so
                // with the default three-colour pool the sticks cycle first, second, third, first.
                if (EntryPoint.CGSprefid_rolling)
                {
                    color_value = Color_origin[EntryPoint.shinestick_random.Next(Color_origin.Length)].Split(new char[] { ',' });
                }
                else
                {
                    color_value = Color_origin[EntryPoint.CGSprefidRoller].Split(new char[] { ',' });
                    EntryPoint.CGSprefidRoller += 1;
                    if (EntryPoint.CGSprefidRoller >= Color_origin.Length)
                    {
                        EntryPoint.CGSprefidRoller = 0;
                    }
                }

                // A missing or non-numeric value counts as 0.
                float R = double.TryParse(color_value[0], out double red) ? (float)red : 0;
                float G = color_value.Length > 1 && double.TryParse(color_value[1], out double green) ? (float)green : 0;
                float B = color_value.Length > 2 && double.TryParse(color_value[2], out double blue) ? (float)blue : 0;

                // Each channel maps 0..255 to 0..10 by dividing by 25.5, so 255 gives 10 and 63
                // gives about 2.47; values above 255 are capped at 10 and negatives become 0. With
                // brightness 0.3, the default first colour 255,63,0 ends as about 3.0, 0.74 and 0.
                if (R > 255)
                {
                    R = 10.0f;
                }
                else if (R < 0)
                {
                    R = 0.0f;
                }
                else
                {
                    R = R / 25.5f;
                }

                if (G > 255)
                {
                    G = 10.0f;
                }
                else if (G < 0)
                {
                    G = 0.0f;
                }
                else
                {
                    G = G / 25.5f;
                }

                if (B > 255)
                {
                    B = 10.0f;
                }
                else if (B < 0)
                {
                    B = 0.0f;
                }
                else
                {
                    B = B / 25.5f;
                }

                if (EntryPoint.CGSlogColor)
                {
                    // Multiplying back by 25.5 logs the pool value before brightness is applied,
                    // followed by the number of colours in the pool.
                    Logout.Log("Glow sticks using predefined light color ( " + (R * 25.5f).ToString() + "/255 , " + (G * 25.5f).ToString() + "/255 , " + (B * 25.5f).ToString() + "/255 , " + alpha.ToString() + "/1.0 ) in total " + Color_origin.Length.ToString() + ".");
                }

                R *= alpha;
                G *= alpha;
                B *= alpha;

                // These are the same writes as in the generator branch, including the overwrite of
                // the shared static colours.
                __instance.m_LightColorTarget = new UnityEngine.Color(R, G, B, 1f);
                GlowstickInstance.s_lightColorYellow = new UnityEngine.Color(R, G, B, 1f);
                GlowstickInstance.s_lightColorChristmas = new UnityEngine.Color(R, G, B, 1f);
                GlowstickInstance.s_lightColorHalloween = new UnityEngine.Color(R, G, B, 1f);
            }
        }
    }
    /// <summary>
    /// Holds the logger that Load assigns; before Load runs, LogInstance is null.
    /// </summary>
    public static class Logout
    {
        public static ManualLogSource LogInstance;
        /// <summary>
        /// Formats with string.Format, then calls the single-string overload, which the compiler
        /// prefers for one string argument, so this method does not call itself.
        /// </summary>
        public static void Log(string format, params object[] AoiYuki)
        {
            Log(string.Format(format, AoiYuki));
        }
        public static void Log(string str)
        {
            // Every message is written at Message level.
            LogInstance.Log(LogLevel.Message, str);
        }
    }
}
