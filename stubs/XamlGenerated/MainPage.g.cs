// Stand-in for the phone's markup compiler output for MainPage.xaml (MainPage.g.cs), compiled into the app's assembly.
namespace PhoneXamlDirect3DApp2
{
    public partial class MainPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.DrawingSurface DrawingSurface;

        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("/PhoneXamlDirect3DApp2;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.DrawingSurface = (System.Windows.Controls.DrawingSurface)this.FindName("DrawingSurface");
        }
    }
}
