/*
 * Shows a bug report built from state that other pages leave on App: a screenshot, the captured
 * page HTML and the last navigation string. The user can email these or copy a stored screenshot
 * into the phone's picture library. The screenshot comes from App.CapturedImage when it is set;
 * otherwise it comes from "ErrorScrenshot.jpg", which App copies into isolated storage at startup,
 * so a fallback image is normally there. The typed email address is written back to
 * App.AppSettings so it can be reused.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;

namespace zMWebBrowser8
{
    public partial class BugReportPage : PhoneApplicationPage
    {

        public String Html { get; set; }
        public Image Screenshot { get; set; }
        public BugReportPage()
        {
            InitializeComponent();
            this.Loaded += BugReportPage_OnLoaded;
        }

        /// <summary>
        /// On the first load, App.webBrowser is still null, so this branch only stores this page's
        /// webBrowser1 control in App and fills in nothing else. The report fields are filled only
        /// on loads after App.webBrowser has been set.
        /// </summary>
        public void BugReportPage_OnLoaded(object sender, RoutedEventArgs e)
        {                       
                               
            if (App.webBrowser == null)
            {
                App.webBrowser = this.FindName("webBrowser1") as Microsoft.Phone.Controls.WebBrowser;
            }
            else
            {
                if (App.CapturedImage != null)
                {

                    // Wide captures are shown at 768 units wide. For example, a 1080-pixel capture
                    // is set to Width 768, while a 480-pixel capture keeps its natural width.
                    if (App.CapturedImage.PixelWidth > 768)
                    {
                        webBrowserImage.Source = App.CapturedImage;
                        webBrowserImage.Width = 768;
                        
                    }
                    else
                    {
                        webBrowserImage.Source = App.CapturedImage;
                    }
                }
                else
                {
                    // With no live capture, the page falls back to the JPEG kept in isolated
                    // storage. If that file is missing too, the image is left empty.
                    IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
                    if (isoStore.FileExists("ErrorScrenshot.jpg"))
                    {
                        using (IsolatedStorageFileStream fs = isoStore.OpenFile("ErrorScrenshot.jpg", FileMode.Open, FileAccess.Read))
                        {
                            WriteableBitmap image = Microsoft.Phone.PictureDecoder.DecodeJpeg(fs);
                            webBrowserImage.Source = image;
                        }
                    }
                }
                // An empty or null HTML value is replaced by a notice, so the box never looks
                // blank.
                htmlBox1.Text = string.IsNullOrEmpty(App.currentWebOCState.HTML) ? "WebBrowser.SaveToString() Failed to capture HTML" : App.currentWebOCState.HTML;
                if (!string.IsNullOrEmpty(App.currentWebOCState.UserEmail))
                {
                    emailBox1.Text = App.currentWebOCState.UserEmail;
                }                
            }
        }

        /// <summary>
        /// Builds a standalone Image using the same source order as the load handler: the live
        /// capture first, then the stored JPEG. If neither exists, the Image has no source.
        /// </summary>
        private Image SetScreenShot()
        {
            Image snapshotImage = new Image();
            if (App.CapturedImage != null)
            {
                snapshotImage.Source = App.CapturedImage;
            }
            else
            {
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
                
                if (isoStore.FileExists("ErrorScrenshot.jpg"))
                {
                    using (IsolatedStorageFileStream fs = isoStore.OpenFile("ErrorScrenshot.jpg", FileMode.Open, FileAccess.Read))
                    {
                        WriteableBitmap image = Microsoft.Phone.PictureDecoder.DecodeJpeg(fs);
                        snapshotImage.Source = image;
                    }
                }
            }
            return snapshotImage;
        }

        private void SendBugMail_Click(object sender, EventArgs e)
        {
            // The address is saved before the mail task opens, so it survives even if the user
            // cancels the mail.
            App.AppSettings.UserEmailSettings = emailBox1.Text;
            var emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = emailBox1.Text;
            emailComposeTask.Subject = "[zMWebBrowser Bug Report] ";
            // The body is the last navigation string, then a blank line, then the HTML. A null
            // HTML value adds nothing.
            emailComposeTask.Body = App.currentWebOCState.WebOCLastNavStr + "\r\n\n" + App.currentWebOCState.HTML + "\r\n\r\n";
            emailComposeTask.Show();
        }

        private void EmailBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            // Every time the box gets focus it is cleared, including when it holds a prefilled or
            // saved address.
            emailBox1.Text = string.Empty;
        }

        private void SaveScreenShot_Click(object sender, EventArgs e)
        {
            string fileName = "WebBrowserScreenShot.jpg";
            var isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            // Only an existing "WebBrowserScreenShot.jpg" is copied into the library under that
            // same name. Otherwise the user sees an error message.
            if (isoStore.FileExists(fileName))
            {
                using (IsolatedStorageFileStream myFileStream = isoStore.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                {
                    MediaLibrary library = new MediaLibrary();
                    library.SavePicture(fileName, myFileStream);
                    MessageBox.Show("Screenshot saved to saved pictures album");
                }

            }
            else
            {
                MessageBox.Show("Error occured, no screenshot is saved");
            }
        }
    }
}
