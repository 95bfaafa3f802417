namespace ProjectHermes.StaticResources
{
    public partial class Converters : Xamarin.Forms.ResourceDictionary { public Converters() => InitializeComponent(); }
}
