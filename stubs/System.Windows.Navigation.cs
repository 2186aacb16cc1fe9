// Stand-in for System.Windows.Navigation of Windows Phone 8: navigation events, the back stack's entries and the
// page's navigation service.
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Refresh,
        Reset
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
        }

        public Uri Uri { get; }

        public NavigationMode NavigationMode { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public class JournalEntry
    {
        public JournalEntry(Uri source)
        {
            Source = source;
        }

        public Uri Source { get; }
    }

    public class NavigationService
    {
        private readonly PhoneApplicationFrame m_frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            m_frame = frame;
        }

        /// <summary>
        /// With no page behind, this stub closes the app through the frame; the phone's
        /// NavigationService throws InvalidOperationException instead.
        /// </summary>
        public void GoBack()
        {
            m_frame.GoBack();
        }
    }
}
