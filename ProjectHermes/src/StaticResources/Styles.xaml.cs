/*
 * A Xamarin.Forms resource dictionary whose entries come from its companion XAML.
 */
using Xamarin.Forms;

namespace ProjectHermes.StaticResources
{
	public partial class Styles : ResourceDictionary
	{
		public Styles()
		{
			InitializeComponent();
		}

		private void __InitComponentRuntime()
		{
			// Parses the XAML tied to this type and fills this dictionary at runtime.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::ProjectHermes.StaticResources.Styles));
		}
	}
}
