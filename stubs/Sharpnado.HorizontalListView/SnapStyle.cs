// Stand-in for Sharpnado.Forms.HorizontalListView: where a scrolled list comes to rest.
namespace Sharpnado.HorizontalListView.RenderedViews
{
    public enum SnapStyle
    {
        None,
        Start,
        Center
    }
}
