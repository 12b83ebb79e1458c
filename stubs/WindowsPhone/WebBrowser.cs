// Stand-in for the Windows Phone 8 runtime's WebBrowser control: not the phone's browser. It fetches
// pages over HTTP with HttpClient (which honours HTTP_PROXY), keeps one cookie container for the
// phone, and shows a page as its HTML; there is no renderer and no script engine.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The phone's NavigatingEventArgs carries the target Uri and a Cancel flag; this one carries
    /// neither, so a handler can neither see where the browser is going nor stop it.
    /// </summary>
    public class NavigatingEventArgs : EventArgs
    {
    }

    public class WebBrowserNavigationException : Exception
    {
        internal WebBrowserNavigationException(HttpStatusCode statusCode)
            : base("Navigation failed: " + statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }

    public class WebBrowser : Control, INotifyPropertyChanged
    {
        internal static readonly CookieContainer Cookies = new CookieContainer();

        // The pages kept for back and forward: the phone's internet cache.
        internal static readonly Dictionary<Uri, string> Cache = new Dictionary<Uri, string>();

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { Timeout = TimeSpan.FromSeconds(30) };

        private readonly List<Uri> history = new List<Uri>();
        private int current = -1;
        private string html;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event NavigatedEventHandler Navigated;

        public event NavigatedEventHandler LoadCompleted;

        public event NavigationFailedEventHandler NavigationFailed;

        public bool IsScriptEnabled { get; set; }

        public bool IsGeolocationEnabled { get; set; }

        /// <summary>
        /// The phone's Source can be set, and setting it navigates; here it has a private setter
        /// and changes only after a page loads.
        /// </summary>
        public Uri Source { get; private set; }

        public bool CanGoBack
        {
            get { return current > 0; }
        }

        public bool CanGoForward
        {
            get { return current < history.Count - 1; }
        }

        /// <summary>
        /// The phone's Navigate returns at once and raises its events later. This one blocks until
        /// the page is fetched, so Navigating, Navigated, LoadCompleted or NavigationFailed have
        /// all fired before it returns.
        /// </summary>
        public void Navigate(Uri uri)
        {
            // Loading the page shown again takes no new place in the history.
            if (Load(uri, false) && (current < 0 || history[current] != uri))
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(uri);
                current++;
                HistoryChanged();
            }
        }

        public void GoBack()
        {
            current--;
            Load(history[current], true);
            HistoryChanged();
        }

        public void GoForward()
        {
            current++;
            Load(history[current], true);
            HistoryChanged();
        }

        public void NavigateToString(string html)
        {
            this.html = html;
        }

        public string SaveToString()
        {
            return html;
        }

        /// <summary>
        /// Navigating, then the page (from the cache when kept is allowed, else over HTTP),
        /// then Navigated and LoadCompleted; NavigationFailed for a status outside 2xx or no answer.
        /// </summary>
        private bool Load(Uri uri, bool kept)
        {
            Navigating?.Invoke(this, new NavigatingEventArgs());

            string page;
            if (!kept || !Cache.TryGetValue(uri, out page))
            {
                HttpStatusCode status;
                page = null;
                try
                {
                    using (HttpResponseMessage response = Client.GetAsync(uri).GetAwaiter().GetResult())
                    {
                        status = response.StatusCode;
                        if (response.IsSuccessStatusCode)
                        {
                            page = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    status = e.StatusCode ?? 0;
                }
                catch (TaskCanceledException)
                {
                    status = HttpStatusCode.RequestTimeout;
                }

                if (page == null)
                {
                    NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri, new WebBrowserNavigationException(status)));
                    return false;
                }
                Cache[uri] = page;
            }

            html = page;
            Source = uri;
            Navigated?.Invoke(this, new NavigationEventArgs(uri));
            LoadCompleted?.Invoke(this, new NavigationEventArgs(uri));
            return true;
        }

        private void HistoryChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CanGoBack"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CanGoForward"));
        }
    }

    public static class WebBrowserExtensions
    {
        public static Task ClearCookiesAsync(this WebBrowser browser)
        {
            foreach (Cookie cookie in WebBrowser.Cookies.GetAllCookies())
            {
                cookie.Expired = true;
            }
            return Task.CompletedTask;
        }

        public static Task ClearInternetCacheAsync(this WebBrowser browser)
        {
            WebBrowser.Cache.Clear();
            return Task.CompletedTask;
        }
    }
}
