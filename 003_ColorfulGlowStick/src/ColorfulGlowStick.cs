/*
 * Recolors thrown glowsticks through two game methods hooked as Harmony prefixes: SendColorOnThrow
 * runs before a weapon throw, and UpdateProperties runs before each glowstick update. Colors come
 * from MakeColor, either drawn at random or picked from a configured pool, on a 0..10 channel
 * scale multiplied by the brightness setting. With sync off, each glowstick makes its own color in
 * UpdateProperties. With sync on, the thrower makes the color at throw time, stores it in
 * InNetworkStorage and broadcasts it, and receivers overwrite that same static. A glowstick is
 * marked handled by raising its target alpha from 1.0 to 1.1.
 */
using BepInEx.Logging;
using HarmonyLib;
using BepInEx;
using UnityEngine;
using SNetwork;

using System;

namespace ColorfulGlowStick
{
    /// <summary>
    /// Color and light settings passed between players; package_unused marks a message not yet
    /// applied, set true by the sender and cleared when a glowstick takes it.
    /// </summary>
    public struct GlowStickMessage
    {
        public float red;
        public float green;
        public float blue;
        public float range;
        public float time;
        public bool package_unused;
    }
    
    public static class ColorfulGlowStick
    {
        /// <summary>
        /// Latest color message, written by SendColorOnThrow on the thrower and by the network
        /// event on receivers; only one is held, so a newer message replaces one not yet used.
        /// </summary>
        public static GlowStickMessage InNetworkStorage;

        /// <summary>
        /// Returns void, so the original GlowstickInstance.Update still runs after this prefix on
        /// every frame.
        /// </summary>
        public static void UpdateProperties(GlowstickInstance __instance)
        {
            // Alpha 1.0 marks an unhandled stick; every branch that changes the stick sets alpha
            // to 1.1, so later frames return here at once.
            if(__instance.m_LightColorTarget.a != 1.0f) return; // skip flaresticks without alpha signture
            if(!EntryPoint.CGSenable_network)
            {
                Logout.LogInstance.Log(LogLevel.Message,"Update.local");
                __instance.m_progression = 0f; // 重置
                __instance.m_state = eFadeState.Increase; // 光照
                __instance.s_lightRange = EntryPoint.CGSlightRange;
                __instance.s_lightLifeTime = EntryPoint.CGSlightTime;
                float[] RGB = MakeColor();
                Color _color = new Color(RGB[0],RGB[1],RGB[2],1.1f);
                __instance.m_LightColorTarget = _color;
                // The shared static colors for the yellow, Christmas and Halloween variants are
                // overwritten with the same color as well.
                GlowstickInstance.s_lightColorYellow = _color;
                GlowstickInstance.s_lightColorChristmas = _color;
                GlowstickInstance.s_lightColorHalloween = _color;
                return;
            }

            // With sync on and no unused message, the stick keeps alpha 1.0 and is checked again
            // on later frames until a message arrives or it starts fading.
            if(InNetworkStorage.package_unused)
            {
                Logout.LogInstance.Log(LogLevel.Message,"Update.network");
                __instance.m_progression = 0f; // 重置
                __instance.m_state = eFadeState.Increase; // 光照
                __instance.s_lightRange = InNetworkStorage.range;
                __instance.s_lightLifeTime = InNetworkStorage.time;
                Color _color = new Color(InNetworkStorage.red,InNetworkStorage.green,InNetworkStorage.blue,1.1f);
                __instance.m_LightColorTarget = _color;
                GlowstickInstance.s_lightColorYellow = _color;
                GlowstickInstance.s_lightColorChristmas = _color;
                GlowstickInstance.s_lightColorHalloween = _color;
                // Clearing the flag lets one message color only one stick.
                InNetworkStorage.package_unused = false;
                return;
            }

            // A stick that starts fading without ever getting a message is marked handled, so it
            // keeps its own color.
            if (__instance.m_state == eFadeState.Decrease)
            {
                Color color = __instance.m_LightColorTarget;
                color.a = 1.1f;
                __instance.m_LightColorTarget = color;
            }
        }

