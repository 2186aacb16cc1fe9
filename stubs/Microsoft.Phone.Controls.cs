// Stand-in for Microsoft.Phone.Controls of Windows Phone 8: the app's frame, which makes and shows its pages, and
// the page. The phone's part presses the back key and obscures the frame through the members marked so.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : FrameworkElement
    {
        private readonly Stack<JournalEntry> m_backStack = new Stack<JournalEntry>();
        private Uri m_source;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public event EventHandler Obscured;

        public event EventHandler Unobscured;

        public PhoneApplicationPage Content { get; private set; }

        public bool CanGoBack
        {
            get { return m_backStack.Count > 0; }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return new FrameworkElement[] { Content }; }
        }

        // Makes the page whose XAML the URI's path names, and shows it.
        public void Navigate(Uri source, NavigationMode mode = NavigationMode.New)
        {
            // Runs to the end before it returns, and returns nothing; the phone's Navigate returns
            // a bool and finishes the navigation later.
            XElement xaml = Application.ReadXaml(Application.Current.GetType().Assembly, source.OriginalString.Split('?')[0].TrimStart('/'));
            if (xaml == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return;
            }
            if (Content != null && mode != NavigationMode.Back)
            {
                m_backStack.Push(new JournalEntry(m_source));
            }
            Type pageType = Application.Current.GetType().Assembly.GetType((string)xaml.Attribute(XName.Get("Class", XamlBuilder.XamlNamespace)));
            Content = (PhoneApplicationPage)Activator.CreateInstance(pageType);
            Content.NavigationService = new NavigationService(this);
            m_source = source;
            Show(mode);
        }

        private void Show(NavigationMode mode)
        {
            NavigationEventArgs e = new NavigationEventArgs(m_source, mode);
            Content.OnNavigatedTo(e);
            Navigated?.Invoke(this, e);
            if (Application.Current.RootVisual == this)
            {
                Content.Load();
            }
        }

        // On return to the app, the page in view is navigated to again, and its elements are loaded again.
        internal void ShowAgain()
        {
            Content.Unload();
            Show(NavigationMode.Back);
        }

        public JournalEntry RemoveBackEntry()
        {
            return m_backStack.Count > 0 ? m_backStack.Pop() : null;
        }

        // With no page behind, the app closes.
        public void GoBack()
        {
            if (CanGoBack)
            {
                Navigate(m_backStack.Pop().Source, NavigationMode.Back);
            }
            else
            {
                PhoneApplicationService.Current.Close();
            }
        }

        // For the phone's part: the back key.
        public void PressBackKey()
        {
            CancelEventArgs e = new CancelEventArgs();
            Content.OnBackKeyPress(e);
            if (!e.Cancel)
            {
                GoBack();
            }
        }

        // For the phone's part: something covers the app (a call, the lock screen), or no longer does.
        public void Obscure(bool obscured)
        {
            (obscured ? Obscured : Unobscured)?.Invoke(this, EventArgs.Empty);
        }
    }

    public class PhoneApplicationPage : FrameworkElement
    {
        public FrameworkElement Content { get; set; }

        public NavigationService NavigationService { get; internal set; }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return new[] { Content }; }
        }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }
}
