/*
 * Shared delegate and enums. The tween channel and coordinate enums are read letter by letter from
 * their member names, so each name spells out the channels or axes it affects.
 */
namespace GarsaNor
{
    public delegate void MESaveLoadEvent(object sender);

    public enum MEAnimStates2D
    {
        None,
        Stop,
        Pause,
        Playing
    }
    public enum MEInputType
    {
        Keyboard,
        Mouse,
        GamePad
    }
    public enum METweenColorChannel
    {
        R,
        G,
        B,
        A,
        RG,
        RB,
        RA,
        GB,
        GA,
        BA,
        RGB,
        RGA,
        GBA,
        RGBA
    }

    /// <summary>
    /// METweenPos2D checks only X and Y, so Z and W have no effect there.
    /// </summary>
    public enum METweenCoorType
    {
        X,
        Y,
        Z,
        W,
        XY,
        XZ,
        XW,
        YZ,
        YW,
        ZW,
        XYZ,
        XYW,
        YZW,
        XYZW
    }
}
