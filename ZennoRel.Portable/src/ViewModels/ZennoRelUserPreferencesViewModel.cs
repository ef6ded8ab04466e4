/*
 * Drives a settings screen that loads the member's preference options from the server, shows the
 * current choice in each category, switches a choice through a choice sheet, replaces the profile
 * picture and signs out. LoadSettingsAsync fills m_AllSettings, and MemberPreferences is built
 * from it. OptionSelected copies one category's options into PreferencesForSelection and sends a
 * "choice" message. The sheet's completion calls OnOptionSelected, which swaps the selection and
 * posts the whole list back. Most actions return early while Settings.IsShadowing is set.
 * OptionSelected needs a finished load, since m_AllSettings stays null until then.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.FromCrossImage;
using ZennoRel.Portable.Helpers;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Settings;
using MobileApps.Core.Extensions;
using MobileApps.Core.Helpers;
using MobileApps.Core.Interfaces;
using MvvmHelpers;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static FormsToolkit.MessagingService;

namespace ZennoRel.Portable.ViewModels
{
  /// <summary>
  /// Preserve with AllMembers keeps the platform linker from stripping members that are reached
  /// only through bindings or reflection.
  /// </summary>
  [Preserve(AllMembers = true)]
  public class ZennoRelUserPreferencesViewModel : ViewModelBase, IZennoRelUserPreferencesViewModel
  {
    private readonly IFileHelper m_FileHelper;
    private readonly IHttpHelper m_HttpHelper;
    private readonly IMediaHelper m_MediaHelper;
    private readonly IMemberViewModel m_MemberModel;
    /// <summary>
    /// Full option list for every category, sorted and filtered by country in LoadSettingsAsync; it
    /// supplies both MemberPreferences and PreferencesForSelection, and is null until the first
    /// successful load.
    /// </summary>
    private List<FidoMemberSetting> m_AllSettings;
    private ICommand m_ChangeProfileImageCommand;
    private ICommand m_LoadSettings;
    private string m_MemberImagePath;
    /// <summary>
    /// Holds one selected, active option per category; ChangeOptionSelectionAsync swaps entries in
    /// place and posts this list as the member's settings.
    /// </summary>
    private ObservableRangeCollection<FidoMemberSetting> m_MemberPreferences;
    private ICommand m_NavigateToAbout;
    private ICommand m_NavigateToHelp;
    private ICommand m_NavigateToTerms;
    private ICommand m_NavigateToPrivacyPolicy;
    private ICommand m_OptionSelected;
    /// <summary>
    /// Options of the category last tapped; OnOptionSelected looks up the sheet's answer here by
    /// its description text.
    /// </summary>
    private ObservableRangeCollection<FidoMemberSetting> m_PreferencesForSelection;
    private bool m_ProfilePageNeedsToUpdateImage;
    private bool m_SettingsPageNeedsToUpdateImage;
    private ICommand m_SignOut;

    public ZennoRelUserPreferencesViewModel(ISettingsViewModel settings, IErrorHandler errorHandler, IHttpHelper httpHelper, IMemberViewModel memberModel, IMediaHelper mediaHelper, IFileHelper fileHelper) : base(settings, errorHandler)
    {
      m_HttpHelper = httpHelper;
      m_MemberModel = memberModel;
      m_MediaHelper = mediaHelper;
      m_FileHelper = fileHelper;
      Title = Strings.settings.ToUpper();
    }

    public string AboutOptionText => Strings.about;

    public TimeSpan CacheDuration => TimeSpan.FromSeconds(3);

    public string ChangeProfile => Strings.change_profile.ToUpper();

    public ICommand ChangeProfileImageCommand
    {
      // Created on first read and cached, so every binding gets the same command instance.
      get => m_ChangeProfileImageCommand ?? (m_ChangeProfileImageCommand = new Command(ChangeProfileImage));
    }

    public ICommand LoadSettings
    {
      get => m_LoadSettings ?? (m_LoadSettings = new Command( async () => await LoadSettingsAsync()));
    }

    public MediaFile MediaFile { get; set; }

    public string MemberImagePath
    {
      get => m_MemberImagePath;
      set => SetProperty(ref m_MemberImagePath, value);
    }

    public ObservableRangeCollection<FidoMemberSetting> MemberPreferences
    {
      get => m_MemberPreferences ?? (m_MemberPreferences = new ObservableRangeCollection<FidoMemberSetting>());
    }

    public ICommand NavigateToAbout
    {
      get => m_NavigateToAbout ?? (m_NavigateToAbout = new Command( async () => await NavigateToAboutAsync()));
    }

    public ICommand NavigateToHelp
    {
      get => m_NavigateToHelp ?? (m_NavigateToHelp = new Command( async () => await NavigateToHelpAsync()));
    }

    public ICommand NavigateToTerms
    {
      get => m_NavigateToTerms ?? (m_NavigateToTerms = new Command(async () => await NavigateToTermsAsync()));
    }
    
    public ICommand NavigateToPrivacyPolicy
    {
      get => m_NavigateToPrivacyPolicy ?? (m_NavigateToPrivacyPolicy = new Command(async () => await NavigateToPrivacyPolicyAsync()));
    }


    public string NotificationSettingsHeader => Strings.notification_settings.ToUpperInvariant();

    public ICommand OptionSelected
    {
      get => m_OptionSelected ?? (m_OptionSelected = new Command<FidoMemberSetting>( async ms => await OptionSelectedAsync(ms)));
    }

    public string Picture => Strings.picture;

    public ObservableRangeCollection<FidoMemberSetting> PreferencesForSelection
    {
      get => m_PreferencesForSelection ?? (m_PreferencesForSelection = new ObservableRangeCollection<FidoMemberSetting>());
    }

    public bool ProfilePageNeedsToUpdateImage
    {
      get => m_ProfilePageNeedsToUpdateImage;
      set => SetProperty(ref m_ProfilePageNeedsToUpdateImage, value);
    }

    public string ProfileSettingsHeader => Strings.profile_settings.ToUpperInvariant();

    public bool SettingsPageNeedsToUpdateImage
    {
      get => m_SettingsPageNeedsToUpdateImage;
      set => SetProperty(ref m_SettingsPageNeedsToUpdateImage, value);
    }

    /// <summary>
    /// Picks the subtitle style from the application's resources by shadowing state; a missing
    /// resource key makes the cast fail when this is read.
    /// </summary>
    public Style SettingSubTitleStyle => Settings.IsShadowing ?
                                         (Style) Application.Current.Resources["BellatroSettingsSubtitleStyleFuchsia280"] :
                                         (Style) Application.Current.Resources["BellatroSettingsSubtitleStyle280"];

    public ICommand SignOut
    {
      // The command parameter must be a bool: true runs the confirmed sign-out with a message,
      // false the silent one.
      get => m_SignOut ?? (m_SignOut = new Command( async showMessage => await SignOutAsync((bool) showMessage)));
    }

    public string SignOutOptionText => Strings.signout;

    public string SocialSettingsHeader => Strings.social_settings.ToUpperInvariant();

    public string PrivacyAndCookiesPolicyText => Strings.privacy_and_cookies_policy;

    /// <summary>
    /// One file name per member, so each new cropped picture overwrites the member's previous one.
    /// </summary>
    private string PickedImagePath => $"{Settings.MemberId}_cropped.jpg";

    /// <summary>
    /// Clears m_AllSettings rather than nulling it, so the next LoadSettingsAsync sees an empty
    /// list and fetches again.
    /// </summary>
    public override void Teardown()
    {
      base.Teardown();
      MemberPreferences?.Clear();
      PreferencesForSelection?.Clear();
      MemberImagePath = string.Empty;
      m_AllSettings?.Clear();
    }
    
    /// <summary>
    /// Completion callback of the option sheet; a cancel or any text not matching an option in
    /// PreferencesForSelection finds no preference and changes nothing.
    /// </summary>
    public async void OnOptionSelected(string optionDescription)
    {
      if(Settings.IsShadowing) return;

      var preference = PreferencesForSelection.FirstOrDefault(p => p.OptionDescription == optionDescription);
      if(preference.IsNull())
        return;

      await ChangeOptionSelectionAsync(preference);
    }

    /// <summary>
    /// Replaces a category's current choice, keeping its position. Example: category 5 shows
    /// "Weekly" at index 2 and "Daily" is picked. "Weekly" is removed and unselected, the "Daily"
    /// instance from m_AllSettings is marked selected and inserted at index 2, then the list is
    /// posted. Picking the same option posts nothing. A category absent from MemberPreferences
    /// makes First throw, which ends in the error alert.
    /// </summary>
    private async Task ChangeOptionSelectionAsync(FidoMemberSetting memberSetting)
    {
      if (Settings.IsShadowing) return;

      await Task.Delay(0);
      try
      {
        FidoMemberSetting existingSetting = MemberPreferences.First(s => s.CategoryId == memberSetting.CategoryId);

        if (existingSetting.OptionDescription != memberSetting.OptionDescription)
        {
          int index = MemberPreferences.IndexOf(existingSetting);
          MemberPreferences.Remove(existingSetting);
          existingSetting.IsSelected = false;

          FidoMemberSetting settingToAdd = m_AllSettings.First(s => s.CategoryId == memberSetting.CategoryId && s.OptionDescription == memberSetting.OptionDescription);
          settingToAdd.IsSelected = true;

          MemberPreferences.Insert(index, settingToAdd);
          await m_HttpHelper.PostAsync(MemberPreferences.ToList(),
                                       "Cache/SaveMemberSettings",
                                       "ChangeOptionSelectionAsync");
        }
      }
      catch (Exception ex)
      {
        HandleException(ex, Strings.setting_update_error);
      }
    }

    private void ChangeProfileImage()
    {
      if (Settings.IsShadowing)
        return;

      // The two item texts are compared in MethodChosenAsync, so they must stay the same strings.
      var message = new MessagingServiceChoice
      {
        Cancel = Strings.cancel,
        Title = Strings.change_profile_picture.ToUpper(),
        Items = new[]
        {
          Strings.choose_from_library,
          Strings.take_photo
        },
        OnCompleted = MethodChosen
      };
      Current.SendMessage("choice", message);
    }

    /// <summary>
    /// Shows the given message to the user first, then logs the exception.
    /// </summary>
    private void HandleException(Exception ex, string message)
    {
      MessagingUtils.SendAlert(Strings.error, message);
      ErrorHandler.LogException(ex);
    }

    private async Task LoadSettingsAsync()
    {
      try
      {
        // IsBusy is bound by the view, so it is set on the main thread; the finally block queues
        // the reset even on the early returns below.
        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => IsBusy = true);

        // Skips the server call when options are already loaded and NeedsToRefresh, asked with a
        // 30-minute window, says no refresh is due.
        if (!m_AllSettings.IsEmpty() && !NeedsToRefresh(TimeSpan.FromMinutes(30))) return;

        var allSettings = await m_HttpHelper.GetAsync<List<FidoMemberSetting>>("Member/GetMemberSettings",
                                                                               "LoadSettingsAsync");
        // An empty or null server reply shows a server error and leaves the preference list and
        // the options behind it as they were.
        if (allSettings.IsEmpty())
        {
          MessagingUtils.SendAlert(Strings.error, Strings.server_error);
          return;
        }

        // Sorting by category description keeps each category's options together in alphabetical
        // order.
        m_AllSettings = allSettings.OrderBy(x => x.CategoryDescription).ToList();

        // Country-dependent categories are removed here, so they never reach MemberPreferences or
        // the option sheet.
        if (!ProfileSectionDisplayHelper.ShouldShowDoublePibs(Settings.CountryCode))
          m_AllSettings.RemoveAll(s => s.CategoryId == Settings.DoublePibCategoryId);

        if (!ProfileSectionDisplayHelper.ShouldShowTeamBuildersClub(Settings.CountryCode))
          m_AllSettings.RemoveAll(s => s.CategoryId == Settings.TeamBuildersClubCategoryId);

        // Only options that are selected and whose option and category are both active are shown;
        // ReplaceRange swaps the contents in one update.
        MemberPreferences.ReplaceRange(m_AllSettings.Where(s => s.CategoryIsActive && s.OptionIsActive && s.IsSelected));
        // Falls back to an empty path when no member is signed in or the model is missing.
        MemberImagePath = m_MemberModel?.SignedInMember?.MemberImagePath ?? string.Empty;
      }
      catch (Exception ex)
      {
        HandleException(ex, Strings.server_error);
      }
      finally
      {
        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => IsBusy = false);
      }
    }

    /// <summary>
    /// Adapts the sheet's synchronous callback to the async handler, which then runs without being
    /// awaited.
    /// </summary>
    private void MethodChosen(string choice)
    {
      MethodChosenAsync(choice);
    }

    private async void MethodChosenAsync(string choice)
    {
      // The busy flag stops a second pick from starting while one is still running.
      if (IsBusy)
        return;

      IsBusy = true;
      // Disposed in finally, whatever step fails.
      MediaFile mediaFile = null;
      try
      {
        // Any other choice, such as cancel, leaves mediaFile null and nothing is changed.
        if (choice == Strings.choose_from_library)
        {
          mediaFile = await m_MediaHelper.PickPhotoAsync();
        }
        else if (choice == Strings.take_photo)
        {
          mediaFile = await m_MediaHelper.TakePhotoAsync(Settings.MemberId);
        }

        if (mediaFile != null)
        {
          // A null crop result ends the operation quietly; finally still disposes the media file
          // and clears IsBusy.
          var croppedBytes = await CropImageService.Current.CropImageFromOriginalToBytes(mediaFile.Path);

          if (croppedBytes.IsNull())
          {
            return;
          }

          // The disk cache entry for the old path is dropped so the image loader does not keep
          // serving the old picture under the reused file name.
          await ImageService.Instance.InvalidateCacheEntryAsync(MemberImagePath, CacheType.Disk);

          await m_FileHelper.SaveImageAsync(croppedBytes, PickedImagePath);
          string fileLocation = m_FileHelper.GetImageFilePath(PickedImagePath);
          // The local image is shown before the upload, so the new picture stays visible even if
          // the upload then fails and raises the error alert.
          UpdateProfileImage(fileLocation);

          await m_HttpHelper.PostAsync(croppedBytes, "Image/SaveMemberImage", "MethodChosenAsync");

          // Both pages are flagged to reload the picture, and the new path is broadcast to other
          // listeners.
          ProfilePageNeedsToUpdateImage = SettingsPageNeedsToUpdateImage = true;
          Current.SendMessage("profile_image_updated", MemberImagePath);
        }
      }
      catch (Exception ex)
      {
        HandleException(ex, Strings.setting_update_error);
      }
      finally
      {
        mediaFile?.Dispose();
        IsBusy = false;
      }
    }

    private async Task NavigateToAboutAsync()
    {
      await Task.Delay(0);
      Current.SendMessage("navigate_about");
    }

    private async Task NavigateToHelpAsync()
    {
      // A blank culture code falls back to "en-us", which is then put into the {cc} placeholder of
      // the page address.
      string cultureCode = Settings.CultureCode.IsBlank() ? "en-us" : Settings.CultureCode;

      string url = ("https://www.belsator.com/{cc}/contact-us?utm_source=zennorel&utm_medium=app").Replace("{cc}", cultureCode);
      await Launcher.OpenAsync(new Uri(url));
    }

    private async Task NavigateToTermsAsync()
    {
        string cultureCode = Settings.CultureCode.IsBlank() ? "en-us" : Settings.CultureCode;

        string url = ("https://www.belsator.com/{cc}/terms-of-use?utm_source=zennorel&utm_medium=app").Replace("{cc}", cultureCode);
        await Launcher.OpenAsync(new Uri(url));
    }

    private async Task NavigateToPrivacyPolicyAsync()
    {
        await Task.Delay(0);
        {
            string cultureCode = Settings.CultureCode.IsBlank() ? "en-us" : Settings.CultureCode;

            string url = ("https://www.belsator.com/{cc}/privacy-policy?utm_source=zennorel&utm_medium=app").Replace("{cc}", cultureCode);
            await Launcher.OpenAsync(new Uri(url));
        }
    }

    private async Task OptionSelectedAsync(FidoMemberSetting ms)
    {
      if (Settings.IsShadowing) return;

      await Task.Delay(0);
      try
      {
        // Needs m_AllSettings from a finished load; the tapped setting's category picks which
        // options the sheet offers.
        var relatedSettings = m_AllSettings.Where(s => s.CategoryId == ms.CategoryId).ToList();
        PreferencesForSelection.ReplaceRange(relatedSettings);
        ShowSettingSelectionSheet();
      }
      catch (Exception ex)
      {
        HandleException(ex, Strings.setting_update_error);
      }
    }

    private void ShowSettingSelectionSheet()
    {
      var sheetOptions = PreferencesForSelection;

      var message = new MessagingServiceChoice
      {
        Cancel = Strings.cancel,
        Items = sheetOptions.Select(p => p.OptionDescription).ToArray(),
        Title = sheetOptions
               .FirstOrDefault()
               ?.CategoryDescription,
        OnCompleted = OnOptionSelected
      };
      Current.SendMessage("choice", message);
    }

    private async Task SignOutAsync(bool showMessage)
    {
      // Every cached disk image is dropped first, so the next member does not see this member's
      // pictures.
      await ImageService.Instance.InvalidateCacheAsync(CacheType.Disk);
      if (showMessage)
      {
        // With a message, the local state is only torn down after the user acknowledges the alert;
        // without one, settings are not cleared and push notifications are not unregistered.
        MessagingUtils.SendAlertWithAction(Strings.singout_complete, Strings.you_have_been_signed_out, () =>
        {
          Teardown();
          // The data teardown unregisters the device with the server, which needs the token that
          // clearing the settings drops.
          Current.SendMessage("teardown_data");
          Settings.Clear();
          Current.SendMessage("unregister_push_notifications");
          Current.SendMessage("navigate_login");
        });
      }
      else
      {
        Current.SendMessage("teardown_data");
        Current.SendMessage("navigate_login");
      }
    }

    /// <summary>
    /// Setting the path empty first forces a change notification even when the new path equals the
    /// old one, which happens because the file name is reused, so bound images reload.
    /// </summary>
    private void UpdateProfileImage(string imagePath)
    {
      if (string.IsNullOrEmpty(imagePath))
        return;
      MemberImagePath = string.Empty;
      MemberImagePath = imagePath;
    }

    #region ViewModelBase interface implementations

    /// <summary>
    ///     ViewModelBase implementations
    /// </summary>
    bool IViewModelBase.CanLoadMore
    {
      get => base.CanLoadMore;
      set => base.CanLoadMore = value;
    }

    string IViewModelBase.Icon
    {
      get => base.Icon;
      set => base.Icon = value;
    }

    /// <summary>
    /// The explicit interface members forward to the base class, so the interface and the class
    /// share one state.
    /// </summary>
    bool IViewModelBase.IsBusy
    {
      get => base.IsBusy;
      set => base.IsBusy = value;
    }

    bool IViewModelBase.IsNotBusy
    {
      get => base.IsNotBusy;
      set => base.IsNotBusy = value;
    }

    string IViewModelBase.Subtitle
    {
      get => base.Subtitle;
      set => base.Subtitle = value;
    }

    string IViewModelBase.Title
    {
      get => base.Title;
      set => base.Title = value;
    }

    #endregion
  }
}
