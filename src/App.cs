using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace zMWebBrowser8
{   
    /// <summary>
    /// Only members marked DataMember are written when this object is serialized, so HTML is left
    /// out of any stored copy.
    /// </summary>
    [DataContract]
    public class CurrentWebOCState
    {
        [DataMember]
        public string WebOCLastNavStr { get; set; }
        /// <summary>
        /// Without DataMember, HTML is null in a restored instance; BugReportPage then shows its
        /// placeholder text instead.
        /// </summary>
        public string HTML { get; set; }
        [DataMember]
        public Uri CurrentSite { get; set; }
        [DataMember]
        public string UserEmail { get; set;}
        [DataMember]
        public FavoritesList FavoritesList { get; set; } 
        [DataMember]
        public bool AddressBarCleared { get; set; }
        /// <summary>
        /// DataContractSerializer does not run this constructor, so a restored instance gets its
        /// values only from the stored members.
        /// </summary>
        public CurrentWebOCState()
        {
            WebOCLastNavStr = string.Empty;
            CurrentSite = null;
        }
        
    }


    public partial class App : Application
    {
       
        /// <summary>
        /// Shared across pages; BugReportPage fills it the first time it loads.
        /// </summary>
        public static Microsoft.Phone.Controls.WebBrowser webBrowser { get; set; }
        public static WriteableBitmap CapturedImage { get; set; }
        /// <summary>
        /// Application_Activated replaces this whole object, so read App.currentWebOCState each
        /// time rather than keeping the reference.
        /// </summary>
        static public CurrentWebOCState currentWebOCState = new CurrentWebOCState();
        static public AppSettings AppSettings = new AppSettings();

       
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Runs before InitializeComponent. With false, the bundled screenshot is copied only
            // when isolated storage has no copy yet.
            SaveFilesToIsoStore(false);

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // This only runs on a fresh launch; on reactivation the state comes from
            // Application_Activated instead.
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains("FavoritesSettings"))
            {
                // The cast throws if the stored value under this key is of another type.
                AppSettings.Favorites = (FavoritesList)settings["FavoritesSettings"];
                if (AppSettings.Favorites != null)
                {
                    // A null stored list leaves the session's FavoritesList unchanged.
                    currentWebOCState.FavoritesList = AppSettings.Favorites;
                }
            }
            if (settings.Contains("UserEmailSettings"))
            {
                // An empty stored address is kept in AppSettings but not copied into the session
                // state.
                AppSettings.UserEmailSettings = (string)settings["UserEmailSettings"];
                if (!string.IsNullOrEmpty(AppSettings.UserEmailSettings))
                {
                    currentWebOCState.UserEmail = AppSettings.UserEmailSettings;
                }
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            System.Console.WriteLine("zMWebBrowser8: App_Activated @ {0}", DateTime.Now.TimeOfDay.ToString());
            string resumed = string.Format("Resumed @ {0}", DateTime.Now.TimeOfDay.ToString());
            if (PhoneApplicationService.Current.State != null)
            {
                if (PhoneApplicationService.Current.State.ContainsKey("WebOC Stream"))
                {
                    // The key must match the one written in Application_Deactivated. When it is
                    // absent, the object built at launch stays in use.
                    currentWebOCState = (CurrentWebOCState)PhoneApplicationService.Current.State["WebOC Stream"];
                    System.Console.WriteLine("SimpleWebOC:{0} : {1}", resumed, currentWebOCState.WebOCLastNavStr);
                }
            }
            else
            {
                MessageBox.Show(@"PhoneApplicationService.Current.State is NULL.  This should never happen.");
            }
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            System.Console.WriteLine("zMWebBrowser8: App_Deactivated @ {0} : {1} ", DateTime.Now.TimeOfDay.ToString(), currentWebOCState.WebOCLastNavStr);
            if (PhoneApplicationService.Current.State == null)
            {
                MessageBox.Show(@"PhoneApplicationService.Current.State is NULL.  This should never happen.");
                return;
            }
            // Saved under the key Application_Activated reads back.
            PhoneApplicationService.Current.State["WebOC Stream"] = currentWebOCState;
            
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Favorites are written back only when the session holds a list.
            if (currentWebOCState.FavoritesList != null)
            {
                AppSettings.Remove("FavoritesSettings");
                AppSettings.Favorites.Clear();
                AppSettings.Favorites = currentWebOCState.FavoritesList;       
            }
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            else
            {
                // Marking the exception handled keeps the app running so the error page can be
                // shown.
                e.Handled = true;

                // Must be set before navigating, because Error.OnNavigatedTo reads it.
                Error.Exception = e.ExceptionObject;

                // RootVisual is set only after the first navigation completes, so an exception
                // before then shows no error page.
                var rootVisual = this.RootVisual as PhoneApplicationFrame;
                if (rootVisual != null)
                {
                    rootVisual.Source = new Uri("/Error.xaml", UriKind.Relative);
                }
            }
        }

        private void SaveFilesToIsoStore(bool cleanIsoStore)
        {
            IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();

            // Pass true to overwrite the existing copy with the bundled file.
            if (iso.FileExists("ErrorScrenshot.jpg") && !cleanIsoStore) // Only copy files if they don't exist in isostorage
                return;            

            // These names must match the ones BugReportPage opens, including spelling.
            string[] files = new string[] { "ErrorScrenshot.jpg" };
            
            foreach (var f in files)
            {
                StreamResourceInfo sr = Application.GetResourceStream(new Uri(f, UriKind.Relative));
                using (BinaryReader br = new BinaryReader(sr.Stream))
                {
                    // The whole resource is read into memory at once.
                    byte[] data = br.ReadBytes((int)sr.Stream.Length);
                    SaveToIsoStore(f, data);
                }
            }
        }

        private void SaveToIsoStore(string fileName, byte[] data)
        {
            string strBaseDir = string.Empty;

            string delimStr = "/";
            char[] delimiter = delimStr.ToCharArray();
            // Every segment but the last is a directory, created in order. For "img/err/x.jpg",
            // "img" is created, then "img" combined with "err"; a bare file name creates none.
            string[] dirsPath = fileName.Split(delimiter);

            //Get the IsoStore.
            IsolatedStorageFile isStore = IsolatedStorageFile.GetUserStoreForApplication();

            //Re-create the directory structure.
            for (int i = 0; i < dirsPath.Length - 1; i++)
            {
                strBaseDir = System.IO.Path.Combine(strBaseDir, dirsPath[i]);
                if (!isStore.DirectoryExists(strBaseDir))
                {
                    isStore.CreateDirectory(strBaseDir);
                }
            }
            //If file exists, delete it.
            if (isStore.FileExists(fileName))
            {
                // Deleting first means the new file holds only the given bytes.
                isStore.DeleteFile(fileName);
            }
            //Create the file.
            using (BinaryWriter bw = new BinaryWriter(isStore.CreateFile(fileName)))
            {
                bw.Write(data);
                bw.Close();
            }
        }


        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
