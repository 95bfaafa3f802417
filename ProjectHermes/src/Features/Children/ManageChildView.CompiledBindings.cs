using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace ProjectHermes.Features.Children
{
    public partial class ManageChildView
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::VelriVik.Mobile.Common.Shared.Infrastructure.MVVM.BasePageView Page;

        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::ProjectHermes.Features.Children.ManageChildView));
            Page = this.FindByName<global::VelriVik.Mobile.Common.Shared.Infrastructure.MVVM.BasePageView> ("Page");
        }

        private static (string, bool) GetPageTitle(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.PageTitle, true);
            }
            return default((string, bool));
        }

        private static void SetPageTitle(ManageChildViewModel e, string o)
        {
            var x = e;
            if (x != null){
                x.PageTitle = o;
                return;
            }
        }

        private static object PageTitlePart(ManageChildViewModel e)
        {
            return e;
        }

        private static (bool, bool) GetIsEditing(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.IsEditing, true);
            }
            return default((bool, bool));
        }

        private static void SetIsEditing(ManageChildViewModel e, bool o)
        {
            var x = e;
            if (x != null){
                x.IsEditing = o;
                return;
            }
        }

        private static object IsEditingPart(ManageChildViewModel e)
        {
            return e;
        }

        private static (System.Windows.Input.ICommand, bool) GetDeleteChildCommand(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.DeleteChildCommand, true);
            }
            return default((System.Windows.Input.ICommand, bool));
        }

        private static (string, bool) GetBoyImageSource(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.BoyImageSource, true);
            }
            return default((string, bool));
        }

        private static object BoyImageSourcePart(ManageChildViewModel e)
        {
            return e;
        }

        private static (System.Windows.Input.ICommand, bool) GetBoyGenderCommand(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.SelectGenderCommand, true);
            }
            return default((System.Windows.Input.ICommand, bool));
        }

        private static (string, bool) GetGirlImageSource(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.GirlImageSource, true);
            }
            return default((string, bool));
        }

        private static object GirlImageSourcePart(ManageChildViewModel e)
        {
            return e;
        }

        private static (System.Windows.Input.ICommand, bool) GetGirlGenderCommand(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.SelectGenderCommand, true);
            }
            return default((System.Windows.Input.ICommand, bool));
        }

        private static (string, bool) GetNameErrors(ManageChildViewModel e)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).Name;
                if (x != null) {
                    return (((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<string>)x).FormattedErrors, true);
                }
            }
            return default((string, bool));
        }

        private static object NameErrorsViewModelPart(ManageChildViewModel e)
        {
            return e;
        }

        private static object NameErrorsNamePart(ManageChildViewModel e)
        {
            return e.Name;
        }

        private static (bool, bool) GetNameIsValid(ManageChildViewModel e)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).Name;
                if (x != null) {
                    return (((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<string>)x).IsValid, true);
                }
            }
            return default((bool, bool));
        }

        private static void SetNameIsValid(ManageChildViewModel e, bool o)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).Name;
                if (x != null) {
                    ((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<string>)x).IsValid = o;
                    return;
                }
            }
        }

        private static object NameIsValidViewModelPart(ManageChildViewModel e)
        {
            return e;
        }

        private static object NameIsValidNamePart(ManageChildViewModel e)
        {
            return e.Name;
        }

        private static (string, bool) GetNameValue(ManageChildViewModel e)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).Name;
                if (x != null) {
                    return (((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<string>)x).Value, true);
                }
            }
            return default((string, bool));
        }

        private static void SetNameValue(ManageChildViewModel e, string o)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).Name;
                if (x != null) {
                    ((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<string>)x).Value = o;
                    return;
                }
            }
        }

        private static object NameValueViewModelPart(ManageChildViewModel e)
        {
            return e;
        }

        private static object NameValueNamePart(ManageChildViewModel e)
        {
            return e.Name;
        }

        private static (string, bool) GetDateOfBirthErrors(ManageChildViewModel e)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).DateOfBirth;
                if (x != null) {
                    return (((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<System.DateTime>)x).FormattedErrors, true);
                }
            }
            return default((string, bool));
        }

        private static object DateOfBirthErrorsViewModelPart(ManageChildViewModel e)
        {
            return e;
        }

        private static object DateOfBirthErrorsDatePart(ManageChildViewModel e)
        {
            return e.DateOfBirth;
        }

        private static (bool, bool) GetDateOfBirthIsValid(ManageChildViewModel e)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).DateOfBirth;
                if (x != null) {
                    return (((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<System.DateTime>)x).IsValid, true);
                }
            }
            return default((bool, bool));
        }

        private static void SetDateOfBirthIsValid(ManageChildViewModel e, bool o)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).DateOfBirth;
                if (x != null) {
                    ((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<System.DateTime>)x).IsValid = o;
                    return;
                }
            }
        }

        private static object DateOfBirthIsValidViewModelPart(ManageChildViewModel e)
        {
            return e;
        }

        private static object DateOfBirthIsValidDatePart(ManageChildViewModel e)
        {
            return e.DateOfBirth;
        }

        private static (System.DateTime, bool) GetDateOfBirthValue(ManageChildViewModel e)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).DateOfBirth;
                if (x != null) {
                    return (((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<System.DateTime>)x).Value, true);
                }
            }
            return default((System.DateTime, bool));
        }

        private static void SetDateOfBirthValue(ManageChildViewModel e, System.DateTime o)
        {
            var x = (object)e;
            if (x != null) {
                x = ((ManageChildViewModel)x).DateOfBirth;
                if (x != null) {
                    ((VelriVik.Mobile.Common.Shared.Infrastructure.Validation.ValidatableObject<System.DateTime>)x).Value = o;
                    return;
                }
            }
        }

        private static object DateOfBirthValueViewModelPart(ManageChildViewModel e)
        {
            return e;
        }

        private static object DateOfBirthValueDatePart(ManageChildViewModel e)
        {
            return e.DateOfBirth;
        }

        private static (bool, bool) GetIsPremature(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.IsPremature, true);
            }
            return default((bool, bool));
        }

        private static void SetIsPremature(ManageChildViewModel e, bool o)
        {
            var x = e;
            if (x != null){
                x.IsPremature = o;
                return;
            }
        }

        private static object IsPrematurePart(ManageChildViewModel e)
        {
            return e;
        }

        private static (bool, bool) GetIsUploading(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.IsUploading, true);
            }
            return default((bool, bool));
        }

        private static void SetIsUploading(ManageChildViewModel e, bool o)
        {
            var x = e;
            if (x != null){
                x.IsUploading = o;
                return;
            }
        }

        private static object IsUploadingPart(ManageChildViewModel e)
        {
            return e;
        }

        private static (System.Windows.Input.ICommand, bool) GetSelectPhotoCommand(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.SelectPhotoCommand, true);
            }
            return default((System.Windows.Input.ICommand, bool));
        }

        private static (string, bool) GetImageUrl(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.ImageUrl, true);
            }
            return default((string, bool));
        }

        private static void SetImageUrl(ManageChildViewModel e, string o)
        {
            var x = e;
            if (x != null){
                x.ImageUrl = o;
                return;
            }
        }

        private static object ImageUrlPart(ManageChildViewModel e)
        {
            return e;
        }

        private static (System.Windows.Input.ICommand, bool) GetSaveChildCommand(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.SaveChildCommand, true);
            }
            return default((System.Windows.Input.ICommand, bool));
        }

        private static (string, bool) GetSaveButtonText(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.SaveButtonText, true);
            }
            return default((string, bool));
        }

        private static void SetSaveButtonText(ManageChildViewModel e, string o)
        {
            var x = e;
            if (x != null){
                x.SaveButtonText = o;
                return;
            }
        }

        private static object SaveButtonTextPart(ManageChildViewModel e)
        {
            return e;
        }

        private static (bool, bool) GetIsBusy(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.IsBusy, true);
            }
            return default((bool, bool));
        }

        private static void SetIsBusy(ManageChildViewModel e, bool o)
        {
            var x = e;
            if (x != null){
                x.IsBusy = o;
                return;
            }
        }

        private static object IsBusyPart(ManageChildViewModel e)
        {
            return e;
        }

        private static (bool, bool) GetActivityIsBusy(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.IsBusy, true);
            }
            return default((bool, bool));
        }

        private static void SetActivityIsBusy(ManageChildViewModel e, bool o)
        {
            var x = e;
            if (x != null){
                x.IsBusy = o;
                return;
            }
        }

        private static object ActivityIsBusyPart(ManageChildViewModel e)
        {
            return e;
        }

        private static (bool, bool) GetIsOnboarding(ManageChildViewModel e)
        {
            var x = e;
            if (x != null){
                return (x.IsOnboarding, true);
            }
            return default((bool, bool));
        }

        private static void SetIsOnboarding(ManageChildViewModel e, bool o)
        {
            var x = e;
            if (x != null){
                x.IsOnboarding = o;
                return;
            }
        }

        private static object IsOnboardingPart(ManageChildViewModel e)
        {
            return e;
        }
    }
}
