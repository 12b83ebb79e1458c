// What the Windows Phone SDK's markup compiler writes for MainPage.xaml.

namespace zMWebBrowser8
{
    public partial class MainPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.TextBox addressBox;
        internal System.Windows.Controls.ProgressBar progressBar1;
        internal System.Windows.Controls.Grid WebBrowserGrid;
        internal Microsoft.Phone.Controls.WebBrowser webBrowser1;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton NavButtonBack;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton NavButtonForward;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/zMWebBrowser8;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.addressBox = (System.Windows.Controls.TextBox)this.FindName("addressBox");
            this.progressBar1 = (System.Windows.Controls.ProgressBar)this.FindName("progressBar1");
            this.WebBrowserGrid = (System.Windows.Controls.Grid)this.FindName("WebBrowserGrid");
            this.webBrowser1 = (Microsoft.Phone.Controls.WebBrowser)this.FindName("webBrowser1");
            this.NavButtonBack = (Microsoft.Phone.Shell.ApplicationBarIconButton)this.FindName("NavButtonBack");
            this.NavButtonForward = (Microsoft.Phone.Shell.ApplicationBarIconButton)this.FindName("NavButtonForward");
        }
    }
}
