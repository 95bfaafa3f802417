using ProjectHermes.Common.Representations.Child;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Common.Profile
{
    public partial class ProfileToolbar : VelriVik.Mobile.Common.Shared.Infrastructure.MVVM.CustomContentView
    {
        /// <summary>
        /// Every property here binds two-way, so values set by the toolbar flow back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty CurrentChildProperty = BindableProperty.Create("CurrentChild", typeof(Child), typeof(ProfileToolbar), null, BindingMode.TwoWay);

        /// <summary>
        /// Changes to this collection run OnChildrenChanged. Replacing the whole collection raises
        /// it, while adding or removing items does not.
        /// </summary>
        public static readonly BindableProperty ChildrenCollectionProperty = BindableProperty.Create("ChildrenCollection", typeof(ObservableCollection<Child>), typeof(ProfileToolbar), null, BindingMode.TwoWay, propertyChanged: OnChildrenChanged);

        public static readonly BindableProperty IsEditingProperty = BindableProperty.Create("IsEditing", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowReminderIconProperty = BindableProperty.Create("ShowReminderIcon", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowSyncIconProperty = BindableProperty.Create("ShowSyncIcon", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);

        /// <summary>
        /// Child details are shown by default, while the edit mode, icon and premium flags all
        /// start off as false.
        /// </summary>
        public static readonly BindableProperty ShowChildInformationProperty = BindableProperty.Create("ShowChildInformation", typeof(bool), typeof(ProfileToolbar), true, BindingMode.TwoWay);

        public static readonly BindableProperty DeleteCommandProperty = BindableProperty.Create("DeleteCommand", typeof(ICommand), typeof(ProfileImage), null, BindingMode.TwoWay);

        public static readonly BindableProperty SASTokenProperty = BindableProperty.Create("SASToken", typeof(string), typeof(ProfileToolbar), "", BindingMode.TwoWay);

        /// <summary>
        /// The default colour is read from the application resources when this type is first
        /// initialised, so Application.Current must already exist and hold a "TextColor" entry
        /// before any ProfileToolbar is created or its properties are touched.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(ProfileToolbar), Application.Current.Resources["TextColor"], BindingMode.TwoWay);

        public static readonly BindableProperty HasPremiumAccessProperty = BindableProperty.Create("HasPremiumAccess", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);


        public ProfileToolbar()
        {
            InitializeComponent();
        }
    }
}
