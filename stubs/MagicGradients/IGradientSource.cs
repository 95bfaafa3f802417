// Stand-in for MagicGradients: what a GradientView paints.
namespace MagicGradients
{
    public interface IGradientSource
    {
    }
}
