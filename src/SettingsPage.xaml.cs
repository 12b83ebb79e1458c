/*
 * Shows and changes options of the shared App.webBrowser control, which MainPage normally sets. On
 * load it names the phone's accent colour, mirrors IsScriptEnabled and IsGeolocationEnabled into
 * checkboxes, and reflects the frame-rate counter. The checkbox handlers flip the browser
 * properties themselves, keeping geolocation unchecked and disabled while script is off. Buttons
 * clear cookies and the cache, or remove stored settings and the favorites list.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace zMWebBrowser8
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        // Constructor
        public SettingsPage() 
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(SettingsPage_OnLoaded);

        }

        public void SettingsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            GetWebBrowserBackgroundColor();
            
            // don't try to set if null
            if (App.webBrowser == null)
            {
                // When no browser has been set yet, a control named webBrowser1 on this page is
                // looked up, and the checkboxes keep their XAML state.
                App.webBrowser = (WebBrowser)this.FindName("webBrowser1");
            }
            else
            {
                // FindName returns null when the XAML has no such element; the null checks below
                // depend on this.
                var scriptCheckBox = (CheckBox)FindName("IsScriptEnabledChk");
                var geolocationCheckBox = (CheckBox)FindName("IsGeolocationEnabledChk");

                if (scriptCheckBox != null)
                {
                    if (App.webBrowser.IsScriptEnabled)
                    {
                        SetCheckBoxChecked(scriptCheckBox, true);

                    }
                    else
                    {
                        // With script off, geolocation is forced unchecked and disabled, because
                        // it cannot work without script.
                        SetCheckBoxChecked(scriptCheckBox, false);
                        SetCheckBoxChecked(geolocationCheckBox, false);
                        geolocationCheckBox.IsEnabled = false;
                    }
                }

                if (geolocationCheckBox != null)
                {
                    // This runs after the script branch, so the final checked state follows
                    // IsGeolocationEnabled; only IsEnabled keeps the value set above.
                    SetCheckBoxChecked(geolocationCheckBox, App.webBrowser.IsGeolocationEnabled);
                }
            }

            // The checkbox mirrors the global frame-rate counter setting on every load.
            FrameChk.IsChecked = App.Current.Host.Settings.EnableFrameRateCounter;
           
        }

        private void LoadUnloadChkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (App.currentWebOCState.CurrentSite != null)
            {
                // Navigating again to the recorded site reloads the current page.
                App.webBrowser.Navigate(App.currentWebOCState.CurrentSite);
            }
        }

        private void SetScriptEnabled_Value(object sender, RoutedEventArgs e)
        {
            var geolocationCheckBox = (CheckBox)FindName("IsGeolocationEnabledChk");

            // The toggle follows the browser's current value, not the checkbox's, so the control
            // is the source of truth.
            if (App.webBrowser.IsScriptEnabled)
            {
                App.webBrowser.IsScriptEnabled = false;

                // Can't have Geolocation Enabled without ScriptEnabled
                // if user changes turn 'GeoLoc' off

                if (geolocationCheckBox != null)
                {
                    geolocationCheckBox.IsChecked = false;
                    geolocationCheckBox.IsEnabled = false;
                }
            }
            else
            {
                App.webBrowser.IsScriptEnabled = true;
                geolocationCheckBox.IsEnabled = true;
            }

            var checkBox = (CheckBox)FindName("IsScriptEnabledChk");

            if (checkBox == null) return;

            // Only the checked state is pushed here; when script turns off, the checkbox keeps the
            // unchecked state its own click gave it.
            if (App.webBrowser.IsScriptEnabled)
            {
                checkBox.IsChecked = true;
            }
        }

        private void SetCheckBoxChecked(CheckBox checkbox, bool isChecked)
        {
            checkbox.IsChecked = isChecked;
        }

        /// <summary>
        /// Handler for 'IsGeolocationEnabled' checkbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsGeolocationEnabled_Value(object sender, RoutedEventArgs e)
        {
            // Geolocation is flipped from the control's value; the checkbox is then resynced to
            // match it.
            if (App.webBrowser.IsGeolocationEnabled)
            {
                App.webBrowser.IsGeolocationEnabled = false;
            }
            else
            {
                App.webBrowser.IsGeolocationEnabled = true;
            }

           var checkBox = (CheckBox)FindName("IsGeolocationEnabledChk");

           if (checkBox != null)
           {
              checkBox.IsChecked = App.webBrowser.IsGeolocationEnabled;
           }
            
        }

        
        /// <summary>
        /// Looks up the name of the phone's accent color and shows it,
        /// since there is no label for the standard colors
        /// (Blue, Purple, Red, Green, Lime, Mango, Magenta, Pink, Teal).
        /// </summary>
        private void GetWebBrowserBackgroundColor()
        {
            // Color.ToString gives "#AARRGGBB" text, which is compared against the case labels.
            // Lime and magenta each have two labels mapping to the same name, and any other value
            // falls to default.
            var color = (Color)App.Current.Resources["PhoneAccentColor"];
            var colorName = string.Empty;

            switch (color.ToString())
            {
                case "#FF1BA1E2":
                    colorName = "blue";
                    break;
                case "#FFA05000":
                    colorName = "brown";
                    break;
                case "#FF339933":
                    colorName = "green";
                    break;
                case "#FFE671B8":
                    colorName = "pink";
                    break;
                case "#FFA200FF":
                    colorName = "purple";
                    break;
                case "#FFE51400":
                    colorName = "red";
                    break;
                case "#FF00ABA9":
                    colorName = "teal (viridian)";
                    break;
                case "#FF8CBF26":
                case "#FFA2C139":
                    colorName = "lime";
                    break;
                case "#FFFF0097":
                case "#FFD80073":
                    colorName = "magenta";
                    break;
                case "#FFF09609":
                    colorName = "mango (orange)";
                    break;
                default:
                    colorName = "custom or Apollo(NotImplemented)";
                    break;
            }

            colorBlock.Text = "WebBrowser Background Color = " + colorName;
            // InvalidateArrange asks for a new layout pass so the new text width is applied.
            colorBlock.InvalidateArrange();
        }

        private void ClearCookiesButton_Click(object sender, RoutedEventArgs e)
        {
            // The call is not awaited, so the handler returns without waiting for clearing to
            // finish.
            WebBrowserExtensions.ClearCookiesAsync(null);
        }

        private void ClearCacheButton_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserExtensions.ClearInternetCacheAsync(null);
        }

        private void FrameChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault turns an indeterminate (null) check state into false.
            var cb = ((CheckBox)sender);
            bool status = cb.IsChecked.GetValueOrDefault();
            
            App.Current.Host.Settings.EnableFrameRateCounter = status;

        }

        private void DeleteSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Removes the background, e-mail and favorites keys from the settings and drops the
            // favorites list held in shared state.
            App.AppSettings.RemoveAll();
            App.currentWebOCState.FavoritesList = null;
        }
    }
}
