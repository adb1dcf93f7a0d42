// Stand-in for the game (its glow stick, throwable items and network channel types) and for the
// engine's Color, which can't be had here: plain members the three plug-ins use, no game logic.
// The patched methods are NoInlining, or the JIT may inline them and a Harmony prefix never runs.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}

namespace GameData
{
    // A namespace is only seen from another assembly through a public type in it; part 001
    // imports GameData, so this empty type makes the namespace exist.
    public static class GameDataNamespace
    {
    }
}

namespace SNetwork
{
    public enum SNet_ChannelType { GameOrderCritical }
}

public enum eFadeState { Increase, Decrease }

public class GlowstickInstance
{
    public static UnityEngine.Color s_lightColor;
    public static UnityEngine.Color s_lightColorYellow;
    public static UnityEngine.Color s_lightColorChristmas;
    public static UnityEngine.Color s_lightColorHalloween;

    public float s_lightRange;
    public float s_lightLifeTime;
    /// <summary>A new stick's target colour is a plain yellow with alpha 1.</summary>
    public UnityEngine.Color m_LightColorTarget = new UnityEngine.Color(1f, 1f, 0f, 1f);
    public float m_progression;
    public eFadeState m_state;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Setup()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }
}

public class ThrowingWeapon
{
    public string LeftHandGripAnim;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Throw(float force)
    {
    }
}
