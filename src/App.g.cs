// What the Windows Phone SDK's markup compiler writes for App.xaml.

namespace zMWebBrowser8
{
    public partial class App : System.Windows.Application
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/zMWebBrowser8;component/App.xaml", System.UriKind.Relative));
        }
    }
}
