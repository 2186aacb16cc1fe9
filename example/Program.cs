// The phone's part: starts the app as the phone does, and turns each line of standard input into one of the
// phone's events (see README.md). `--music`: the phone's music is playing.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using __MandreelWP8Direct3DInterop;
using PhoneXamlDirect3DApp2;

public static class Phone
{
    public static App App { get; private set; }

    public static bool Closed { get; private set; }

    public static void Main(string[] args)
    {
        if (Array.IndexOf(args, "--music") >= 0)
        {
            MediaPlayer.State = MediaState.Playing;
        }
        Launch();
        string line;
        while (!Closed && (line = Console.ReadLine()) != null)
        {
            string reply = Input(line);
            if (reply != null)
            {
                Console.WriteLine(reply);
            }
        }
        // The game's event thread never ends by itself; the phone ends the app's process.
        Environment.Exit(0);
    }

    // On the UI thread: creates the app, raises Launching and navigates the frame to the main page.
    public static void Launch()
    {
        Closed = false;
        OnUiThread(() =>
        {
            App = new App();
            PhoneApplicationService.Current.Closing += (sender, e) => Closed = true;
            PhoneApplicationService.Current.Launch();
            App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        });
    }

    // One event; returns the reply of a query.
    public static string Input(string line)
    {
        string[] words = line.Split(' ', 2);
        string text = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "message":
                Game.RaiseEvent(1, text);
                break;
            case "async":
                Game.RaiseEvent(2, text);
                break;
            case "query":
                return Game.RaiseEvent(3, text);
            case "back":
                OnUiThread(() => App.RootFrame.PressBackKey());
                return null;
            case "obscure":
            case "unobscure":
                OnUiThread(() => App.RootFrame.Obscure(words[0] == "obscure"));
                return null;
            case "deactivate":
                OnUiThread(() => PhoneApplicationService.Current.Deactivate());
                return null;
            case "activate":
                OnUiThread(() => PhoneApplicationService.Current.Activate());
                return null;
            case "OK":
            case "Cancel":
                MessageBox.Answer(Enum.Parse<MessageBoxResult>(words[0]));
                break;
            default:
                Console.WriteLine("unknown input: " + line);
                return null;
        }
        OnUiThread(() => { });
        return null;
    }

    // The game that the main page's drawing surface shows.
    private static Direct3DInterop Game
    {
        get { return (Direct3DInterop)((DrawingSurface)App.RootFrame.Content.FindName("DrawingSurface")).ManipulationHandler; }
    }

    // Runs the action on the UI thread and waits until all queued before it has run too, or a message box waits.
    public static void OnUiThread(Action action)
    {
        ManualResetEventSlim done = new ManualResetEventSlim();
        Deployment.Current.Dispatcher.BeginInvoke(() =>
        {
            action();
            Deployment.Current.Dispatcher.BeginInvoke(done.Set);
        });
        while (!done.Wait(10) && !MessageBox.IsShown)
        {
        }
    }
}
