using Xamarin.Forms;

namespace ProjectHermes.StaticResources
{
	public partial class Styles : ResourceDictionary
	{
		/// <summary>
		/// Code-behind for the XAML resource dictionary of shared styles.
		/// </summary>
		public Styles()
		{
			// Loads the XAML-defined styles; without it the dictionary stays empty.
			InitializeComponent();
		}
	}
}
