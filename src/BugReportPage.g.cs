// What the Windows Phone SDK's markup compiler writes for BugReportPage.xaml.

namespace zMWebBrowser8
{
    public partial class BugReportPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel TitlePanel;
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        internal System.Windows.Controls.TextBlock PageTitle;
        internal System.Windows.Controls.Grid ContentPanel;
        internal System.Windows.Controls.ScrollViewer scrollViewer;
        internal System.Windows.Controls.TextBox emailBox1;
        internal System.Windows.Controls.TextBox htmlBox1;
        internal System.Windows.Controls.Image webBrowserImage;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/zMWebBrowser8;component/BugReportPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.TitlePanel = (System.Windows.Controls.StackPanel)this.FindName("TitlePanel");
            this.ApplicationTitle = (System.Windows.Controls.TextBlock)this.FindName("ApplicationTitle");
            this.PageTitle = (System.Windows.Controls.TextBlock)this.FindName("PageTitle");
            this.ContentPanel = (System.Windows.Controls.Grid)this.FindName("ContentPanel");
            this.scrollViewer = (System.Windows.Controls.ScrollViewer)this.FindName("scrollViewer");
            this.emailBox1 = (System.Windows.Controls.TextBox)this.FindName("emailBox1");
            this.htmlBox1 = (System.Windows.Controls.TextBox)this.FindName("htmlBox1");
            this.webBrowserImage = (System.Windows.Controls.Image)this.FindName("webBrowserImage");
        }
    }
}
