using System;  
using ZennoRel.Abstractions;
using ZennoRel.UI.Controls;
using ZennoRel.Models;
using ZennoRel.Localize;
using Xamarin.Forms;  
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Device = Xamarin.Forms.Device;

namespace ZennoRel.UI.Pages  
{    
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage ()  
        {  
            InitializeComponent (); 
            // Index 1 of SurveyAppearanceLocalNotifications must exist and its ToString() must
            // give a hex colour that Color.FromHex accepts. The background image and the tab
            // selector share this colour.
            m_ProfileMainBackground.BackgroundColor = Color.FromHex((App.Settings.SurveyAppearanceLocalNotifications[1].ToString()));
            m_GridSelector.BackgroundColor = Color.FromHex((App.Settings.SurveyAppearanceLocalNotifications[1].ToString()));
        }

        /// <summary>
        /// This is an async void event handler, so an exception thrown by PopupAsync is not
        /// returned to the caller and goes to the synchronisation context.
        /// </summary>
        public async void OpenContactActionBottomSheet(object sender, EventArgs e)
        {
            // Taps are ignored while the tab selector grid is disabled, so the sheet does not open
            // at those times.
            if (m_GridSelector.IsEnabled)
            {
                // Any sender that is not an ImageButton throws on this cast, and a null StyleId
                // throws on Equals. Each branch sets the title, the description and all three
                // action rows, so no state is left over from an earlier opening.
                if (((ImageButton)sender).StyleId.Equals("CodeText"))
                {
                    // Equals("") throws if TeamName is null. With an empty team name,
                    // DefaultTeamName is used as the title when a number exists. With a non-empty
                    // team name, the number is shown without checking whether it is empty.
                    if (GlobalSettings.Instance.TeamName.Equals(""))
                    {
                        if (GlobalSettings.Instance.SmsManagerNumber.Equals(""))
                        {
                            // All three action rows are hidden, so the sheet shows just the
                            // message.
                            m_bottomSheetTitle.Text = "No text contacts";
                            m_bottomSheetDesc.Text = "Please verify that you are connected and that your team has text contacts.";
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                        else
                        {
                            m_bottomSheetTitle.Text = GlobalSettings.Instance.DefaultTeamName;
                            m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.SmsManagerNumber);
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = true;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                    }
                    else
                    {
                        m_bottomSheetTitle.Text = GlobalSettings.Instance.TeamName;
                        m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.SmsManagerNumber);
                        m_bottomSheetPhone.IsVisible = false;
                        m_bottomSheetText.IsVisible = true;
                        m_bottomSheetEmail.IsVisible = false;
                    }
                }
                else if (((ImageButton)sender).StyleId.Equals("CallIconHeader"))
                {
                    // This uses the same fallback rules as the text branch, but applied to
                    // CallManager.
                    if (GlobalSettings.Instance.TeamName.Equals(""))
                    {
                        if (GlobalSettings.Instance.CallManager.Equals(""))
                        {
                            m_bottomSheetTitle.Text = "No phone contacts";
                            m_bottomSheetDesc.Text = "Please verify that you are connected and that your team has phone contacts.";
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                        else
                        {
                            m_bottomSheetTitle.Text = GlobalSettings.Instance.DefaultTeamName;
                            m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.CallManager);
                            m_bottomSheetPhone.IsVisible = true;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                    }
                    else
                    {
                        m_bottomSheetTitle.Text = GlobalSettings.Instance.TeamName;
                        m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.CallManager);
                        m_bottomSheetPhone.IsVisible = true;
                        m_bottomSheetText.IsVisible = false;
                        m_bottomSheetEmail.IsVisible = false;
                    }
                }
                else
                {
                    if (GlobalSettings.Instance.TeamName.Equals(""))
                    {
                        if (GlobalSettings.Instance.TeamEmailAddress.Equals(""))
                        {
                            m_bottomSheetTitle.Text = "No email contacts";
                            // The \n forces the line break inside the centred label.
                            m_bottomSheetDesc.Text = "Please verify that you are connected and\n that your team has email contacts.";
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                        else
                        {
                            m_bottomSheetTitle.Text = GlobalSettings.Instance.DefaultTeamName;
                            m_bottomSheetDesc.Text = GlobalSettings.Instance.TeamEmailAddress;
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = true;
                        }
                    }
                    else
                    {
                        m_bottomSheetTitle.Text = GlobalSettings.Instance.TeamName;
                        m_bottomSheetDesc.Text = GlobalSettings.Instance.TeamEmailAddress;
                        m_bottomSheetPhone.IsVisible = false;
                        m_bottomSheetText.IsVisible = false;
                        m_bottomSheetEmail.IsVisible = true;
                    }
                }

                // The sheet is made visible before PopupAsync runs. ContactActionControl receives
                // the sheet along with the page's tabs, list, layouts and labels.
                m_bottomSheet.IsVisible = true;
                await m_bottomSheet.PopupAsync(new Models.ContactActionControl(m_bottomSheet, m_contactAction_InfoShowing,
                    m_StatsButton, m_NotificationsButton, m_GridSelector, m_NotificationsListView, m_ProfileMainBackground,
                    m_RefreshLayout, m_StackLayout, m_pullDownRefreshLabel, m_bottomSheetTitle,
                    m_bottomSheetDesc, m_bottomSheetPhone, m_bottomSheetText, m_bottomSheetEmail));
            }
        }
    }  
} 
