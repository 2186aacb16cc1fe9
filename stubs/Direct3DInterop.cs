// Stand-in for the native game, __MandreelWP8Direct3DInterop.Direct3DInterop (the HTML5 game compiled to native
// Direct3D code): a queue of game events that the app's event thread waits on, and the calls into the game, which
// print what the game was told. RaiseEvent is its one added member, for the phone's part and tests.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using Windows.Foundation;

namespace __MandreelWP8Direct3DInterop
{
    public sealed class Direct3DInterop
    {
        private readonly BlockingCollection<GameEvent> m_events = new BlockingCollection<GameEvent>();
        private GameEvent m_current;

        public Size WindowBounds { get; set; }

        public Size NativeResolution { get; set; }

        public Size RenderResolution { get; set; }

        // The reply to the query in hand.
        public byte[] message_event_data
        {
            set
            {
                m_current.Reply = value;
                m_current.Handled.Set();
            }
        }

        // Blocks for the next event: 1 a message, 2 a UI-thread callback's number, 3 a query; param is its length.
        public int wait_event(out int param)
        {
            m_current?.Handled.Set();
            m_current = m_events.Take();
            param = m_current.Data.Length;
            return m_current.Kind;
        }

        public void get_message_event_data(byte[] data)
        {
            Array.Copy(m_current.Data, data, data.Length);
        }

        public void get_message_event_data2(byte[] data)
        {
            Array.Copy(m_current.Data, data, data.Length);
        }

        public void dispatch_async_uithread(int idx)
        {
            Console.WriteLine("game: dispatch_async_uithread(" + idx + ") on the " + Thread.CurrentThread.Name);
        }

        public void OnBackButtonPressed()
        {
            Console.WriteLine("game: OnBackButtonPressed");
        }

        public void OnObscured(bool obscured)
        {
            Console.WriteLine("game: OnObscured(" + obscured + ")");
        }

        public object CreateContentProvider()
        {
            Console.WriteLine("game: renders " + RenderResolution.Width + " x " + RenderResolution.Height);
            return this;
        }

        // Raises a game event and returns once the app's event thread has handled it, with the reply of a query.
        public string RaiseEvent(int kind, string data)
        {
            GameEvent e = new GameEvent(kind, Encoding.Latin1.GetBytes(data));
            m_events.Add(e);
            e.Handled.Wait();
            return e.Reply == null ? null : Encoding.Latin1.GetString(e.Reply);
        }

        private class GameEvent
        {
            public GameEvent(int kind, byte[] data)
            {
                Kind = kind;
                Data = data;
            }

            public int Kind { get; }

            public byte[] Data { get; }

            public byte[] Reply { get; set; }

            public ManualResetEventSlim Handled { get; } = new ManualResetEventSlim();
        }
    }
}
