// Stand-in for System.Windows of Windows Phone 8 (Silverlight): the application, its elements, the UI thread's
// deployment, the screen (System.Windows.Interop), XmlLanguage (System.Windows.Markup) and the modal message box.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        private FrameworkElement m_rootVisual;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public SilverlightHost Host { get; } = new SilverlightHost();

        public FrameworkElement RootVisual
        {
            get { return m_rootVisual; }
            set
            {
                m_rootVisual = value;
                value.Load();
            }
        }

        // Reads the XAML that the URI names from the component's assembly and builds it onto the component.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            XElement root = ReadXaml(component.GetType().Assembly, path.Substring(path.IndexOf(";component/") + ";component/".Length));
            new XamlBuilder(component).Fill(component, root);
        }

        internal static XElement ReadXaml(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        internal void OnUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, e);
            // An exception left unhandled only prints here, and the UI thread goes on with its
            // queue; on the phone it ends the app.
            if (!e.Handled)
            {
                Console.WriteLine("phone: the app stops on an unhandled exception: " + exception.Message);
            }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    // Builds XAML as the phone's parser does, for what App.xaml and MainPage.xaml hold.
    internal class XamlBuilder
    {
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private readonly object m_component;

        public XamlBuilder(object component)
        {
            m_component = component;
        }

        public void Fill(object target, XElement element)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.NamespaceName == XamlNamespace)
                {
                    // x:Class and x:Key are read where they are used.
                    if (name == "Name")
                    {
                        ((FrameworkElement)m_component).m_names[attribute.Value] = target;
                    }
                }
                else if (type.GetEvent(name) is EventInfo handler)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, m_component, attribute.Value));
                }
                else
                {
                    PropertyInfo property = type.GetProperty(name);
                    // Values pass through Convert.ChangeType only, so markup extensions such as
                    // {StaticResource} or {Binding} and type converters are not applied, unlike
                    // the phone's XAML parser.
                    property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    object collection = type.GetProperty(name.Substring(name.IndexOf('.') + 1)).GetValue(target);
                    foreach (XElement item in child.Elements())
                    {
                        if (collection is IDictionary dictionary)
                        {
                            dictionary.Add((string)item.Attribute(XName.Get("Key", XamlNamespace)), Create(item));
                        }
                        else
                        {
                            ((IList)collection).Add(Create(item));
                        }
                    }
                }
                else if (type.GetProperty("Children") is PropertyInfo children)
                {
                    ((IList)children.GetValue(target)).Add(Create(child));
                }
                else
                {
                    type.GetProperty("Content").SetValue(target, Create(child));
                }
            }
        }

        private object Create(XElement element)
        {
            string xmlns = element.Name.NamespaceName;
            string[] clrNamespaces = xmlns == PresentationNamespace
                ? new[] { "System.Windows.Controls", "System.Windows" }
                : new[] { xmlns.Substring("clr-namespace:".Length).Split(';')[0] };
            foreach (string clrNamespace in clrNamespaces)
            {
                foreach (Assembly assembly in new[] { m_component.GetType().Assembly, typeof(Application).Assembly })
                {
                    Type type = assembly.GetType(clrNamespace + "." + element.Name.LocalName);
                    if (type != null)
                    {
                        object instance = Activator.CreateInstance(type);
                        Fill(instance, element);
                        return instance;
                    }
                }
            }
            throw new InvalidOperationException("XAML: no type for " + element.Name);
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft
    }

    public class FrameworkElement
    {
        internal readonly Dictionary<string, object> m_names = new Dictionary<string, object>();
        private bool m_loaded;

        public event RoutedEventHandler Loaded;

        public XmlLanguage Language { get; set; }

        public FlowDirection FlowDirection { get; set; }

        public object FindName(string name)
        {
            m_names.TryGetValue(name, out object element);
            return element;
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return new FrameworkElement[0]; }
        }

        // Raised when the element comes to stand in the tree that the root visual shows.
        internal void Load()
        {
            if (m_loaded)
            {
                return;
            }
            m_loaded = true;
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in LogicalChildren)
            {
                child.Load();
            }
        }

        // Taken out of the tree: the next Load raises Loaded again.
        internal void Unload()
        {
            m_loaded = false;
            foreach (FrameworkElement child in LogicalChildren)
            {
                child.Unload();
            }
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public enum MessageBoxButton
    {
        /// <summary>
        /// Only OKCancel here; the phone's enum also has OK.
        /// </summary>
        OKCancel
    }

    public enum MessageBoxResult
    {
        /// <summary>
        /// The phone's enum also has None, Yes and No; this stub gives only the two answers the
        /// phone's part sends.
        /// </summary>
        OK,
        Cancel
    }

    // The phone's modal box: it blocks the UI thread until the user answers, here by the phone's part.
    public static class MessageBox
    {
        private static readonly BlockingCollection<MessageBoxResult> s_answers = new BlockingCollection<MessageBoxResult>();
        private static volatile bool s_isShown;

        public static bool IsShown
        {
            get { return s_isShown; }
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("phone: message box \"" + caption + "\": " + messageBoxText + " [" + button + "]");
            s_isShown = true;
            MessageBoxResult result = s_answers.Take();
            s_isShown = false;
            return result;
        }

        // The user's answer, given by the phone's part.
        public static void Answer(MessageBoxResult result)
        {
            s_isShown = false;
            s_answers.Add(result);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    // The screen of a WXGA phone.
    public class Content
    {
        /// <summary>
        /// This stub gives fixed WXGA values; the phone reports its own screen's logical size and a
        /// scale factor of 100, 150 or 160.
        /// </summary>
        public double ActualWidth
        {
            get { return 480; }
        }

        public double ActualHeight
        {
            get { return 800; }
        }

        public int ScaleFactor
        {
            get { return 160; }
        }
    }
}

namespace System.Windows.Markup
{
    public class XmlLanguage
    {
        private XmlLanguage(string ietfLanguageTag)
        {
            IetfLanguageTag = ietfLanguageTag;
        }

        public string IetfLanguageTag { get; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            return new XmlLanguage(ietfLanguageTag);
        }
    }
}
