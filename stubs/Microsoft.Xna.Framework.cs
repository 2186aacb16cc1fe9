// Stand-in for Microsoft.Xna.Framework and .Media of Windows Phone 8: the XNA pump, the phone's music player and
// the picture library (the user's Pictures folder).
using System;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        // XNA's pump raises its events here; none is raised on this machine, so there is nothing to pump.
        public static void Update()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState
    {
        Stopped,
        Playing
    }

    public static class MediaPlayer
    {
        // Stopped unless the phone's music plays: the phone's part sets it.
        public static MediaState State { get; set; }

        public static void Stop()
        {
            State = MediaState.Stopped;
            Console.WriteLine("phone: the music stops");
        }
    }

    public class MediaLibrary
    {
        public void SavePicture(string name, Stream source)
        {
            string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);
            using (FileStream file = File.Create(Path.Combine(pictures, name)))
            {
                source.CopyTo(file);
            }
            Console.WriteLine("phone: " + name + " is saved in the picture library");
        }
    }
}
