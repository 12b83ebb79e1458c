/*
 * Runs the in-app browser page. On load it stores this page's WebBrowser in App.webBrowser, hooks
 * its navigation events and reopens the site remembered in App.currentWebOCState. It also binds
 * CanGoBack and CanGoForward to attached properties, whose change callbacks enable the first two
 * application bar buttons. Text from the address box goes through NavigateToURL, which adds a
 * missing scheme before navigating. The navigation events then step the progress bar, record the
 * URL and page HTML in the shared state, or show an embedded error page. OnNavigatedTo runs before
 * Loaded, so a "url" query value it stores is the site the load handler opens.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace zMWebBrowser8
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage() 
        {
            // InitializeComponent must run first, because it creates WebBrowserGrid, whose size is
            // read below.
            InitializeComponent();

            // Control wiring waits for Loaded because FindName and the bindings need the visual
            // tree.
            Loaded += new RoutedEventHandler(MainPage_OnLoaded);

            // Specify the page's supported orientations.
            this.SupportedOrientations = SupportedPageOrientation.Landscape |
                                         SupportedPageOrientation.Portrait;

            OrientationChanged += OnOrientationChanged;

            // Save original height/width
            originalWidth = WebBrowserGrid.Width;
            // These sizes are restored when the page turns back to portrait. If the XAML leaves
            // Width or Height unset they are NaN, and restoring NaN returns the grid to automatic
            // sizing.
            originalHeight = WebBrowserGrid.Height;             
        }

        private double originalWidth;
        private double originalHeight;
        /// <summary>
        /// The static CanGoBack/CanGoForward callbacks get no page reference, so they reach the
        /// application bar through this field, which holds the most recently loaded MainPage.
        /// </summary>
        private static MainPage thisInstance;
        /// <summary>
        /// Both attached properties are registered lazily, on the first load, and then reused by
        /// every later load and page instance.
        /// </summary>
        private static DependencyProperty canGoBackProperty;
        private static DependencyProperty canGoForwardProperty;

        public void MainPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            thisInstance = this;

            // FindName returns null when no element has that name; events are then left unhooked.
            App.webBrowser = (WebBrowser)this.FindName("webBrowser1");
            if (App.webBrowser != null)
            {
                HookEvents();
            }

            // Reopens the last recorded site. It may have been set by a query string in
            // OnNavigatedTo or by the last completed load, for example when returning from the
            // settings page.
            if (App.currentWebOCState.CurrentSite != null && !string.IsNullOrEmpty(App.currentWebOCState.CurrentSite.AbsolutePath))
            {
                App.webBrowser.Navigate(App.currentWebOCState.CurrentSite);
                addressBox.Text = App.currentWebOCState.CurrentSite.ToString();
            }

            // Binding the control's CanGoBack to an attached property makes its change callback
            // fire whenever the history changes. This is how the Back button tracks the history
            // without polling.
            var canGoBackBinding = new Binding("CanGoBack") {Source = App.webBrowser};

            // The ?? operator limits registration to the first time any MainPage loads.
            canGoBackProperty = canGoBackProperty ?? DependencyProperty.RegisterAttached("ListenAttachedCanGoBack",
                                                                         typeof(object),
                                                                         typeof(Control),
                                                                         new PropertyMetadata(
                                                                             OnCanGoBackChanged));

            App.webBrowser.SetBinding(canGoBackProperty, canGoBackBinding);

            var canGoForwardBinding = new Binding("CanGoForward") {Source = App.webBrowser};

            canGoForwardProperty = canGoForwardProperty ?? DependencyProperty.RegisterAttached("ListenAttachedCanGoForward",
                                                                         typeof(object),
                                                                         typeof(Control),
                                                                         new PropertyMetadata(
                                                                             OnCanGoForwardChanged));

            App.webBrowser.SetBinding(canGoForwardProperty, canGoForwardBinding);
        }

        // Parser passed querystring values if any
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string newUrl = string.Empty;

            // TryGetValue leaves newUrl null when the key is missing, and the empty check keeps an
            // empty "url=" from replacing the current site. Navigation itself happens later, in
            // MainPage_OnLoaded.
            if (NavigationContext.QueryString.TryGetValue("url", out newUrl) && !string.IsNullOrEmpty(newUrl))
            {
                var uri = new Uri(newUrl, UriKind.RelativeOrAbsolute);
                App.currentWebOCState.CurrentSite = uri;
            }
        }

        // Handle hardware backbutton to backup webBrowserOC
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (App.webBrowser != null) 
            {
                // The key press is cancelled up front, so stepping back in the browser keeps the
                // user on this page. Only when the history is empty is the cancel undone and the
                // default handling run, which leaves the page. When App.webBrowser is null, e is
                // left as it came.
                e.Cancel = true;
                
                if (App.webBrowser.CanGoBack)
                {
                    App.webBrowser.GoBack();
                }
                else 
                {
                    e.Cancel = false;
                    base.OnBackKeyPress(e);
                }
            }

        }

        /// <summary>
        /// Event handler for orientation changes. Shows or hides the application bar
        /// and scales WebBrowserGrid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Orientation values are bit flags. Combined values such as PortraitUp or
            // LandscapeLeft contain the Portrait or Landscape bit, so masking catches every
            // variant of each.
            if ((e.Orientation & PageOrientation.Portrait)==PageOrientation.Portrait)
            {
                // Show the chrome when your page is in a portrait orientation.
                SetChromeVisible(true, originalWidth, originalHeight);
            }
            else if ((e.Orientation & PageOrientation.Landscape)==PageOrientation.Landscape)
            {
                // Hide the chrome when your page is in landscape orientation.
                SetChromeVisible(false, 800, 450);
            }
        }

        /// <summary>
        /// The same width goes to the grid, progress bar and address box so they stay aligned.
        /// Landscape passes a fixed 800 by 450 and hides the application bar; portrait restores the
        /// sizes captured in the constructor.
        /// </summary>
        private void SetChromeVisible(bool visible, double controlWidth, double controlHeight)
        {
                WebBrowserGrid.Width = controlWidth;
                WebBrowserGrid.Height = controlHeight;

                progressBar1.Width = controlWidth;
                

                addressBox.Width = controlWidth;

                ApplicationBar.IsVisible = visible;
        }


        #region Handle WebBrowser Events

        private void HookEvents()
        {
            App.webBrowser.Navigating += WebBrowser_OnNavigating;
            App.webBrowser.Navigated += WebBrowser_OnNavigated;
            App.webBrowser.LoadCompleted += WebBrowser_OnLoadCompleted;
            App.webBrowser.NavigationFailed += WebBrowser_OnNavigationFailed;
        }
        
        /// <summary>
        /// The progress bar is a coarse scale driven by events: 1 when navigating, 2 when
        /// navigated, 3 when the load completes, and 0 on failure or on a new request.
        /// </summary>
        private void WebBrowser_OnNavigating(object sender, NavigatingEventArgs args)
        {
            progressBar1.Value = 1;
        }

        private void WebBrowser_OnNavigated(object sender, NavigationEventArgs args)
        {
            progressBar1.Value = 2;
        }

        private void WebBrowser_OnLoadCompleted(object sender, NavigationEventArgs args)
        {
            progressBar1.Value = 3;
            // The box shows the URI the load finished on, which can differ from what was typed,
            // for example after a redirect or scheme completion.
            addressBox.Text = args.Uri.ToString();

            try
            {
                // The recorded site, status string and HTML snapshot stay in App.currentWebOCState
                // for other pages and for the next MainPage load. Only UriFormatException is
                // caught here; any other exception propagates.
                App.currentWebOCState.CurrentSite = new Uri(args.Uri.ToString());
                App.currentWebOCState.WebOCLastNavStr = String.Format(CultureInfo.InvariantCulture, "Last Navigate to: {0}", args.Uri.ToString());
                
                if (App.webBrowser != null)
                {
                    App.currentWebOCState.HTML = App.webBrowser.SaveToString();
                }

            }
            catch (UriFormatException e)
            {
                Console.WriteLine("ERROR: UriFormatException: {0}", e.Message);
            }
        }

        private void WebBrowser_OnNavigationFailed(object sender, NavigationFailedEventArgs args)
        {
            progressBar1.Value = 0;

            if (App.webBrowser != null)
            {
                // The handler expects the failure to carry a WebBrowserNavigationException, whose
                // StatusCode becomes the error text shown on the page.
                var wbne = (WebBrowserNavigationException)args.Exception;
                
                string statusCode = wbne.StatusCode.ToString();
                string url = args.Uri.ToString();

                DisplayNavigationError(url, statusCode);

            }

        }

        /// <summary>
        /// Shows the navigation error page.
        /// </summary>
        /// <param name="Url">Url navigation failed for</param>
        /// <param name="StatusCode">HTTP Return code from navigation</param>
        private void DisplayNavigationError(string Url, string StatusCode)
        {
            const string appStart = "/";
            const string filename = "NavigateFailedError.htm";

            // appPath becomes "/NavigateFailedError.htm". The regex then strips the leading slash,
            // leaving the relative resource name that GetResourceStream resolves inside the
            // application package.
            const string appPath = appStart + filename;

            var rePath = new Regex(@"^\/");
            string errorPagePath = rePath.Replace(appPath, string.Empty); 

            var fileResource = new Uri(errorPagePath, UriKind.Relative);

            Stream fileStream = Application.GetResourceStream(fileResource).Stream;

            string errText = string.Empty;
            // The using block disposes the reader, which also closes the resource stream.
            using (var streamReader = new StreamReader(fileStream))
            {
                errText = streamReader.ReadToEnd();
            }

            // These tokens are placeholders in the HTML template; Regex.Replace substitutes every
            // occurrence.
            var reURLToken = new Regex("xURLx");
            var reErrorToken = new Regex("xERR0Rx");

            // HtmlEncode makes characters like < and & display as text. "$" is doubled because
            // Regex.Replace treats "$" in a replacement as a group reference: unescaped, "a$0b"
            // would come out as "axURLxb".
            errText = reURLToken.Replace(errText, HttpUtility.HtmlEncode(Url ?? string.Empty).Replace("$", "$$"));
            errText = reErrorToken.Replace(errText, HttpUtility.HtmlEncode(StatusCode ?? string.Empty).Replace("$", "$$"));

            // The filled-in template is shown in the same browser control instead of the page that
            // failed.
            App.webBrowser.NavigateToString(errText);
        }

        #endregion

        #region Handle Navigation
        /// <summary>
        /// Event handler for the Button Click event. Navigates to the specified Url.
        /// </summary>
        /// <param name="sender">source of the event.</param>        
        /// <param name="e">Event Data.</param>
        private void NavigationBtn_Click(object sender, RoutedEventArgs e)
        {
            // NavigateToURL reads addressBox.Text itself, so the argument passed here is
            // overwritten there.
            NavigateToURL(addressBox.Text);
        }
    
        /// <summary>
        /// Navigates to the address typed in the address box.
        /// </summary>
        /// <param name="url">Url to navigate to</param>
        private void NavigateToURL(string url)
        {
            progressBar1.IsEnabled = true;
            progressBar1.Value = 0;

            Uri requestUri;

            // Empty text or the placeholder prompt is rejected, and a red error message is written
            // into the box. AddressBox_GotFocus clears such text on the next focus because it
            // contains "ERROR".
            if (string.IsNullOrEmpty(addressBox.Text) || 
                addressBox.Text.Length <= 0 || 
                addressBox.Text.IndexOf("Type URL Here", StringComparison.Ordinal) != -1)
            {
                addressBox.Foreground = new SolidColorBrush(Colors.Red);
                addressBox.Text = "ERROR: Invalid URL";
                return;
            }

            url = addressBox.Text;

            if (url.StartsWith("www.") || url.StartsWith("m."))
            {
                url = "http://" + url;
            }
            else if(!url.StartsWith("http://wwww") && !url.StartsWith("m.") && !url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                url = "http://www." + url;
            }

            try
            {
                // A parse failure is reported in the box. The message contains "Exception", so it
                // too is cleared on the next focus.
                requestUri = new Uri(url, UriKind.RelativeOrAbsolute);
            }
            catch (UriFormatException)
            {
                addressBox.Foreground = new SolidColorBrush(Colors.Red);
                addressBox.Text = "UriFormatException: Enter url with protocol";
                return;
            }

            // Navigation only goes ahead while the shared control is still a child of
            // WebBrowserGrid.
            if (!WebBrowserGrid.Children.Contains(App.webBrowser))
            {
                addressBox.Foreground = new SolidColorBrush(Colors.Red);
                addressBox.Text = "ERROR: NO WebBrowser in tree";
                return;
            }

            try
            {
                requestUri = new Uri(url, UriKind.RelativeOrAbsolute);
            }
            catch (UriFormatException)
            {
                throw;
            }

            try
            {
                 App.webBrowser.Navigate(requestUri);
            }
            catch (SystemException)
            {
                throw;
            }

            // With AddressBarCleared set, the next focus selects the box text instead of erasing
            // it.
            App.currentWebOCState.AddressBarCleared = true;
        }

        /// <summary>
        /// Validate address is formatted.
        /// </summary>
        /// <param name="uriString">String Url candidate to validate</param>
        /// <returns>true is if Url is valid</returns>
        public static bool IsValidHttpUri(string uriString)
        {
            Uri uriResult;
            
            bool result = 
                Uri.TryCreate(uriString, UriKind.Absolute, out uriResult)
                && uriResult.Scheme == "http";

            return result;
        }
        #endregion

        #region Handle Address Bar

        private void AddressBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all text lets typing replace the current URL. On any other focus, such as
            // the first one with the placeholder or one showing an error, the box is emptied and
            // its colour reset to black.
            if (App.currentWebOCState.AddressBarCleared && !addressBox.Text.Contains("ERROR") && !addressBox.Text.Contains("Exception"))
            {
                if (!String.IsNullOrEmpty(addressBox.Text))
                {
                    addressBox.SelectAll();
                }

                return;
            }
            else
            {
               addressBox.Foreground = new SolidColorBrush(Colors.Black);
               addressBox.Text = string.Empty;
               App.currentWebOCState.AddressBarCleared = true;
        
            }
        }

        /// <summary>
        /// Get Keystroke to search address box.
        /// </summary>
        /// <param name="sender">source object of event</param>
        /// <param name="e">Event Parameters</param>
        private void AddressBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marking Enter handled stops further processing of the key. Moving focus to the
                // browser takes it off the address box.
                e.Handled = true;
                NavigateToURL(addressBox.Text);
                webBrowser1.Focus();
            }
            else
            {
                e.Handled = false;
                // Every other key is passed to the page's base handling.
                base.OnKeyDown(e);
            }
        }
        #endregion


        #region Handle ApplicationBar


        /// <summary>
        ///  Handle click of 'Back' nav button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackButton_Click(object sender, EventArgs e)
        {
            // Both navigation buttons are enabled only while the matching CanGo flag is true,
            // through the callbacks at the end of the class.
            App.webBrowser.GoBack();       
        }

        /// <summary>
        /// Handle click of 'Forward' nav button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ForwardButton_Click(object sender, EventArgs e)
        {
            App.webBrowser.GoForward();
        }

        /// <summary>
        /// Handle click of 'Settings'
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Handle click of 'BugReport'
        /// </summary>
        /// <param name="sender"></param>
        private void BugReportItem_Click(object sender, EventArgs e)
        {
            // Capture Screenshot of WebBrowser
            CaptureCurrentWebBrowserScreen();

            // Navigate
            NavigationService.Navigate(new Uri("/BugReportPage.xaml", UriKind.Relative));
        }

        private void CaptureCurrentWebBrowserScreen()
        {
            if (App.webBrowser == null) return;

            // The bitmap is sized from the control's rendered size; Render draws the control into
            // it and Invalidate makes the pixels visible.
            var capturedBitmap = new WriteableBitmap(
                    (int)App.webBrowser.ActualWidth, 
                    (int)App.webBrowser.ActualHeight);
            
            capturedBitmap.Render(App.webBrowser, null);
            
            capturedBitmap.Invalidate();

            // The in-memory capture is handed to other pages through App.CapturedImage; a second
            // rendering is then written to a file.
            App.CapturedImage = capturedBitmap;

            SaveWebBrowserImageToIso();
        }

        private void SaveWebBrowserImageToIso()
        {
            if (App.webBrowser == null) return;

            Debug.WriteLine("SaveWebBrowserImageToIso()+++");

            Debug.WriteLine("Image width/height: {0}/{1}", (int)App.webBrowser.ActualWidth, (int)App.webBrowser.ActualHeight);

            const string fileName = "WebBrowserScreenShot.jpg";

            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The old file is deleted first. Because OpenOrCreate does not truncate, a shorter
                // new JPEG would otherwise leave trailing bytes from a larger old one.
                if (isoStore.FileExists(fileName))
                {
                    isoStore.DeleteFile(fileName);
                }

                // Create virtual store and file stream. Check for duplicate tempJPEG files.

                var bitmap = new WriteableBitmap(
                    (int)App.webBrowser.ActualWidth,
                    (int)App.webBrowser.ActualHeight);

                bitmap.Render(App.webBrowser, null);
                bitmap.Invalidate();

                using (var fileStream = isoStore.OpenFile(fileName, FileMode.OpenOrCreate))
                {
                    // Encode WriteableBitmap object to a JPEG stream.
                    Extensions.SaveJpeg(bitmap, fileStream, bitmap.PixelWidth, 
                        bitmap.PixelHeight, 0, 100);
                }
            }

            Debug.WriteLine("Image Saved!");

            Debug.WriteLine("SaveWebBrowserImageToIso()---");
        }

        private void AddFavoriteItem_Click(object sender, EventArgs e)
        {
            // EscapeDataString keeps the current site's own "?", "&" and "=" from splitting the
            // query string. Convert.ToString turns a null site into "", which sends "newfav=".
            NavigationService.Navigate(
                new Uri(@"/FavoritesPage.xaml?newfav="
                    + Uri.EscapeDataString(Convert.ToString(App.currentWebOCState.CurrentSite)), 
                        UriKind.Relative));
        }

        private void OpenFavoriteItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(
                new Uri("/FavoritesPage.xaml", UriKind.Relative));
        }

        private void NativeBrowser_Click (object sender, EventArgs e)
        {
            // Only absolute, well-formed URIs are handed to WebBrowserTask; anything else gets the
            // message box in the else branch.
            if (Uri.IsWellFormedUriString(
                App.currentWebOCState.CurrentSite.ToString(),
                    UriKind.Absolute))
            {
                try
                {
                    var task = new WebBrowserTask
                    {
                        Uri = App.currentWebOCState.CurrentSite
                    };

                    task.Show();
                }
                catch (ArgumentOutOfRangeException)
                {
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                        @"ERROR: URI: {0} can't be opened in " +
                        "native Browser uri isn't valid for WebBrowserTask.", 
                        App.currentWebOCState.CurrentSite.ToString()));
                }
            }
            else  // just in case the other checks don't prevent an error
            {
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                    "ERROR: URI: {0} can't be opened in native "+
                    "Browser uri isn't valid for WebBrowserTask.", 
                    App.currentWebOCState.CurrentSite.ToString()));
            }
        }

        #endregion

        /// <summary>
        /// Handle update of CanGoBack flag when naviagating 
        //  forward or backward through navigation history
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnCanGoBackChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Buttons are read by position, so the back button must stay first and the forward
            // button second in the application bar. The "as" cast yields null for a non-icon
            // button.
            var backButton = thisInstance.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            if (backButton != null) backButton.IsEnabled = App.webBrowser.CanGoBack;
            
        }

        private static void OnCanGoForwardChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var forwardButton = thisInstance.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            if (forwardButton != null) forwardButton.IsEnabled = App.webBrowser.CanGoForward;
            
        }
    }

}
