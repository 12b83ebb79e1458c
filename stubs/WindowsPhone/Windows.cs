// Stand-in for the Windows Phone 8 runtime (Silverlight's System.Windows): not the phone's code,
// only the types and members that zMWebBrowser8 calls, doing that work on plain .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            // The phone takes PhoneAccentColor from the user's theme; this stub always adds one
            // fixed colour.
            Resources.Add("PhoneAccentColor", Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2));
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; private set; }

        public SilverlightHost Host { get; private set; }

        public IList ApplicationLifetimeObjects { get; private set; }

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Opens a content file that ships beside the application's assembly.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // This reads a loose file beside the assembly, so a missing resource throws here,
            // where the phone's call gives null.
            string folder = Path.GetDirectoryName(Current.GetType().Assembly.Location);
            return new StreamResourceInfo(File.OpenRead(Path.Combine(folder, uriResource.OriginalString.TrimStart('/'))));
        }

        /// <summary>
        /// Builds the component from the XAML embedded at "/Assembly;component/File.xaml".
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            XamlLoader.Load(component, XamlLoader.Read(Assembly.Load(parts[0]), parts[1]));
        }

        internal bool RaiseUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        internal ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback)
        {
            PropertyChangedCallback = propertyChangedCallback;
        }

        internal PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
    }

    public class DependencyProperty
    {
        private DependencyProperty(PropertyMetadata metadata)
        {
            Metadata = metadata;
        }

        internal PropertyMetadata Metadata { get; private set; }

        private static readonly HashSet<string> registered = new HashSet<string>();

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            // As on the phone, a name can be registered only once on an owner type.
            if (!registered.Add(ownerType.FullName + "." + name))
            {
                throw new ArgumentException("The property " + name + " is already registered on " + ownerType.FullName + ".");
            }
            return new DependencyProperty(defaultMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : null;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object oldValue = GetValue(dp);
            values[dp] = value;
            if (!Equals(oldValue, value) && dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
            {
                // The phone's callback receives OldValue, NewValue and the property; this stub
                // passes empty arguments.
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs());
            }
        }
    }

    public class UIElement : DependencyObject
    {
        /// <summary>
        /// Empty here; on the phone it schedules a new arrange pass for the element.
        /// </summary>
        public void InvalidateArrange()
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        // The phone's screen: 480x800 in portrait, 800x480 in landscape.
        internal static double ScreenWidth = 480;
        internal static double ScreenHeight = 800;

        internal Dictionary<string, object> names;

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
        }

        public string Name { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// On the phone ActualWidth and ActualHeight come from layout and are zero before it runs.
        /// Here they are Width or Height, else the parent's value, else the screen size.
        /// </summary>
        public double ActualWidth
        {
            get { return !double.IsNaN(Width) ? Width : Parent != null ? Parent.ActualWidth : ScreenWidth; }
        }

        public double ActualHeight
        {
            get { return !double.IsNaN(Height) ? Height : Parent != null ? Parent.ActualHeight : ScreenHeight; }
        }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            object element;
            if (names != null && names.TryGetValue(name, out element))
            {
                return element;
            }
            return Parent != null ? Parent.FindName(name) : null;
        }

        /// <summary>
        /// Sets dp from the binding's source property, and again each time the source raises PropertyChanged for it.
        /// </summary>
        public void SetBinding(DependencyProperty dp, Binding binding)
        {
            // Silverlight falls back to the DataContext when Source is unset and accepts dotted
            // paths. This stub needs Source and takes Path as a single property name.
            object source = binding.Source;
            PropertyInfo property = source.GetType().GetProperty(binding.Path);
            SetValue(dp, property.GetValue(source));

            var notifier = source as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == binding.Path)
                    {
                        SetValue(dp, property.GetValue(source));
                    }
                };
            }
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class DataTemplate
    {
        private readonly System.Xml.Linq.XElement content;

        internal DataTemplate(System.Xml.Linq.XElement content)
        {
            this.content = content;
        }

        /// <summary>
        /// Builds the template's elements with each {Binding P} read from the item.
        /// </summary>
        internal FrameworkElement LoadContent(object item)
        {
            return (FrameworkElement)XamlLoader.Create(content, null, new Dictionary<string, object>(), item);
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// The phone shows a modal box and waits until it is dismissed; this stub only records the
        /// text and returns at once.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Microsoft.Phone.PhoneScreen.Notices.Add("message: " + messageBoxText);
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();

        private readonly Queue<Action> queue = new Queue<Action>();

        /// <summary>
        /// The phone runs the action later on the UI thread and returns a DispatcherOperation. Here
        /// the action only waits in the queue until Run drains it.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            queue.Enqueue(a);
        }

        /// <summary>
        /// Runs what was queued, one at a time; the phone calls it after each input.
        /// </summary>
        internal void Run(Action<Exception> unhandled)
        {
            while (queue.Count > 0)
            {
                try
                {
                    queue.Dequeue()();
                }
                catch (Exception e)
                {
                    unhandled(e);
                }
            }
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public object Source { get; set; }
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        None,
        Enter
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }

        public bool Handled { get; set; }
    }
}

namespace System.Windows.Ink
{
    // Placeholder: zMWebBrowser8 imports this namespace and uses none of it.
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    // Placeholder: zMWebBrowser8 imports this namespace and uses none of it.
    public class Storyboard
    {
    }
}

namespace System.Windows.Shapes
{
    // Placeholder: zMWebBrowser8 imports this namespace and uses none of it.
    public class Rectangle
    {
    }
}
