// Stand-in for a Windows Phone 8 handset: not a phone, a console program. It launches zMWebBrowser8
// on the stand-in runtime as the phone does, prints the screen, and plays the user's finger from the
// commands on standard input (tap, type, enter, select, back, rotate, start, resume).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Phone
{
    public static class Program
    {
        private static Application app;
        private static bool background;

        public static int Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            Assembly assembly = Assembly.Load("zMWebBrowser8");
            string manifest = Path.Combine(Path.GetDirectoryName(assembly.Location), "Properties", "WMAppManifest.xml");
            string startPage = XDocument.Load(manifest).Descendants("DefaultTask").First().Attribute("NavigationPage").Value;

            app = (Application)Activator.CreateInstance(assembly.GetTypes().First(type => type.IsSubclassOf(typeof(Application))));
            PhoneApplicationService service = app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().First();
            Run(service.RaiseLaunching);
            Run(() => PhoneApplicationFrame.Current.Navigate(new Uri("/" + startPage, UriKind.Relative)));
            PrintScreen();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                string[] words = line.Split(new[] { ' ' }, 3);
                Console.WriteLine("> " + line);
                // While the app is in the background only "resume" is acted on; a Back press from
                // the Start screen, which on Windows Phone returns to the suspended app, does
                // nothing here.
                switch (background ? "background " + words[0] : words[0])
                {
                    case "back":
                        if (!Run(Back))
                        {
                            Run(service.RaiseClosing);
                            IsolatedStorageSettings.ApplicationSettings.Save();
                            Console.WriteLine("(the app has closed)");
                            return 0;
                        }
                        break;
                    case "start":
                        // The app stays in memory here with its PhoneApplicationService.State
                        // untouched; a real phone may also tombstone a deactivated app, ending its
                        // process while keeping State.
                        background = true;
                        Run(service.RaiseDeactivated);
                        IsolatedStorageSettings.ApplicationSettings.Save();
                        break;
                    case "background resume":
                        background = false;
                        Run(service.RaiseActivated);
                        break;
                    default:
                        if (!background)
                        {
                            Command(words, line);
                        }
                        break;
                }
                PrintScreen();
            }
            return 0;
        }

        /// <summary>
        /// Runs the input and then the dispatcher's queue; an exception goes to Application.UnhandledException,
        /// and ends the phone when the app leaves it unhandled. False when the input says so.
        /// </summary>
        private static bool Run(Func<bool> input)
        {
            bool result = true;
            try
            {
                result = input();
            }
            catch (Exception e)
            {
                Unhandled(e);
            }
            Dispatcher.Current.Run(Unhandled);
            return result;
        }

        private static void Run(Action input)
        {
            Run(() =>
            {
                input();
                return true;
            });
        }

        private static void Unhandled(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            bool handled = false;
            try
            {
                handled = app.RaiseUnhandledException(e);
            }
            catch (Exception inHandler)
            {
                e = inHandler;
            }
            if (!handled)
            {
                Console.WriteLine("Unhandled exception: " + e);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// The hardware Back key: false when it leaves the app.
        /// </summary>
        private static bool Back()
        {
            var page = (PhoneApplicationPage)PhoneApplicationFrame.Current.Content;
            var args = new System.ComponentModel.CancelEventArgs();
            // Only the page's virtual OnBackKeyPress sees the key here; the phone's
            // PhoneApplicationPage also raises its BackKeyPress event, which this stub's page
            // class lacks.
            page.OnBackKeyPress(args);
            if (args.Cancel)
            {
                return true;
            }
            if (!PhoneApplicationFrame.Current.CanGoBack)
            {
                return false;
            }
            PhoneApplicationFrame.Current.GoBack();
            return true;
        }

        /// <summary>
        /// tap, type, enter, select and rotate; a name or text that isn't on the screen is the phone's to say.
        /// </summary>
        private static void Command(string[] words, string line)
        {
            var page = (PhoneApplicationPage)PhoneApplicationFrame.Current.Content;
            object target = words.Length > 1 ? Find(page, words[0] == "tap" ? line.Substring(4) : words[1]) : null;
            var box = target as TextBox;
            var list = target as ListBox;
            int index;
            if (words[0] == "tap" && target != null)
            {
                Run(() => Tap(target));
            }
            else if (words[0] == "type" && box != null)
            {
                Run(() =>
                {
                    box.Focus();
                    box.Text = words.Length > 2 ? words[2] : string.Empty;
                });
            }
            else if (words[0] == "enter" && box != null)
            {
                Run(() =>
                {
                    box.Focus();
                    box.RaiseKeyDown(Key.Enter);
                });
            }
            else if (words[0] == "select" && list != null && list.ItemsSource != null && words.Length > 2 && int.TryParse(words[2], out index)
                && index >= 0 && index < list.ItemsSource.Cast<object>().Count())
            {
                Run(() => list.SelectedItem = list.ItemsSource.Cast<object>().ElementAt(index));
            }
            else if (line == "rotate landscape" || line == "rotate portrait")
            {
                Run(() => page.Rotate(words[1] == "landscape" ? PageOrientation.LandscapeLeft : PageOrientation.PortraitUp));
            }
            else
            {
                Console.WriteLine("(nothing to do: the commands are tap NAME|TEXT, type NAME TEXT, enter NAME, select NAME N, back, rotate landscape|portrait, start, resume)");
            }
        }

        private static void Tap(object target)
        {
            // A tap here reaches only a Button's click, the focus of another enabled control, or
            // an app bar item's click; other elements such as a TextBlock take no tap, though on
            // the phone every UIElement raises a Tap event.
            if (target is Button && ((Button)target).IsEnabled)
            {
                ((Button)target).OnClick();
            }
            else if (target is Control && ((Control)target).IsEnabled)
            {
                ((Control)target).Focus();
            }
            else if (target is ApplicationBarMenuItem && ((ApplicationBarMenuItem)target).IsEnabled)
            {
                ((ApplicationBarMenuItem)target).OnClick();
            }
        }

        /// <summary>
        /// An element of the page by its x:Name or text, else an app bar button or menu item by its text.
        /// </summary>
        private static object Find(PhoneApplicationPage page, string name)
        {
            object found = Elements(page).FirstOrDefault(e => e.Name == name || (e is Button && (string)((Button)e).Content == name));
            if (found == null && page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            {
                found = page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Concat(page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>())
                    .FirstOrDefault(item => item.Text == name);
            }
            return found;
        }

        private static IEnumerable<FrameworkElement> Elements(FrameworkElement element)
        {
            yield return element;
            var children = element is Panel ? ((Panel)element).Children.Cast<UIElement>()
                : element is ContentControl ? new[] { ((ContentControl)element).Content as UIElement }
                : element is UserControl ? new[] { ((UserControl)element).Content }
                : Enumerable.Empty<UIElement>();
            foreach (FrameworkElement child in children.OfType<FrameworkElement>())
            {
                foreach (FrameworkElement descendant in Elements(child))
                {
                    yield return descendant;
                }
            }
        }

        private static void PrintScreen()
        {
            var screen = new StringBuilder();
            if (background)
            {
                screen.AppendLine("== Start screen: zMWebBrowser8 runs in the background ==");
            }
            else if (PhoneApplicationFrame.Current.Content is PhoneApplicationPage)
            {
                var page = (PhoneApplicationPage)PhoneApplicationFrame.Current.Content;
                screen.AppendLine("== " + page.GetType().Name + " ==");
                foreach (FrameworkElement element in Elements(page))
                {
                    string shown = Show(element);
                    if (shown != null)
                    {
                        screen.AppendLine(shown);
                    }
                }
                ApplicationBar bar = page.ApplicationBar;
                if (bar != null)
                {
                    screen.AppendLine(!bar.IsVisible ? "app bar: hidden" : "app bar: " + string.Join(" | ",
                        bar.Buttons.Cast<ApplicationBarMenuItem>().Select(button => button.Text + (button.IsEnabled ? string.Empty : " (disabled)"))));
                    if (bar.IsVisible && bar.MenuItems.Count > 0)
                    {
                        screen.AppendLine("menu: " + string.Join(" | ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(item => item.Text)));
                    }
                }
            }
            foreach (string notice in PhoneScreen.Notices)
            {
                screen.AppendLine(notice);
            }
            PhoneScreen.Notices.Clear();
            if (app.Host.Settings.EnableFrameRateCounter)
            {
                screen.AppendLine("frame rate counter: on");
            }
            Console.Write(screen.ToString());
        }

        private static string Show(FrameworkElement element)
        {
            string label = element.Name != null ? element.Name + ": " : string.Empty;
            if (element is TextBox)
            {
                var box = (TextBox)element;
                var brush = box.Foreground as SolidColorBrush;
                string colour = brush != null && brush.Color.ToString() != Colors.Black.ToString() ? " (" + brush.Color + ")" : string.Empty;
                return label + "[" + box.Text + "]" + colour;
            }
            if (element is TextBlock)
            {
                return label + ((TextBlock)element).Text;
            }
            if (element is CheckBox)
            {
                var box = (CheckBox)element;
                return "[" + (box.IsChecked == true ? "x" : " ") + "] " + box.Content + (box.IsEnabled ? string.Empty : " (disabled)");
            }
            if (element is Button)
            {
                return "<" + ((Button)element).Content + ">";
            }
            if (element is ProgressBar)
            {
                return label + "progress " + ((ProgressBar)element).Value;
            }
            if (element is Image)
            {
                var bitmap = ((Image)element).Source as BitmapSource;
                return label + (bitmap == null ? "no image" : "image " + bitmap.PixelWidth + "x" + bitmap.PixelHeight
                    + (double.IsNaN(element.Width) ? string.Empty : " shown " + element.Width + " wide"));
            }
            if (element is ListBox)
            {
                var list = (ListBox)element;
                IEnumerable<string> items = (list.ItemsSource ?? new object[0]).Cast<object>().Select(item => "\n" + (item == list.SelectedItem ? "  > " : "    ")
                    + string.Join("  ", Elements(list.ItemTemplate.LoadContent(item)).OfType<TextBlock>().Select(text => text.Text)));
                return label.TrimEnd() + string.Concat(items);
            }
            if (element is WebBrowser)
            {
                var browser = (WebBrowser)element;
                string text = Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(browser.SaveToString() ?? string.Empty, "<[^>]*>", " ")), @"\s+", " ").Trim();
                return label + browser.ActualWidth + "x" + browser.ActualHeight + (browser.Source != null ? " " + browser.Source : string.Empty) + (text.Length > 0 ? "\n  " + text : string.Empty);
            }
            return null;
        }
    }
}
