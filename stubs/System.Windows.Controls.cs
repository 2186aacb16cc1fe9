// Stand-in for System.Windows.Controls of Windows Phone 8: the Grid and the DrawingSurface that MainPage.xaml holds.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class Grid : FrameworkElement
    {
        /// <summary>
        /// A string here; the phone's Grid takes a Brush.
        /// </summary>
        public string Background { get; set; }

        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Children; }
        }
    }

    // The surface that the phone's compositor fills from the native content provider; touch goes to the
    // manipulation handler. Both are kept, as the phone's part reaches the game through them.
    public class DrawingSurface : FrameworkElement
    {
        public object ContentProvider { get; private set; }

        public object ManipulationHandler { get; private set; }

        public void SetContentProvider(object provider)
        {
            ContentProvider = provider;
        }

        public void SetManipulationHandler(object handler)
        {
            ManipulationHandler = handler;
        }
    }
}
