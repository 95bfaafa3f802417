using Acr.UserDialogs;
using ProjectHermes.Features.Home.Summary.Models;
using ProjectHermes.Features.Time.CreatedEvent.Views;
using ProjectHermes.Features.Time.MileageEvent.Views;
using ProjectHermes.Features.Time.RunningEvent.Views;
using ProjectHermes.Features.Time.Services;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Home.Summary
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class SummaryView : CustomContentView
    {
        #region Public Properties
        /// <summary>
        /// Only this view can assign the command. As an auto-property it raises no change
        /// notification, so a binding that has already read it will not see a later reassignment.
        /// </summary>
        public ICommand PlayCommand { get; private set; }
        #endregion
    }
}
