/*
 * Runs zMWebBrowser8 end to end through PhoneSession. Each Launch call starts the app, feeds it
 * text commands such as tap, type, enter, select, back, rotate, start and resume, and returns a
 * text rendering of the screen for each step. The assertions match lines of that text, such as a
 * control's name followed by its value in brackets. Storage survives between Launch calls on one
 * PhoneSession, so a test can check what a later launch remembers. Each served page reports a
 * request counter shared by the whole session plus the cookies it received, which lets a test tell
 * a fresh fetch from a kept copy.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace zMWebBrowser8.Tests
{
    /// <summary>
    /// The jobs of zMWebBrowser8, each driven through the stand-in phone. screens[0] is the screen at
    /// launch, screens[n] the one after the n-th command.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Launch returns screens for that launch only, so the second call's screens[1] is the bug
        /// report page in a fresh launch. Finding the typed address there shows that send stored it
        /// across launches.
        /// </summary>
        [Fact]
        public void Job01_LaunchShowsTheBrowserPage_AndTheSavedEmailComesBack()
        {
            using (var phone = new PhoneSession())
            {
                string[] screens = phone.Launch("tap bug report", "type emailBox1 me@site.test", "tap send");
                // At launch there is a placeholder in the address box, progress 0, a browser
                // filling the 480x800 portrait screen with no page loaded, both app bar buttons
                // disabled, and the five menu entries in this order.
                Assert.StartsWith("== MainPage ==\naddressBox: [Type URL Here]\nprogressBar1: progress 0\nwebBrowser1: 480x800\n"
                    + "app bar: back (disabled) | forward (disabled)\n"
                    + "menu: add favorite | favorites | open in native browser | settings | bug report", screens[0]);

                screens = phone.Launch("tap bug report");
                Assert.Contains("emailBox1: [me@site.test]", screens[1]);
            }
        }

        [Fact]
        public void Job02_BrowseBuildsTheAddressAndKeepsThePageForTheBugReport()
        {
            using (var phone = new PhoneSession())
            {
                // A port from PhoneSession.ClosedPort; the test expects any address on it to fail
                // to open.
                int closed = PhoneSession.ClosedPort();
                // Commands map one to one onto screens. The enters at 3, 5, 7 and 9 load /w, /m,
                // /bare and /h. The bug report opens at 10 and Back returns at 11. The enters at
                // 13 and 15 load the upper-case and https addresses.
                string[] screens = phone.Launch("tap addressBox", "type addressBox www.site.test/w", "enter addressBox",
                    "type addressBox m.site.test/m", "enter addressBox", "type addressBox site.test/bare", "enter addressBox",
                    "type addressBox http://plain.test/h", "enter addressBox", "tap bug report", "back",
                    "type addressBox HTTP://upper.test/u", "enter addressBox", "type addressBox https://127.0.0.1:" + closed + "/s", "enter addressBox");
                // Tapping the box clears its placeholder.
                Assert.Contains("addressBox: []", screens[1]);
                Assert.Contains("addressBox: [http://www.site.test/w]\nprogressBar1: progress 3\nwebBrowser1: 480x800 http://www.site.test/w\n"
                    + "  www.site.test/w served 1", screens[3]);
                // A host that already starts with m. keeps it and gains only the scheme.
                Assert.Contains("webBrowser1: 480x800 http://m.site.test/m\n", screens[5]);
                Assert.Contains("webBrowser1: 480x800 http://www.site.test/bare\n", screens[7]);
                Assert.Contains("webBrowser1: 480x800 http://plain.test/h\n", screens[9]);
                // The bug report carries the page's HTML as served. The count of 4 means fourth
                // request of the session, after /w, /m and /bare.
                Assert.Contains("htmlBox1: [<html><body><p>plain.test/h served 4 cookies: </p></body></html>]", screens[10]);
                // An upper-case scheme is accepted and shown in lower case.
                Assert.Contains("webBrowser1: 480x800 http://upper.test/u\n", screens[13]);
                // An https address on the closed port is reported with its URL; the status code
                // text is not checked here.
                Assert.Contains("The page https://127.0.0.1:" + closed + "/s could not be opened.", screens[15]);
            }
        }

        [Fact]
        public void Job02_EnterOnAnEmptyAddressShowsAnErrorThatATapClears()
        {
            using (var phone = new PhoneSession())
            {
                // Enter with nothing typed puts an error text into the box, with a colour shown in
                // brackets. A further tap empties the box again.
                string[] screens = phone.Launch("tap addressBox", "enter addressBox", "tap addressBox");
                Assert.Contains("addressBox: [ERROR: Invalid URL] (#FFFF0000)", screens[2]);
                Assert.Contains("addressBox: []\n", screens[3]);
            }
        }

        [Fact]
        public void Job03_AFailedPageShowsTheUrlAndTheStatusCode()
        {
            using (var phone = new PhoneSession())
            {
                int closed = PhoneSession.ClosedPort();
                // The first address gets a NotFound answer; the second gets no answer at all.
                string[] screens = phone.Launch("type addressBox www.site.test/missing", "enter addressBox",
                    "type addressBox http://127.0.0.1:" + closed + "/gone", "enter addressBox");
                // After a failed load the progress bar is back at 0.
                Assert.Contains("progressBar1: progress 0", screens[2]);
                Assert.Contains("The page http://www.site.test/missing could not be opened. Status code: NotFound", screens[2]);
                // With no response there is no HTTP status, so the message shows 0.
                Assert.Contains("The page http://127.0.0.1:" + closed + "/gone could not be opened. Status code: 0", screens[4]);
            }
        }

        [Fact]
        public void Job04_BackAndForwardStepThroughThePages_ThenBackLeavesTheApp()
        {
            using (var phone = new PhoneSession())
            {
                // Commands 1 to 4 load /one and then /two. Commands 5 and 6 are the app bar
                // buttons, and 7 and 8 are the phone's Back key.
                string[] screens = phone.Launch("type addressBox www.site.test/one", "enter addressBox", "type addressBox www.site.test/two",
                    "enter addressBox", "tap back", "tap forward", "back", "back");
                // With two pages in history, back is enabled and forward is not.
                Assert.Contains("app bar: back | forward (disabled)\n", screens[4]);
                Assert.Contains("webBrowser1: 480x800 http://www.site.test/one\n", screens[5]);
                // After the app bar back, the two enabled states swap.
                Assert.Contains("app bar: back (disabled) | forward\n", screens[5]);
                Assert.Contains("webBrowser1: 480x800 http://www.site.test/two\n", screens[6]);
                // The phone's Back key first steps back through the browser's history.
                Assert.Contains("webBrowser1: 480x800 http://www.site.test/one\n", screens[7]);
                // At the first page a further Back leaves the app.
                Assert.Contains("(the app has closed)", screens[8]);
            }
        }

        [Fact]
        public void Job05_LandscapeHidesTheAppBarAndSizesTheBrowser()
        {
            using (var phone = new PhoneSession())
            {
                string[] screens = phone.Launch("rotate landscape", "rotate portrait");
                // On the 800x480 landscape screen the browser takes the full width. The app bar is
                // hidden, so it is the last line of the screen.
                Assert.EndsWith("webBrowser1: 800x450\napp bar: hidden", screens[1]);
                // Back in portrait the browser is 480x800 again and the bar returns with its
                // buttons.
                Assert.Contains("webBrowser1: 480x800\napp bar: back (disabled) | forward (disabled)\n", screens[2]);
            }
        }

        [Fact]
        public void Job06_AddFavoriteListsTheDefaultsAndTheSiteOnce()
        {
            using (var phone = new PhoneSession())
            {
                // The query string with & is kept. screens[3] is the favorites page, 4 the browser
                // after Back, and 5 the list again after a second add of the same page.
                string[] screens = phone.Launch("type addressBox www.site.test/fav?a=1&b=2", "enter addressBox", "tap add favorite", "back", "tap add favorite");
                Assert.Contains("== FavoritesPage ==", screens[3]);
                // Each row is indented four spaces and shows the title, then the URL. A default
                // entry comes before the added site, whose title is its URL.
                Assert.Contains("    DComp test page  http://testhost.example/users/user3/dcomp/\n    http://www.site.test/fav?a=1&b=2  http://www.site.test/fav?a=1&b=2\n", screens[3]);
                Assert.Contains("webBrowser1: 480x800 http://www.site.test/fav?a=1&b=2\n", screens[4]);
                // Ten indented rows after adding the same site twice; a duplicate entry would make
                // eleven.
                Assert.Equal(10, screens[5].Split('\n').Count(line => line.StartsWith("    ")));
            }
        }

        [Fact]
        public void Job07_FavoritesOpenDeleteAndBack()
        {
            using (var phone = new PhoneSession())
            {
                // select picks a row by index and delete removes it. The second select 0 therefore
                // picks the entry that followed the deleted one, and open loads that entry in the
                // browser.
                string[] screens = phone.Launch("type addressBox www.site.test/here", "enter addressBox", "tap favorites",
                    "select favoriteslstBox1 0", "tap delete", "tap favorites", "back", "tap favorites", "select favoriteslstBox1 0", "tap open");
                // The selected row is marked with > in place of the four-space indent.
                Assert.Contains("  > Dogfood TopSites Portal", screens[4]);
                Assert.DoesNotContain("Dogfood TopSites Portal", screens[5]);
                // Back from the favorites page returns to the browser page with its last address
                // kept.
                Assert.Contains("== MainPage ==\naddressBox: [http://www.site.test/here]", screens[7]);
                // Opening a favorite navigates the browser, and the served line shows the page was
                // fetched.
                Assert.Contains("webBrowser1: 480x800 http://testhost.example/test/seven/weboc/\n  testhost.example/test/seven/weboc/ served", screens[10]);
            }
        }

        [Fact]
        public void Job08_OpenInNativeBrowserLaunchesThePhonesBrowser()
        {
            using (var phone = new PhoneSession())
            {
                string[] screens = phone.Launch("type addressBox www.site.test/native", "enter addressBox", "tap open in native browser");
                // The current address is handed to the phone, and the screen records it as a
                // native browser line.
                Assert.Contains("native browser: http://www.site.test/native", screens[3]);
            }
        }

        [Fact]
        public void Job09_SettingsShowTheColourAndToggleScriptsGeolocationAndFrameRate()
        {
            using (var phone = new PhoneSession())
            {
                // The commands open settings, turn scripts off and on, turn geolocation on, and
                // turn the frame rate counter on and then off.
                string[] screens = phone.Launch("tap settings", "tap Enable scripts", "tap Enable scripts", "tap Enable geolocation",
                    "tap Show frame rate counter", "tap Show frame rate counter");
                // Scripts start enabled and geolocation starts unchecked.
                Assert.Contains("colorBlock: WebBrowser Background Color = blue\n[x] Enable scripts\n[ ] Enable geolocation\n", screens[1]);
                // With scripts off, the geolocation box is shown as disabled.
                Assert.Contains("[ ] Enable scripts\n[ ] Enable geolocation (disabled)\n", screens[2]);
                Assert.Contains("[x] Enable scripts\n[ ] Enable geolocation\n", screens[3]);
                Assert.Contains("[x] Enable geolocation\n", screens[4]);
                Assert.Contains("[x] Show frame rate counter\n", screens[5]);
                // Checking the box also turns on the phone's frame rate counter, which the screen
                // shows as its own line.
                Assert.Contains("frame rate counter: on", screens[5]);
                Assert.DoesNotContain("frame rate counter: on", screens[6]);
            }
        }

        [Fact]
        public void Job09_ReloadPageClearCookiesAndClearCache()
        {
            using (var phone = new PhoneSession())
            {
                // /setcookie is fetched first and sets a cookie that /cookies then reports.
                // screens[6] is taken after Reload page.
                string[] screens = phone.Launch("type addressBox www.site.test/setcookie", "enter addressBox", "type addressBox www.site.test/cookies",
                    "enter addressBox", "tap settings", "tap Reload page", "tap Clear cookies", "tap Clear cache", "back", "tap back");
                // Served 2 because the counter runs over every request in the session; visit=1 is
                // the cookie set by /setcookie.
                Assert.Contains("www.site.test/cookies served 2 cookies: visit=1\n", screens[4]);
                // Reload page leaves the settings page on screen.
                Assert.Contains("== SettingsPage ==", screens[6]);
                // Served 3 by Reload page, 4 when the browser page comes back; no cookie after Clear cookies.
                Assert.Contains("www.site.test/cookies served 4 cookies:\n", screens[9]);
                // Back fetches the page again: Clear cache dropped the one kept.
                Assert.Contains("www.site.test/setcookie served 5 ", screens[10]);
            }
        }

        [Fact]
        public void Job09_DeleteSettingsForgetsFavoritesAndEmailByTheNextLaunch()
        {
            using (var phone = new PhoneSession())
            {
                // The first launch adds a favorite and sends an e-mail address from the bug
                // report, then uses Back to leave; the three Launch calls share storage.
                phone.Launch("type addressBox www.site.test/gone", "enter addressBox", "tap add favorite", "back",
                    "tap bug report", "type emailBox1 me@site.test", "tap send", "back", "back", "back");
                // The second launch taps Delete settings and then leaves.
                phone.Launch("tap settings", "tap Delete settings", "back", "back");
                string[] screens = phone.Launch("tap favorites", "back", "tap bug report");
                // screens[1] is the favorites page of the third launch.
                Assert.DoesNotContain("www.site.test/gone", screens[1]);
                // The e-mail box shows its placeholder again, so the sent address was forgotten.
                Assert.Contains("emailBox1: [Enter e-mail address]", screens[3]);
            }
        }

        [Fact]
        public void Job10_BugReportShowsTheScreenshotAndHtml_SendsAndSaves()
        {
            using (var phone = new PhoneSession())
            {
                // Screen 3 is the bug report page, 4 comes after tapping the e-mail box, 6 after
                // send and 7 after save.
                string[] screens = phone.Launch("type addressBox www.site.test/bug", "enter addressBox", "tap bug report",
                    "tap emailBox1", "type emailBox1 me@site.test", "tap send", "tap save");
                // The report page shows the placeholder, the HTML of the last page, and a
                // screenshot the size of the browser.
                Assert.Contains("emailBox1: [Enter e-mail address]\nhtmlBox1: [<html><body><p>www.site.test/bug served 1 cookies: </p></body></html>]\n"
                    + "webBrowserImage: image 480x800\n", screens[3]);
                // Tapping the box clears the placeholder.
                Assert.Contains("emailBox1: []", screens[4]);
                // The e-mail goes to the typed address with a fixed subject prefix. Its body
                // starts with the last URL, followed by the HTML.
                Assert.Contains("e-mail to: me@site.test\nsubject: [zMWebBrowser Bug Report] \nbody: Last Navigate to: http://www.site.test/bug\r\n\n"
                    + "<html><body><p>www.site.test/bug", screens[6]);
                // Save writes the screenshot into Saved Pictures and shows a confirmation message.
                Assert.Contains("saved picture: Saved Pictures/WebBrowserScreenShot.jpg\nmessage: Screenshot saved to saved pictures album", screens[7]);
                // phone.SavedPictures is the folder on disk behind that album.
                byte[] jpeg = File.ReadAllBytes(Path.Combine(phone.SavedPictures, "WebBrowserScreenShot.jpg"));
                // FF D8 is the JPEG start-of-image marker, so the saved file holds JPEG data.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            }
        }

        [Fact]
        public void Job11_AnUnhandledExceptionShowsTheErrorPage_OkGoesBack()
        {
            using (var phone = new PhoneSession())
            {
                // Tapping open in native browser before any page has loaded throws a
                // NullReferenceException, and the unhandled error brings up the Error page.
                string[] screens = phone.Launch("tap open in native browser", "tap OK");
                Assert.Contains("== Error ==", screens[1]);
                Assert.Contains("ErrorMessage: Error Message: \nObject reference not set to an instance of an object.", screens[1]);
                // The stack trace names the handler that threw.
                Assert.Contains("at zMWebBrowser8.MainPage.NativeBrowser_Click", screens[1]);
                // Each screen after the first starts with its command; OK returns to the browser
                // page.
                Assert.StartsWith("tap OK\n== MainPage ==", screens[2]);
            }
        }

        [Fact]
        public void Job12_SuspendKeepsThePage_CloseSavesTheFavorites()
        {
            using (var phone = new PhoneSession())
            {
                // start leaves for the phone's Start screen and resume comes back. The last Back
                // has closed the app.
                string[] screens = phone.Launch("type addressBox www.site.test/stay", "enter addressBox", "tap add favorite", "back",
                    "start", "resume", "tap bug report", "back", "back", "back");
                Assert.Contains("Start screen", screens[5]);
                // After resume the browser page keeps the address it had before start.
                Assert.Contains("== MainPage ==\naddressBox: [http://www.site.test/stay]", screens[6]);
                // The bug report still holds the page's HTML, so the loaded page was kept through
                // the suspension.
                Assert.Contains("htmlBox1: [<html><body><p>www.site.test/stay", screens[7]);
                Assert.Contains("(the app has closed)", screens[10]);

                // A new launch on the same session lists the site, so closing the app saved the
                // favorites.
                screens = phone.Launch("tap favorites");
                Assert.Contains("    http://www.site.test/stay  http://www.site.test/stay\n", screens[1]);
            }
        }
    }
}
