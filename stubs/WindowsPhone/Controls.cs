// Stand-in for the Windows Phone 8 runtime (Silverlight's System.Windows.Controls): not the phone's
// code, only the controls that zMWebBrowser8 calls. Nothing is drawn; the phone prints their state.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        // The element that has the keyboard focus.
        internal static Control focused;

        public Control()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }

        public event RoutedEventHandler GotFocus;

        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Always true here, and it takes the focus even for a disabled control; on the phone Focus
        /// returns false and leaves the focus where it was when the control cannot take it, as when
        /// IsEnabled is false.
        /// </summary>
        public bool Focus()
        {
            if (focused != this)
            {
                focused = this;
                GotFocus?.Invoke(this, new RoutedEventArgs());
            }
            return true;
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        internal void RaiseKeyDown(Key key)
        {
            // The event goes to this control's own handlers only and OnKeyDown is not called; in
            // Silverlight KeyDown is a routed event that calls OnKeyDown and bubbles up to the
            // parents.
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                var element = value as FrameworkElement;
                if (element != null)
                {
                    element.Parent = this;
                }
            }
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                content = value;
                ((FrameworkElement)value).Parent = this;
            }
        }
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        internal Uri Uri { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            ((FrameworkElement)item).Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
    }

    public class Grid : Panel
    {
        public Grid()
        {
            RowDefinitions = new List<RowDefinition>();
        }

        public List<RowDefinition> RowDefinitions { get; private set; }
    }

    public class RowDefinition : DependencyObject
    {
    }

    public class StackPanel : Panel
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }

        public Brush Foreground { get; set; }

        /// <summary>
        /// Empty here, so no selection is kept, whereas the phone's TextBox selects all of its
        /// text.
        /// </summary>
        public void SelectAll()
        {
        }
    }

    public class ProgressBar : Control
    {
        public double Value { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ListBox : Control
    {
        public IEnumerable ItemsSource { get; set; }

        public object SelectedItem { get; set; }

        public DataTemplate ItemTemplate { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// A tap on the button.
        /// </summary>
        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class CheckBox : Button
    {
        private bool? isChecked = false;

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                RoutedEventHandler handler = value == true ? Checked : Unchecked;
                handler?.Invoke(this, new RoutedEventArgs());
            }
        }

        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }
}