        public static float[] MakeColor()
        {
            Logout.LogInstance.Log(LogLevel.Message,"MakeColor.doing");
            // Brightness is clamped to 0..1, so a setting of 1.4 becomes 1.0.
            float color_alpha = EntryPoint.CGScolorAlpha;
            if(color_alpha > 1.0f) {color_alpha = 1.0f;}
            else if(color_alpha < 0.0f) {color_alpha = 0.0f;}
            float[] RGB = new float[3];
            // A blank ColorPool has no colors to pick, so the generator makes one instead.
            if(EntryPoint.CGSuseColorGenerator || string.IsNullOrWhiteSpace(EntryPoint.CGSprefid_origin))
            {
                int random_range = 0;
                do
                {
                    random_range = 0;
                    for (int i = 0 ; i <= 2 ; i++)
                    {
                        // Each channel is 1..99; the loop repeats until the sum is above 120,
                        // which keeps colors from being too dark. Example: 50,40,30 sums to 120
                        // and is drawn again.
                        RGB[i] = EntryPoint.shinestick_random.Next(1,100);
                        random_range = random_range + (int)RGB[i];
                    }
                    if(!EntryPoint.CGSforceLight) break; // Break the loop if low brightness of color allowed.
                } while (random_range <= 120);
                // Dividing by 10 gives 0.1..9.9; with brightness 0.3, a drawn 50 becomes 5.0 and
                // then 1.5.
                for (int i = 0 ; i <= 2 ; i++) {RGB[i] = RGB[i]/ 10f;}
                if(EntryPoint.CGSlogColor) Logout.Log(RGB, color_alpha); // Logged before brightness scales it.
                for (int i = 0 ; i <= 2 ; i++) {RGB[i] = RGB[i]* color_alpha;}
            }
            else
            {
                // Pool entries are separated by spaces, and doubled spaces leave no empty entries.
                string[] __split  = EntryPoint.CGSprefid_origin.Split(' ',System.StringSplitOptions.RemoveEmptyEntries);
                string[] __splitB;
                if(EntryPoint.CGSprefid_rolling)
                {
                    __splitB = __split[EntryPoint.shinestick_random.Next(__split.Length)].Split(',',System.StringSplitOptions.None);
                }
                else
                {
                    // In order mode the shared counter walks the pool and wraps to 0 after the
                    // last entry, so three entries give 0,1,2,0.
                    __splitB = __split[EntryPoint.CGSprefidRoller].Split(',',System.StringSplitOptions.None);
                    EntryPoint.CGSprefidRoller++;
                    if(EntryPoint.CGSprefidRoller >= __split.Length) EntryPoint.CGSprefidRoller = 0;
                }
                
                // A missing or non-numeric value counts as 0.
                for (int i = 0 ; i <= 2 ; i++) {RGB[i] = i < __splitB.Length && double.TryParse(__splitB[i], out double value) ? (float)value : 0f;}
                for (int i = 0 ; i <= 2 ; i++) 
                {
                    // Values above 255 map to 10.0, the top of the scale; others divide by 25.5,
                    // so 255 gives 10.0 and 63 gives about 2.47, which brightness 0.3 turns into
                    // about 0.74.
                    if(RGB[i] > 255.0f) RGB[i] = 10.0f;
                    else if(RGB[i] < 0.0f) RGB[i] = 0.0f;
                    else RGB[i] = RGB[i]/ 25.5f;
                }
                if(EntryPoint.CGSlogColor) Logout.Log(RGB, color_alpha); // Logged before brightness scales it.
                for (int i = 0 ; i <= 2 ; i++) {RGB[i] = RGB[i]* color_alpha;}
            }
            return RGB;
        }

        /// <summary>
        /// Runs before ThrowingWeapon.Throw(float); only throws with the glowstick left-hand grip
        /// animation build and send a message.
        /// </summary>
        public static void SendColorOnThrow(ThrowingWeapon __instance)
        {
            Logout.LogInstance.Log(LogLevel.Message,"SendColorOnThrow.getting");
            if(!EntryPoint.CGSenable_network) return;
            
            if(__instance.LeftHandGripAnim == "GlowStick")
            {
                GlowStickMessage Package = new GlowStickMessage();
                float[] RGB = MakeColor();
                Package.range = EntryPoint.CGSlightRange;
                Package.time = EntryPoint.CGSlightTime;
                Package.red = RGB[0];
                Package.green = RGB[1];
                Package.blue = RGB[2];
                Package.package_unused = true;
                // Storing the message locally as well lets the thrower's own stick use it in
                // UpdateProperties.
                InNetworkStorage = Package;
                Logout.LogInstance.Log(LogLevel.Message,"SendColorOnThrow.doing");
                // Sent on the GameOrderCritical channel under the event name registered in
                // EntryPoint.Load.
                GTFO.API.NetworkAPI.InvokeEvent("GlowStickMessage",Package,SNet_ChannelType.GameOrderCritical);
            }
        }
    }

    public static class Logout
    {
        public static ManualLogSource LogInstance;
        /// <summary>
        /// Prints each channel on the 0..255 scale, read before brightness scaling, along with the
        /// clamped brightness.
        /// </summary>
        public static void Log(float[] rgb,float alpha)
        {
            // Multiplies by 25.5 to turn the 0..10 scale of both color modes back to 0..255.
            string Madecolor = "Made color( " + ((int)(rgb[0] * 25.5f)).ToString() + "/255 , " + ((int)(rgb[1] * 25.5f)).ToString() + "/255 , " + ((int)(rgb[2] * 25.5f)).ToString() + "/255 , " + alpha.ToString() + "/1.0 ).";
            LogInstance.Log(LogLevel.Message,Madecolor);
        }
    }
}
