// Stand-in for Lottie.Forms: how an animation repeats.
namespace Lottie.Forms
{
    public enum RepeatMode
    {
        Infinite,
        Restart,
        Reverse
    }
}
