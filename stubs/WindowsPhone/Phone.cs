// Stand-in for the Windows Phone 8 runtime (Microsoft.Phone.*): not the phone's code, only the pages,
// frame, app bar, application service and launchers that zMWebBrowser8 calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    /// <summary>
    /// What the phone shows over the page since the last screen: messages, launched tasks, saved pictures.
    /// </summary>
    internal static class PhoneScreen
    {
        internal static readonly List<string> Notices = new List<string>();
    }
}

namespace Microsoft.Phone.Info
{
    // Placeholder: zMWebBrowser8 imports this namespace and uses none of it.
    public static class DeviceStatus
    {
    }
}

namespace Microsoft.Phone.Controls
{
    [Flags]
    public enum PageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitUp = 5,
        LandscapeLeft = 18
    }

    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        internal OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : Page
    {
        public ApplicationBar ApplicationBar { get; set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public PageOrientation Orientation { get; internal set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        /// <summary>
        /// The phone turned: the page and the screen follow where its SupportedOrientations allow it.
        /// </summary>
        internal void Rotate(PageOrientation orientation)
        {
            if (((int)SupportedOrientations & (int)orientation & 3) == 0)
            {
                return;
            }
            bool landscape = (orientation & PageOrientation.Landscape) == PageOrientation.Landscape;
            ScreenWidth = landscape ? 800 : 480;
            ScreenHeight = landscape ? 480 : 800;
            Orientation = orientation;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs(orientation));
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<Page> backStack = new Stack<Page>();
        private readonly Queue<Uri> pending = new Queue<Uri>();
        private bool navigating;

        public PhoneApplicationFrame()
        {
            Current = this;
        }

        internal static PhoneApplicationFrame Current { get; private set; }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public Uri Source
        {
            get { return Content != null ? ((Page)Content).Uri : null; }
            set { Navigate(value); }
        }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        /// <summary>
        /// Shows a new page of the x:Class of "/File.xaml?key=value&amp;...". A navigation asked for
        /// while another runs is done after it.
        /// </summary>
        public bool Navigate(Uri source)
        {
            // Navigation is synchronous in this stub: the page is built and shown before Navigate
            // returns, while on the phone Navigate only starts an asynchronous navigation.
            if (navigating)
            {
                pending.Enqueue(source);
                return true;
            }

            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            XElement xaml = XamlLoader.Read(Application.Current.GetType().Assembly, parts[0].TrimStart('/'));
            if (xaml == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(source, new InvalidOperationException("No XAML was found at " + source)));
                return false;
            }

            Run(() =>
            {
                var page = (Page)Activator.CreateInstance(XamlLoader.ClassOf(Application.Current.GetType().Assembly, xaml));
                var query = (parts.Length > 1 ? parts[1].Split('&') : new string[0])
                    .Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty);
                page.Uri = source;
                page.NavigationContext = new NavigationContext(query);
                page.NavigationService = new NavigationService(this);
                Show(page, true);
            });
            return true;
        }

        public void GoBack()
        {
            Run(() => Show(backStack.Pop(), false));
        }

        private void Run(Action navigation)
        {
            navigating = true;
            try
            {
                navigation();
            }
            catch
            {
                pending.Clear();
                throw;
            }
            finally
            {
                navigating = false;
            }
            if (pending.Count > 0)
            {
                Navigate(pending.Dequeue());
            }
        }

        private void Show(Page page, bool forward)
        {
            var args = new NavigationEventArgs(page.Uri);
            var old = (Page)Content;
            if (old != null)
            {
                old.OnNavigatedFrom(args);
                if (forward)
                {
                    backStack.Push(old);
                }
            }
            Control.focused = null;
            Content = page;
            page.OnNavigatedTo(args);
            Navigated?.Invoke(this, args);
            page.RaiseLoaded();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public ApplicationBar()
        {
            IsVisible = true;
            Buttons = new List<object>();
            MenuItems = new List<object>();
        }

        public bool IsVisible { get; set; }

        public IList Buttons { get; private set; }

        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }

        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
            State = new Dictionary<string, object>();
        }

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// Kept in memory while the app is in the background.
        /// </summary>
        public IDictionary<string, object> State { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void RaiseDeactivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            // Only a notice is printed; on the phone the task opens the browser and deactivates
            // the app, raising Deactivated.
            PhoneScreen.Notices.Add("native browser: " + Uri);
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            // As with WebBrowserTask, only a notice; on the phone the task opens the e-mail
            // composer and deactivates the app.
            PhoneScreen.Notices.Add("e-mail to: " + To + "\nsubject: " + Subject + "\nbody: " + Body);
        }
    }
}
