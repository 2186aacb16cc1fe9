// Stand-in for the phone's markup compiler output for App.xaml (App.g.cs), compiled into the app's assembly.
namespace PhoneXamlDirect3DApp2
{
    public partial class App : System.Windows.Application
    {
        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("/PhoneXamlDirect3DApp2;component/App.xaml", System.UriKind.Relative));
        }
    }
}
