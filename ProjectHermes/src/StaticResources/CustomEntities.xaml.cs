namespace ProjectHermes.StaticResources
{
    public partial class CustomEntities : Xamarin.Forms.ResourceDictionary { public CustomEntities() => InitializeComponent(); }
}
