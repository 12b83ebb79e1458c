// What the Windows Phone SDK's markup compiler writes for SettingsPage.xaml.

namespace zMWebBrowser8
{
    public partial class SettingsPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel TitlePanel;
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        internal System.Windows.Controls.TextBlock PageTitle;
        internal System.Windows.Controls.StackPanel ContentPanel;
        internal System.Windows.Controls.TextBlock colorBlock;
        internal System.Windows.Controls.CheckBox IsScriptEnabledChk;
        internal System.Windows.Controls.CheckBox IsGeolocationEnabledChk;
        internal System.Windows.Controls.CheckBox FrameChk;
        internal System.Windows.Controls.CheckBox LoadUnloadChk;
        internal System.Windows.Controls.Button ClearCookiesButton;
        internal System.Windows.Controls.Button ClearCacheButton;
        internal System.Windows.Controls.Button DeleteSettingsButton;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/zMWebBrowser8;component/SettingsPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.TitlePanel = (System.Windows.Controls.StackPanel)this.FindName("TitlePanel");
            this.ApplicationTitle = (System.Windows.Controls.TextBlock)this.FindName("ApplicationTitle");
            this.PageTitle = (System.Windows.Controls.TextBlock)this.FindName("PageTitle");
            this.ContentPanel = (System.Windows.Controls.StackPanel)this.FindName("ContentPanel");
            this.colorBlock = (System.Windows.Controls.TextBlock)this.FindName("colorBlock");
            this.IsScriptEnabledChk = (System.Windows.Controls.CheckBox)this.FindName("IsScriptEnabledChk");
            this.IsGeolocationEnabledChk = (System.Windows.Controls.CheckBox)this.FindName("IsGeolocationEnabledChk");
            this.FrameChk = (System.Windows.Controls.CheckBox)this.FindName("FrameChk");
            this.LoadUnloadChk = (System.Windows.Controls.CheckBox)this.FindName("LoadUnloadChk");
            this.ClearCookiesButton = (System.Windows.Controls.Button)this.FindName("ClearCookiesButton");
            this.ClearCacheButton = (System.Windows.Controls.Button)this.FindName("ClearCacheButton");
            this.DeleteSettingsButton = (System.Windows.Controls.Button)this.FindName("DeleteSettingsButton");
        }
    }
}
