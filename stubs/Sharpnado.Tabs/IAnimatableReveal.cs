// Stand-in for Sharpnado.Tabs: a view that says whether it is revealed with an animation.
namespace Sharpnado.Tabs
{
    public interface IAnimatableReveal
    {
        bool Animate { get; set; }
    }
}
