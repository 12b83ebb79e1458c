// What the Windows Phone SDK's markup compiler writes for Error.xaml.

namespace zMWebBrowser8
{
    public partial class Error : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel TitlePanel;
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        internal System.Windows.Controls.TextBlock PageTitle;
        internal System.Windows.Controls.TextBlock ErrorMessage;
        internal System.Windows.Controls.TextBlock ErrorStackTrace;
        internal System.Windows.Controls.Button OKButton;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/zMWebBrowser8;component/Error.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.TitlePanel = (System.Windows.Controls.StackPanel)this.FindName("TitlePanel");
            this.ApplicationTitle = (System.Windows.Controls.TextBlock)this.FindName("ApplicationTitle");
            this.PageTitle = (System.Windows.Controls.TextBlock)this.FindName("PageTitle");
            this.ErrorMessage = (System.Windows.Controls.TextBlock)this.FindName("ErrorMessage");
            this.ErrorStackTrace = (System.Windows.Controls.TextBlock)this.FindName("ErrorStackTrace");
            this.OKButton = (System.Windows.Controls.Button)this.FindName("OKButton");
        }
    }
}
