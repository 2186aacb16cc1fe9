// Stand-in for Microsoft.Phone.Shell of Windows Phone 8: the app's lifecycle service, the system tray and the
// app's live tile. The phone's part raises the lifecycle events through the members marked so.
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        // For the phone's part, on the UI thread: the app starts, goes to the background, returns, closes.
        public void Launch()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        public void Deactivate()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        public void Activate()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
            (Application.Current.RootVisual as PhoneApplicationFrame)?.ShowAgain();
        }

        public void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
            Console.WriteLine("phone: the app closes");
        }
    }

    public static class SystemTray
    {
        public static bool IsVisible { get; set; }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class CycleTileData : ShellTileData
    {
        public int? Count { get; set; }

        public Uri SmallBackgroundImage { get; set; }

        public IEnumerable<Uri> CycleImages { get; set; }

        public override string ToString()
        {
            return "\"" + Title + "\", count " + Count + ", small image " + SmallBackgroundImage + ", cycling " + string.Join(", ", CycleImages);
        }
    }

    public class ShellTile
    {
        // The app's primary tile.
        public static IEnumerable<ShellTile> ActiveTiles { get; } = new[] { new ShellTile() };

        // What the tile shows.
        public ShellTileData Data { get; private set; }

        public void Update(ShellTileData data)
        {
            Data = data;
            Console.WriteLine("phone: the app's tile shows " + data);
        }
    }
}
