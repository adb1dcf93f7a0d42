/*
 * Recolors and resizes glow sticks. When the plugin loads, it binds eight config entries and hooks
 * UpdateProperties as a prefix on GlowstickInstance.Setup, so it runs before every Setup call. The
 * prefix reads the settings through EntryPoint's static properties. It picks either a random or a
 * fixed RGB color, scales it by the clamped brightness, and writes it to the instance's target
 * color and to four type-wide color fields. Logout wraps the plugin's log source, which Load must
 * hand it before any prefix can log.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace ColorfulGlowStick
{
    /// <summary>
    /// The GUID string is reused as the Harmony id and as the config file name plus .cfg, so keep
    /// all three matched if it changes.
    /// </summary>
    [BepInPlugin("OBREREX.ColorfulGlowStick", "ColorfulGlowStick", "1.1.0")]
    public class EntryPoint : BasePlugin
    {
        /// <summary>
        /// The order matters: logger first, then settings, then patching. The prefix reads the
        /// bound entries, so patching before binding would let a Setup call reach null entries.
        /// </summary>
        public override void Load() 
        {
            Logout.LogInstance = Log;
            var harmony = new Harmony("OBREREX.ColorfulGlowStick");

            // Bind returns the stored value when the key already exists in the file, and otherwise
            // adds it with the given default. The ranges in the descriptions are only text;
            // clamping happens in UpdateProperties.
            _lightrange = configFile.Bind("GlowStick Properties Setting", "LightRange", 4f, "The light range of glow sticks.");
            _coloralpha = configFile.Bind("GlowStick Properties Setting", "Brightness", 0.3f, "The brightness of glow sticks.( Min 0.0 - Max 1.0 )");
            _forcelight = configFile.Bind("Light Colorful Setting", "ForceBright", true, "Allow glow sticks appear dark color when this option disable.");
            _logcolor = configFile.Bind("Light Colorful Setting", "LogColorValue", false, "Out print the color value of the glow stick to log when through a new glow stick");
            _fixedcolor = configFile.Bind("Light Color Fixed Setting", "EnableFixedColor", false, "Enable fixed color. It will turn off Light Colorful function.");
            _fixedred = configFile.Bind("Light Color Fixed Setting", "Red", 255, "RGB - Red ( Min 0 - Max 255 ).");
            _fixedgreen = configFile.Bind("Light Color Fixed Setting", "Green", 255, "RGB - Green ( Min 0 - Max 255 ).");
            _fixedblue = configFile.Bind("Light Color Fixed Setting", "Blue", 255, "RGB - Blue ( Min 0 - Max 255 ).");

            // GetMethod by name finds only public methods. The prefix must keep its parameter
            // named __instance so Harmony passes in the patched object.
            MethodInfo original = typeof(GlowstickInstance).GetMethod("Setup");
            MethodInfo prefix = typeof(ColorfulGlowStick).GetMethod("UpdateProperties");
            harmony.Patch(original, new HarmonyMethod(prefix));
            // Also applies any Harmony attribute patches declared in this assembly.
            harmony.PatchAll();
        }

        /// <summary>
        /// A single generator shared by every glow stick, so successive sticks draw from one
        /// sequence.
        /// </summary>
        public static System.Random shinestick_random = new System.Random();
        private static ConfigEntry<float> _lightrange;
        private static ConfigEntry<bool> _forcelight;
        private static ConfigEntry<float> _coloralpha;
        private static ConfigEntry<bool> _logcolor;
        private static ConfigEntry<bool> _fixedcolor;
        private static ConfigEntry<int> _fixedred;
        private static ConfigEntry<int> _fixedgreen;
        private static ConfigEntry<int> _fixedblue;
        /// <summary>
        /// The static initializer creates the file under the BepInEx config folder before Load
        /// runs, and saveOnInit writes it at once.
        /// </summary>
        public static ConfigFile configFile = new ConfigFile(Path.Combine(Paths.ConfigPath, "OBREREX.ColorfulGlowStick.cfg"), saveOnInit: true);
        /// <summary>
        /// Each property reads its entry on every access rather than caching it.
        /// </summary>
        public static float CGSlightRange { get { return _lightrange.Value; } }
        public static bool CGSforceLight { get { return _forcelight.Value; } }
        public static float CGScolorAlpha { get { return _coloralpha.Value; } }
        public static bool CGSlogColor { get { return _logcolor.Value; } }
        public static bool CGSfixedColor { get { return _fixedcolor.Value; } }
        public static int CGSfixedRed { get { return _fixedred.Value; } }
        public static int CGSfixedGreen { get { return _fixedgreen.Value; } }
        public static int CGSfixedBlue { get { return _fixedblue.Value; } }        
    }

    public static class ColorfulGlowStick
    {
        /// <summary>
        /// Makes the fixed-color message print once per process rather than once per glow stick.
        /// </summary>
        private static bool _fixedColorLogged = false;

        /// <summary>
        /// Runs as a Harmony prefix before GlowstickInstance.Setup. It returns void, so Setup
        /// always runs afterward with the values set here.
        /// </summary>
        public static void UpdateProperties(GlowstickInstance __instance)
        {
            float color_alpha = EntryPoint.CGScolorAlpha;
            float color_x = 0.0f;
            float color_y = 0.0f;
            float color_z = 0.0f;
            // Clamps brightness into 0..1, so 1.7 becomes 1.0. It acts as a multiplier on channels
            // that can reach 10.
            if (color_alpha > 1.00f)
            {
                color_alpha = 1.00f;
            }
            else if (color_alpha < 0.00f)
            {
                color_alpha = 0.00f;
            }
            __instance.s_lightRange = EntryPoint.CGSlightRange;
            if (EntryPoint.CGSfixedColor == false)
            {
                if (EntryPoint.CGSforceLight == true)
                {
                    // Redraws until the three channels sum to more than 120, which rejects dim
                    // colors. The counter starts at 0, so at least one draw always happens.
                    for (int forcelight_AoiYukiNO = 0; forcelight_AoiYukiNO <= 120;)
                    {
                        // Next(1, 100) yields 1 through 99, never 0 or 100.
                        color_x = EntryPoint.shinestick_random.Next(1, 100);
                        color_y = EntryPoint.shinestick_random.Next(1, 100);
                        color_z = EntryPoint.shinestick_random.Next(1, 100);
                        forcelight_AoiYukiNO = (int)color_x + (int)color_y + (int)color_z;
                    }
                }
                else
                {
                    color_x = EntryPoint.shinestick_random.Next(1, 100);
                    color_y = EntryPoint.shinestick_random.Next(1, 100);
                    color_z = EntryPoint.shinestick_random.Next(1, 100);
                }
                // Puts each channel in 0.1..9.9, the same 0..10 scale the fixed branch uses, where
                // 255 maps to 10.
                color_x = color_x / 10;
                color_y = color_y / 10;
                color_z = color_z / 10;
                if (EntryPoint.CGSlogColor == true)
                {
                    // Converts back to a 0..255 figure for the log, before brightness is applied.
                    // A draw of 50 becomes 5.0 and logs as 127.
                    string color_x_printlog = ((int)(color_x * 25.5f)).ToString();
                    string color_y_printlog = ((int)(color_y * 25.5f)).ToString();
                    string color_z_printlog = ((int)(color_z * 25.5f)).ToString();
                    string IUnderstandLoveAoiYuki = color_alpha.ToString();
                    Logout.Log("A new glow stick has been throughed with color ( " + color_x_printlog + "/255 , " + color_y_printlog + "/255 , " + color_z_printlog + "/255 , " + IUnderstandLoveAoiYuki + "/1.0 ).");
                }
                // Brightness scales the final color. At the default 0.3, a channel of 5.0 becomes
                // 1.5, so channels can exceed 1.
                color_x = color_x * color_alpha;
                color_y = color_y * color_alpha;
                color_z = color_z * color_alpha;
                // The target color belongs to this instance, but the four static fields are shared
                // by the type, so every call overwrites them with the latest stick's color.
                __instance.m_LightColorTarget = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColor = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColorYellow = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColorChristmas = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColorHalloween = new Color(color_x, color_y, color_z, 1.00f);
            }
            else
            {
                // Each configured channel is clamped to 0..255 and mapped to 0..10. For example,
                // 128 gives about 5.02, and 300 is treated like 255.
                if (EntryPoint.CGSfixedRed > 255)
                {
                    color_x = 10;
                }
                else if (EntryPoint.CGSfixedRed < 0)
                {
                    color_x = 0;
                }
                else
                {
                    color_x = EntryPoint.CGSfixedRed / 25.5f;
                }
                if (EntryPoint.CGSfixedGreen > 255)
                {
                    color_y = 10;
                }
                else if (EntryPoint.CGSfixedGreen < 0)
                {
                    color_y = 0;
                }
                else
                {
                    color_y = EntryPoint.CGSfixedGreen / 25.5f;
                }
                if (EntryPoint.CGSfixedBlue > 255)
                {
                    color_z = 10;
                }
                else if (EntryPoint.CGSfixedBlue < 0)
                {
                    color_z = 0;
                }
                else
                {
                    color_z = EntryPoint.CGSfixedBlue / 25.5f;
                }
                if (EntryPoint.CGSlogColor == true)
                {
                    if (!_fixedColorLogged)
                    {
                        // Logs the configured integers as written, not the clamped values.
                        string color_x_printlog = EntryPoint.CGSfixedRed.ToString();
                        string color_y_printlog = EntryPoint.CGSfixedGreen.ToString();
                        string color_z_printlog = EntryPoint.CGSfixedBlue.ToString();
                        string IUnderstandLoveAoiYuki = color_alpha.ToString();
                        Logout.Log("Glow sticks using fixed light color ( " + color_x_printlog + "/255 , " + color_y_printlog + "/255 , " + color_z_printlog + "/255 , " + IUnderstandLoveAoiYuki + "/1.0 ).");
                        _fixedColorLogged = true;
                    }
                }
                // Applies the same brightness scaling and assignments as the random branch; 255 at
                // 0.3 gives 3.0.
                color_x = color_x * color_alpha;
                color_y = color_y * color_alpha;
                color_z = color_z * color_alpha;
                __instance.m_LightColorTarget = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColor = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColorYellow = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColorChristmas = new Color(color_x, color_y, color_z, 1.00f);
                GlowstickInstance.s_lightColorHalloween = new Color(color_x, color_y, color_z, 1.00f);
            }
        }
    }
    public static class Logout
    {
        /// <summary>
        /// Must be set before Log is called; EntryPoint.Load assigns it as its first step.
        /// </summary>
        public static ManualLogSource LogInstance;
        /// <summary>
        /// Formats with string.Format. A call with a single string argument resolves to the other
        /// overload, so braces in plain text are not parsed.
        /// </summary>
        public static void Log(string format, params object[] AoiYuki)
        {
            Log(string.Format(format, AoiYuki));
        }
        public static void Log(string str)
        {
            // Every message goes out at Message level.
            LogInstance.Log(LogLevel.Message, str);
        }
    }
}
