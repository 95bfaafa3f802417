using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Settings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SettingsView : CustomContentView
{
    /// <summary>
    /// Layout and bindings come from SettingsView.xaml; binding context is SettingsViewModel.
    /// </summary>
    public SettingsView()
    {
        // Builds the XAML tree; must run before any named element is used.
        InitializeComponent();
    }
}
