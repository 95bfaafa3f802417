// Stand-in for Syncfusion SfPopupLayout's Android renderer (Syncfusion.SfPopupLayout.XForms.Android):
// the popup here is a plain Forms view that needs no renderer, so Init has nothing to register.
namespace Syncfusion.XForms.Android.PopupLayout
{
    public class SfPopupLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
