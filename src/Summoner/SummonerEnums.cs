/*
 * Shared enumerations for the Summoner code: anchors, build and item kinds, camera and layout
 * modes, quality, messaging, motion and language, plus an input-handler lifecycle interface;
 * Summoner.UI adds loop, play-direction and transition enums. Each enum sets explicit values, so
 * reordering members does not change them.
 */
using System;

namespace Summoner
{
    public enum Anchor
    {
        LowerLeft = 0,
        LowerCenter = 1,
        LowerRight = 2,
        UpperLeft = 3,
        UpperCenter = 4,
        UpperRight = 5
    }

    public enum BuildType
    {
        Cleanning = 1,
        Insterest = 2,
        Freedom = 3,
        Ventilation = 4
    }

    public enum CameraMode
    {
        Free = 0,
        Follow = 1,
        Shake = 2,
        Focus = 3,
        Wait = 4
    }

    public enum DefinitionLv
    {
        SD = 0,
        HD = 1,
        VHD = 2
    }

    public interface IInput
    {
        void OnInit();
        void OnUpdate();
        void OnExit();
    }

    public enum ItemQuality
    {
        White = 1,
        Green = 2,
        Blue = 3,
        Purple = 4,
        Orange = 5
    }

    /// <summary>
    /// Codes are grouped by tens, 1-4, 11-14, 21-24, 31-34 and 51-52, so a code's tens digit tells
    /// its group.
    /// </summary>
    public enum ItemType
    {
        CatEyeStone = 1,
        Hornor = 2,
        CatHair = 3,
        CatFood = 4,
        Cleanning = 11,
        Interest = 12,
        Freedom = 13,
        Ventilation = 14,
        BaseStrengthExp = 21,
        BaseTemperament = 22,
        BaseWildExp = 23,
        BaseSpeedExp = 24,
        TrainStrengthExp = 31,
        TrainTemperament = 32,
        TrainWildExp = 33,
        TrainSpeedExp = 34,
        Prop = 51,
        Gift = 52
    }

    public enum LayoutMode
    {
        Undefined = -1,
        Min = 0,
        Middle = 1,
        Max = 2,
        Stretch = 3
    }

    public enum MessengerMode
    {
        DONT_REQUIRE_LISTENER = 0,
        REQUIRE_LISTENER = 1
    }

    public enum MotionType
    {
        Once = 0,
        Loop = 1,
        PingPong = 2
    }

    /// <summary>
    /// These numbers match the same members of UnityEngine.SystemLanguage, so an int cast between
    /// the two keeps these languages; both names clash where both namespaces are imported.
    /// </summary>
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        Unknown = 42
    }
}

namespace Summoner.UI
{
    [Serializable]
    public enum LoopStyle
    {
        Once = 0,
        Loop = 1,
        PingPong = 2
    }

    [Serializable]
    public enum PlayDirection
    {
        /// <summary>
        /// With values of -1 and 1, casting to int gives a sign usable as a multiplier.
        /// </summary>
        Reverse = -1,
        Forward = 1
    }

    public enum TransitionType
    {
        None = 0,
        Order = 1,
        MoreOver = 2
    }
}
