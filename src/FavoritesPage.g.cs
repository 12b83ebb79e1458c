// What the Windows Phone SDK's markup compiler writes for FavoritesPage.xaml.

namespace zMWebBrowser8
{
    public partial class FavoritesPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel TitlePanel;
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        internal System.Windows.Controls.TextBlock PageTitle;
        internal System.Windows.Controls.Grid ContentPanel;
        internal System.Windows.Controls.ListBox favoriteslstBox1;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/zMWebBrowser8;component/FavoritesPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.TitlePanel = (System.Windows.Controls.StackPanel)this.FindName("TitlePanel");
            this.ApplicationTitle = (System.Windows.Controls.TextBlock)this.FindName("ApplicationTitle");
            this.PageTitle = (System.Windows.Controls.TextBlock)this.FindName("PageTitle");
            this.ContentPanel = (System.Windows.Controls.Grid)this.FindName("ContentPanel");
            this.favoriteslstBox1 = (System.Windows.Controls.ListBox)this.FindName("favoriteslstBox1");
        }
    }
}
