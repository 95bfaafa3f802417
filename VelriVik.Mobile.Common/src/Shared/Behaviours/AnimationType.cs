/*
 * Names the tap animations that TappedBehavior plays; Normal matches no case there and plays none,
 * while ScaleDown and ResizeTo scale exactly like Scale.
 */
namespace VelriVik.Mobile.Common.Shared.Behaviours
{
    public enum AnimationType
    {
        Normal,
        Fade,
        Scale,
        ScaleDown,
        ScaleBackAndForth,
        ShrinkOutThenGrowIn,
        OutCustom,
        ResizeTo,
        Tremble
    }
}
