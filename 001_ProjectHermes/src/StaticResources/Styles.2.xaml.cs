using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.StaticResources
{
    [XamlFilePath("StaticResources/Styles.xaml")]
    public partial class Styles : ResourceDictionary
    {
        /// <summary>
        /// Parses Styles.xaml at runtime into this dictionary; resources defined there exist only
        /// after this call runs.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::ProjectHermes.StaticResources.Styles));
        }
    }
}
