// Stand-in for namespaces of the Windows Phone 8 SDK that MainPage.xaml.cs imports and uses nothing of,
// compiled into the app's assembly so that its using directives resolve.
namespace System.Windows.Media.Animation
{
}

namespace Windows.Storage
{
}

namespace Microsoft.Phone.Scheduler
{
}
