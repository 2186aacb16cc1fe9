/*
 * Hosts the Direct3D game surface in a phone page and connects the native interop to the phone
 * platform. When the surface loads, the page picks a language code, starts a timer that drives the
 * XNA framework, asks about music that is already playing, sizes the interop, starts a listener
 * thread and attaches the interop to the surface. The listener thread reads events from the
 * interop and routes them three ways: commands go to ProcessMessage, queries go to ProcessMessage2
 * and get a string reply, and indices go back to the UI thread. Static fields such as my_language,
 * my_music_state, my_prompt_cancel and my_navigatedto_call hold state that UI handlers write and
 * queries read.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using __MandreelWP8Direct3DInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Media.Animation;

using System.Windows.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

using Windows.Storage;
using System.Text;
using Microsoft.Phone.Info;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Scheduler;


namespace PhoneXamlDirect3DApp2
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Music state reported by get_music_state as a decimal string. It is 0 until the surface
        /// loads, 1 when music was already playing at load, 2 after the user declined and playback
        /// was stopped, and 3 after the user chose to keep listening.
        /// </summary>
        public static uint my_music_state = 0;
        /// <summary>
        /// One interop instance, shared by the UI handlers, the drawing surface and the listener
        /// thread started on first load.
        /// </summary>
        Direct3DInterop m_d3dInterop = new Direct3DInterop();
        /// <summary>
        /// Runs on its own thread and turns interop events into calls on MainPage or on the UI
        /// thread.
        /// </summary>
        public class GameEventListener
        {
            private Direct3DInterop m_interop;
            private MainPage m_mainPage;
            public GameEventListener(Direct3DInterop interop,MainPage mainPage)
            {
                this.m_interop = interop;
                this.m_mainPage = mainPage;
            }
            /// <summary>
            /// Posts idx to the UI thread and returns at once, so the listener loop can keep
            /// reading while the interop handles the index on the dispatcher.
            /// </summary>
            public void dispatch_async(int idx)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        m_interop.dispatch_async_uithread(idx);
                    }
                );
                return;
            }
            /// <summary>
            /// Narrows each UTF-16 char to one byte, so the output length equals the string length.
            /// A char above 0x7F becomes '?', for example "é1" becomes the bytes 0x3F 0x31.
            /// </summary>
            public static byte[] StringToAscii(string s)
            {
                byte[] retval = new byte[s.Length];
                for (int ix = 0; ix < s.Length; ++ix)
                {
                    char ch = s[ix];
                    if (ch <= 0x7f) retval[ix] = (byte)ch;
                    else retval[ix] = (byte)'?';
                }
                return retval;
            }
            /// <summary>
            /// Each pass asks the interop for the next event. The result code picks the branch and
            /// param is the payload length in bytes. Codes other than 1, 2 and 3 do nothing and the
            /// loop asks again. The loop has no exit, so the thread lives as long as the process.
            /// </summary>
            public void Listen()
            {
                while(true)
                {
                    int param;
    
                    int result = m_interop.wait_event(out param);
                    // Code 1 is a one-way command: the payload is read and passed to
                    // ProcessMessage on this listener thread.
                    if (result == 1)
                    {
                        byte[] bytes = new byte[param];
                        m_interop.get_message_event_data(bytes);

                        var sb = new System.Text.StringBuilder(param);
                        // Each byte is widened to one char, so byte 0x41 becomes 'A' and a byte
                        // such as 0xE9 becomes U+00E9.
                        foreach (var singleByte in bytes)
                            sb.Append((char)singleByte);

                        string messageString = sb.ToString();

                        {
                            // ProcessMessage runs here, off the UI thread, which is why its
                            // UI-touching branches post their work through the dispatcher.
                            m_mainPage.ProcessMessage(messageString);
                        }
                    }
                    else if (result == 2)
                    {
                        // Code 2 carries a decimal index as text, for example the bytes "12" give
                        // idx 12, which is handed to the UI thread.
                        byte[] bytes = new byte[param];
                        m_interop.get_message_event_data(bytes);

                        var sb = new System.Text.StringBuilder(param);
                        foreach (var singleByte in bytes)
                            sb.Append((char)singleByte);

                        int idx      = Convert.ToInt32(sb.ToString());
                        this.dispatch_async(idx);
                    }
                    else if (result == 3)
                    {
                        // Code 3 is a request that needs a reply: the query is read with
                        // get_message_event_data2, and the answer from ProcessMessage2 is written
                        // back through message_event_data.
                        byte[] bytes = new byte[param];
                        m_interop.get_message_event_data2(bytes);

                        var sb = new System.Text.StringBuilder(param);
                        foreach (var singleByte in bytes)
                            sb.Append((char)singleByte);

                        string messageString = sb.ToString();

                        string retval = m_mainPage.ProcessMessage2(messageString);

                        // The reply is converted to one byte per char, so a reply holding
                        // non-ASCII chars reaches the interop with '?' in their place.
                        byte[] bytes2 = StringToAscii(retval);
                        m_interop.message_event_data = bytes2;
                    }
                }
            }
        }

        /// <summary>
        /// Set by OnNavigatedTo and cleared by the reset_NavigatedTo command, so check_NavigatedTo
        /// reports "1" if a navigation to this page happened since the native side last reset it.
        /// </summary>
        public static bool my_navigatedto_call = false;

        /// <summary>
        /// Turns the PNG at /shared/ShellContent/savedpicture.png into a JPEG and adds it to the
        /// phone's media library. The JPEG is first written to the TempJPEG file in isolated
        /// storage, and that file is reopened for reading to supply the library's stream.
        /// </summary>
        public void save_picture()
        {
            // Create virtual store and file stream.
            string tempJpegName = "TempJPEG";
            IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication();
            // Deleting the previous temp file first lets CreateFile start from an empty file.
            if (myStore.FileExists(tempJpegName))
            {
                myStore.DeleteFile(tempJpegName);
            }
            IsolatedStorageFileStream isFileStream = myStore.CreateFile(tempJpegName);
            try
            {
                //HACK: reloading the image to ensure the bitmap is loaded, jpg format is silly and everything is
                //asynchrounus.
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFileStream isFileStream2 = new IsolatedStorageFileStream("/shared/ShellContent/savedpicture.png", FileMode.Open, store);
                BitmapImage image = new BitmapImage();
                // With CreateOptions set to None, the bitmap is decoded when the source is set
                // rather than later, so the WriteableBitmap below gets real pixels.
                image.CreateOptions = BitmapCreateOptions.None;
                image.SetSource(isFileStream2);
                WriteableBitmap bmp = new WriteableBitmap(image);
                // Encodes at the decoded image's own width and height, with orientation 0 and
                // quality 85.
                bmp.SaveJpeg(isFileStream, bmp.PixelWidth, bmp.PixelHeight, 0, 85);
                // The write stream is closed before the same file is reopened for reading below.
                isFileStream.Close();
                isFileStream2.Close();
                bmp = null;

                isFileStream = myStore.OpenFile(tempJpegName, FileMode.Open, FileAccess.Read);
                MediaLibrary library = new MediaLibrary();
                // Any failure from reading the PNG to saving into the library is caught and
                // ignored, so the command gives no result back to the caller.
                library.SavePicture("SavedPicture.jpg", isFileStream);
            }
            catch (System.Exception)
            {
            }
            //Close stream and release resources
            isFileStream.Close();
            return;
        }

        public static bool my_prompt_cancel = false;
        /// <summary>
        /// Answers the queries received on event code 3. Each reply is a short string, and a
        /// message that is not recognised gets "error".
        /// </summary>
        public string ProcessMessage2(string message)
        {
            if (message == "get_deviceId")
            {
                object value;
                // When the platform gives a device ID, its bytes are returned as Base64.
                if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out value))
                {
                    byte[] deviceId = (byte[])value;
                    string response = Convert.ToBase64String(deviceId);
                    return response;
                }
                else
                {
                    Guid deviceId;
                    // Otherwise a random GUID is made once and stored in application settings
                    // under DeviceId, so later calls return that same stored value.
                    if (IsolatedStorageSettings.ApplicationSettings.Contains("DeviceId"))
                    {
                        deviceId = (Guid)IsolatedStorageSettings.ApplicationSettings["DeviceId"];
                    }
                    else
                    {
                        deviceId = Guid.NewGuid();
                        IsolatedStorageSettings.ApplicationSettings["DeviceId"] = deviceId;
                    }

                    return deviceId.ToString();
                }

            }
            else if (message == "get_language")
            {
                // Returns the code chosen in DrawingSurface_Loaded, for example "zh-Hant" or
                // "spa".
                return my_language;
            }
            else if (message == "get_music_state")
            {
                return my_music_state.ToString();
            }
            else if (message == "check_promptExit")
            {
                // Returns "1" once the user has pressed Cancel in the exit dialog. The PromptExit
                // command resets the flag to "0" before the dialog is shown.
                if (my_prompt_cancel)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            else if (message == "check_NavigatedTo")
            {
                if (my_navigatedto_call)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            else if  ( message == "licenseStatus" ) {
                // "1" means the full license, "0" means trial, as last read by the app on launch
                // or on activation.
                if ( !(((App)Application.Current).IsTrial) ) {
                    return "1";
                }
                else {
                    return "0";
                }
            }
            else if  ( message == "check_LicensePurchaseResult" ) {
                // While a purchase started by purchaseGame is pending this returns "0".
                // App.Application_Activated clears the flag and reads the license again when the
                // user comes back. After that the reply is "2" if the game is now licensed, or "1"
                // if it is still a trial.
                if ( ((App)Application.Current).m_pending_license_purchase) {
                    return "0";
                }
                if ( !(((App)Application.Current).IsTrial) ) {
                    return "2";
                }
                else {
                    return "1";
                }
            }
            else
            {
                return "error";
            }
        }
        /// <summary>
        /// Handles the one-way commands received on event code 1. It is called on the listener
        /// thread. Branches that show UI or launch tasks post to the dispatcher, while
        /// reset_NavigatedTo only clears a flag. A message that is not recognised is ignored.
        /// </summary>
        public void ProcessMessage(string message)
        {
            if (message == "save_picture")
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    save_picture();
                }
                );
            }
            else if (message == "purchaseGame")
            {
                ((App)Application.Current).m_pending_license_purchase = true;
                // The pending flag is set before the marketplace page opens, so
                // check_LicensePurchaseResult answers "0" until the app is activated again.
                Deployment.Current.Dispatcher.BeginInvoke(() => {
                    var marketplaceDetailTask = new MarketplaceDetailTask();
                    marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                    marketplaceDetailTask.Show();
                });
            }
            else if (message == "reset_NavigatedTo")
            {
                my_navigatedto_call = false;
            }
            else if (message == "open_ShowPolicy")
            {
                // The next three branches open a fixed web address in the browser from the UI
                // thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    var webBrowserTask = new WebBrowserTask();
                    webBrowserTask.URL = "http://studio.example/pp";
                    webBrowserTask.Show();
                });
            }
            else if (message == "open_MoreGames")
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    var webBrowserTask = new WebBrowserTask();
                    webBrowserTask.URL = "http://www.studio.example/our-games";
                    webBrowserTask.Show();
                });
            }
            else if (message == "open_Toys")
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    var webBrowserTask = new WebBrowserTask();
                    webBrowserTask.URL = "http://store.studio.example/#home";
                    webBrowserTask.Show();
                });
            }
            else if (message == "PromptExit")
            {
                // The flag is cleared before the dialog opens, so check_promptExit reports "0"
                // until the user presses Cancel.
                my_prompt_cancel = false;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    string Message = "Are you sure you want to quit the game?";
                    string Title = "Exit";

                    string DE_Message = "Das Spiel wirklich beenden?";
                    string DE_Title = "Beenden";

                    string ES_Message = "¿Seguro que quieres salir del juego?";
                    string ES_Title = "Salir";

                    string FR_Message = "Êtes-vous sûr de vouloir quitter le jeu ?";
                    string FR_Title = "Quitter";

                    string IT_Message = "Sei sicuro di voler uscire dal gioco?";
                    string IT_Title = "Esci";

                    string JA_Message = "ゲームを終了しますか？";
                    string JA_Title = "終了";

                    string CN_Message = "确定要退出游戏吗？";
                    string CN_Title = "退出";

                    string KR_Message = "정말로 게임을 종료하시겠습니까?";
                    string KR_Title = "종료";

                    string local_Message = Message;
                    string local_Title = Title;
                    // Text is matched on the codes set by DrawingSurface_Loaded. "zh-Hans" and
                    // "zh-Hant" both start with "zh-", while "ru", "pt", "br", "p" and "en" keep
                    // the English text.
                    if (my_language == "es" || my_language == "spa")
                    {
                        local_Message = ES_Message;
                        local_Title = ES_Title;
                    }
                    else if (my_language == "fr")
                    {
                        local_Message = FR_Message;
                        local_Title = FR_Title;
                    }
                    else if (my_language == "de")
                    {
                        local_Message = DE_Message;
                        local_Title = DE_Title;
                    }
                    else if (my_language == "it")
                    {
                        local_Message = IT_Message;
                        local_Title = IT_Title;
                    }
                    else if (my_language.IndexOf("zh-") == 0 || my_language == "zh")
                    {
                        local_Message = CN_Message;
                        local_Title = CN_Title;
                    }
                    else if (my_language.IndexOf("ja-") == 0 || my_language == "ja")
                    {
                        local_Message = JA_Message;
                        local_Title = JA_Title;
                    }
                    else if (my_language.IndexOf("ko-") == 0 || my_language == "ko")
                    {
                        local_Message = KR_Message;
                        local_Title = KR_Title;
                    }

                    MessageBoxResult result = MessageBox.Show(local_Message,
                        local_Title, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        // OK navigates back from this page. Because OnBackKeyPress cancels the
                        // hardware back, this is the path this page uses to leave on request.
                        this.NavigationService.GoBack();
                    }
                    else
                    {
                        // Cancel records the choice for check_promptExit, and the user stays on
                        // the page.
                        my_prompt_cancel = true;
                    }
                });
            }
            else if (message == "PromptUpdate")
            {
                // Same language choice as the exit dialog. All the titles are "Update", and Cancel
                // does nothing.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    string Message = "An update is available! This update is required to connect to Xbox. Update now?";
                    string Title = "Update";

                    string DE_Message = "Ein Update ist verfügbar! Für dieses Update muss eine Verbindung zu Xbox hergestellt werden. Jetzt updaten?";
                    string DE_Title = "Update";

                    string ES_Message = "¡Hay una actualización disponible! Esta actualización es necesaria para conectarse a Xbox. ¿Actualizar ahora?";
                    string ES_Title = "Update";

                    string FR_Message = "Une mise à jour est disponible ! Cette mise à jour est requise pour se connecter à Xbox. Mettre à jour dès maintenant ?";
                    string FR_Title = "Update";

                    string IT_Message = "È disponibile un aggiornamento! Questo aggiornamento è necessario per connettersi a Xbox. Aggiorna ora?";
                    string IT_Title = "Update";

                    string JA_Message = "利用可能な更新があります。更新するにはXboxに接続する必要があります。今すぐ更新しますか？";
                    string JA_Title = "Update";

                    string CN_Message = "有可用的更新！ 需要此更新才能连线至Xbox。 要立即更新吗？";
                    string CN_Title = "Update";

                    string KR_Message = "업데이트할 내용이 있습니다! 업데이트할 내용이 있습니다! 이 업데이트는 Xbox 연결에 필요합니다. 지금 업데이트하시겠습니까?";
                    string KR_Title = "Update";

                    string local_Message = Message;
                    string local_Title = Title;
                    if (my_language == "es" || my_language == "spa")
                    {
                        local_Message = ES_Message;
                        local_Title = ES_Title;
                    }
                    else if (my_language == "fr")
                    {
                        local_Message = FR_Message;
                        local_Title = FR_Title;
                    }
                    else if (my_language == "de")
                    {
                        local_Message = DE_Message;
                        local_Title = DE_Title;
                    }
                    else if (my_language == "it")
                    {
                        local_Message = IT_Message;
                        local_Title = IT_Title;
                    }
                    else if (my_language.IndexOf("zh-") == 0 || my_language == "zh")
                    {
                        local_Message = CN_Message;
                        local_Title = CN_Title;
                    }
                    else if (my_language.IndexOf("ja-") == 0 || my_language == "ja")
                    {
                        local_Message = JA_Message;
                        local_Title = JA_Title;
                    }
                    else if (my_language.IndexOf("ko-") == 0 || my_language == "ko")
                    {
                        local_Message = KR_Message;
                        local_Title = KR_Title;
                    }

                    MessageBoxResult result = MessageBox.Show(local_Message,
                        local_Title, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        // OK opens the app's marketplace detail page.
                        var marketplaceDetailTask = new MarketplaceDetailTask();
                        marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                        marketplaceDetailTask.Show();
                    }
                });
            }
        }

        /// <summary>
        /// Language code chosen on surface load. It is read by get_language and by the dialog text
        /// choices, which expect it to be set already.
        /// </summary>
        public static string my_language;

        /// <summary>
        /// Stays null until the first surface load, and DrawingSurface_Loaded uses that to do its
        /// one-time setup.
        /// </summary>
        DispatcherTimer m_dispatcherTimer;
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks that a navigation to this page happened, then looks in the URI for a
        /// "SessionID=pdlc-" token.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string uri = e.Uri.ToString();
            my_navigatedto_call = true;

            string prefix = "SessionID=pdlc-";
            if (uri.Contains(prefix))
            {
                try
                {
                    // Reads the 36 chars after the prefix as a GUID. A short or malformed value
                    // throws, and the empty catch ignores it.
                    Guid guid = new Guid(uri.Substring(uri.IndexOf(prefix) + prefix.Length, 36));
                    // The text after the last '-' in the URI is the response, for example "...-1"
                    // gives "1".
                    string userResponse = uri.Substring(uri.LastIndexOf('-') + 1);
                    if (userResponse.Length > 0)
                    {
                        bool bSuccess = userResponse == "1";
                    }
                }
                catch
                {
                }
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the system from leaving the page, so the interop decides what the
            // back button does.
            e.Cancel = true;
            m_d3dInterop.OnBackButtonPressed();
        }

        /// <summary>
        /// Replaces the first active tile, which is the app's primary tile, with a cycle tile of
        /// the given title, count, small image and four cycle images. Any exception is ignored.
        /// </summary>
        public static void CycleTile(string title, int count, Uri smallbackgroundimage,
              Uri cycleimage1, Uri cycleimage2, Uri cycleimage3, Uri cycleimage4)
        {
            try
            {
                List<Uri> imageList = new List<Uri>();
                imageList.Add(cycleimage1);
                imageList.Add(cycleimage2);
                imageList.Add(cycleimage3);
                imageList.Add(cycleimage4);

                CycleTileData NewTileData = new CycleTileData
                {
                    Title = title,
                    Count = count,
                    SmallBackgroundImage = smallbackgroundimage,
                    CycleImages = imageList,
                };

                // First throws when there are no active tiles, and the catch below then skips the
                // update.
                var TileToFind = ShellTile.ActiveTiles.First();

                if (TileToFind != null)
                {
                    TileToFind.Update(NewTileData);
                }

            }
            catch (Exception)
            {
            }
        }

        // Handle the Tick event, and update the Silverlight framework
        private void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Lets the XNA framework process its queued work so MediaPlayer state and events stay
            // current in this XAML app.
            FrameworkDispatcher.Update();
        }

      
        /// <summary>
        /// Runs on every load of the surface. It maps the UI culture to a language code, then does
        /// the one-time setup, sizes the interop, and attaches the interop to the surface again.
        /// </summary>
        private void DrawingSurface_Loaded(object sender, RoutedEventArgs e)
        {
            string currentLanguage = CultureInfo.CurrentUICulture.Name;
            string language = "en";
	        
            // Matching is done on the culture name prefix. For example "en-GB" becomes "en" and
            // "fr-CA" becomes "fr", and a culture with no match, such as "nl-NL", keeps "en".
            if (currentLanguage.IndexOf("en-") == 0 || currentLanguage == "en") {
                language = "en";
            }
            else if (currentLanguage.IndexOf("fr-") == 0 || currentLanguage == "fr" || 
                     currentLanguage.IndexOf("frp") == 0 || // fallback languages
                     currentLanguage.IndexOf("frc") == 0) {
                language = "fr";
            }
            else if (currentLanguage.IndexOf("de-") == 0 || currentLanguage == "de") {
                language = "de";
            }
            else if (currentLanguage.IndexOf("it-") == 0 || currentLanguage == "it") {
                language = "it";
            }
            else if (currentLanguage.IndexOf("ja-") == 0 || currentLanguage == "ja") {
                language = "ja";
            }
            else if (currentLanguage.IndexOf("ko-") == 0 || currentLanguage == "ko") {
                language = "ko";
            }
            else if (currentLanguage.IndexOf("pl-") == 0 || currentLanguage == "p") {
                language = "p";
            }
            else if (currentLanguage.IndexOf("ru-") == 0 || currentLanguage == "ru") {
                language = "ru";
            }
            else if (currentLanguage.IndexOf("zh-") == 0 || currentLanguage == "zh") {
                language = "zh-Hans";
                // Chinese defaults to "zh-Hans". Traditional script or the HK, TW or MO regions
                // choose "zh-Hant", for example "zh-TW" gives "zh-Hant" and "zh-CN" gives
                // "zh-Hans".
                if (currentLanguage.IndexOf("-Hant") != -1 || currentLanguage.IndexOf("-HK") != -1 ||
                    currentLanguage.IndexOf("-TW") != -1 || currentLanguage.IndexOf("-MO") != -1) {
                    language = "zh-Hant";
                }
            }
            else if (currentLanguage.IndexOf("es-") == 0 || currentLanguage == "es") {
                // Spain gives "es" and any other Spanish region gives "spa", for example "es-MX"
                // becomes "spa".
                if (currentLanguage.IndexOf("-ES") != -1) {
                    language = "es";
                }
                else {
                    language = "spa";
                }
            }
            else if (currentLanguage.IndexOf("pt-") == 0 || currentLanguage == "pt") {
                // Portugal gives "pt" and other Portuguese regions give "br", for example "pt-BR"
                // becomes "br".
                if (currentLanguage.IndexOf("-PT") != -1) {
                    language = "pt";
                }
                else {
                    language = "br";
                }
            }

            my_language = language;

            // Loaded comes again on each return to the page: the timer, the event thread and the handlers are made once.
            bool firstLoad = m_dispatcherTimer == null;
            if (firstLoad)
            {
                m_dispatcherTimer = new DispatcherTimer();
                m_dispatcherTimer.Interval = TimeSpan.FromTicks(TimeSpan.TicksPerMillisecond);  // <-- HACK: 1ms timer instead of 33ms timer!!!!!!!!!!    This makes it less smooth but then don't get stuttering
                m_dispatcherTimer.Tick += new EventHandler(frameworkDispatcherTimer_Tick);
                // One update is made before the first tick, so the MediaPlayer.State read just
                // below sees the current framework state.
                FrameworkDispatcher.Update();
                m_dispatcherTimer.Start();
            }

            // If music from another app is playing on load, the user is asked whether to keep it.
            if (MediaPlayer.State == MediaState.Playing)
            {
                my_music_state = 1;

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        string Message = "Would you like to continue listening to custom music?";
                        string Title = "Audio";

                        string DE_Message = "Möchtest du weiterhin eigene Musik hören?";
                        string DE_Title = "Audio";

                        string ES_Message = "¿Quieres seguir escuchando música personalizada?";
                        string ES_Title = "Sonido";

                        string FR_Message = "Voulez-vous continuer à écouter de la musique personnalisée ?";
                        string FR_Title = "Audio";

                        string IT_Message = "Vuoi continuare ad ascoltare musica personalizzata?";
                        string IT_Title = "Audio";

                        string JA_Message = "引き続きカスタムミュージックを聴きますか？";
                        string JA_Title = "音声";

                        string CN_Message = "您要继续欣赏自订音乐吗？";
                        string CN_Title = "音讯";

                        string KR_Message = "나만의 음악을 계속 재생할까요?";
                        string KR_Title = "오디오";


                        string local_Message = Message;
                        string local_Title = Title;
                        if (my_language == "es" || my_language == "spa")
                        {
                            local_Message = ES_Message;
                            local_Title = ES_Title;
                        }
                        else if (my_language == "fr")
                        {
                            local_Message = FR_Message;
                            local_Title = FR_Title;
                        }
                        else if (my_language == "de")
                        {
                            local_Message = DE_Message;
                            local_Title = DE_Title;
                        }
                        else if (my_language == "it")
                        {
                            local_Message = IT_Message;
                            local_Title = IT_Title;
                        }
                        else if (my_language.IndexOf("zh-") == 0 || my_language == "zh")
                        {
                            local_Message = CN_Message;
                            local_Title = CN_Title;
                        }
                        else if (my_language.IndexOf("ja-") == 0 || my_language == "ja")
                        {
                            local_Message = JA_Message;
                            local_Title = JA_Title;
                        }
                        else if (my_language.IndexOf("ko-") == 0 || my_language == "ko")
                        {
                            local_Message = KR_Message;
                            local_Title = KR_Title;
                        }


                        MessageBoxResult result = MessageBox.Show(local_Message,
                            local_Title, MessageBoxButton.OKCancel);
                        if (result != MessageBoxResult.OK)
                        {
                            try
                            {
                                // The state is set before Stop, so it stays 2 even if Stop throws
                                // and the empty catch ignores it.
                                my_music_state = 2;
                                MediaPlayer.Stop();
                            
                            }
                            catch { };
                        }
                        else
                        {
                            my_music_state = 3;
                        }

                    });
            }



            // Window bounds are in logical pixels. The native resolution scales them by
            // ScaleFactor/100 and rounds to the nearest pixel, for example 480x800 at scale 150
            // gives 720x1200.
            m_d3dInterop.WindowBounds = new Windows.Foundation.Size((Single)Application.Current.Host.Content.ActualWidth,  (Single)Application.Current.Host.Content.ActualHeight);
            m_d3dInterop.NativeResolution = new Windows.Foundation.Size((Single)Math.Floor(Application.Current.Host.Content.ActualWidth * Application.Current.Host.Content.ScaleFactor / 100.0f + 0.5f),
                                                                        (Single)Math.Floor(Application.Current.Host.Content.ActualHeight * Application.Current.Host.Content.ScaleFactor / 100.0f + 0.5f));
            // Rendering happens at the full physical resolution.
            m_d3dInterop.RenderResolution = m_d3dInterop.NativeResolution;


            if (firstLoad)
            {
                // A single listener thread is started on first load and keeps using this page and
                // m_d3dInterop after that.
                GameEventListener listener = new GameEventListener(m_d3dInterop, this);
                Thread thread = new Thread(new ThreadStart(listener.Listen));
                thread.Start();
            }

            SystemTray.IsVisible = false;

            // The handlers are registered only once, so each obscure or unobscure event reaches
            // the interop a single time.
            if (firstLoad)
            {
                ((App)Application.Current).RootFrame.Obscured += ObscuredHandler;
                ((App)Application.Current).RootFrame.Unobscured += UnobscuredHandler;
            }

            // The content provider and manipulation handler are attached on every load, so the
            // surface is bound to the interop again after each return to the page.
            DrawingSurface.SetContentProvider(m_d3dInterop.CreateContentProvider());
            DrawingSurface.SetManipulationHandler(m_d3dInterop);
        }

        private void ObscuredHandler(object sender, EventArgs e)
        {
            // Tells the interop the page is covered, for example by a call or the lock screen.
            m_d3dInterop.OnObscured(true);
        }

        private void UnobscuredHandler(object sender, EventArgs e)
        {
            // Tells the interop the page is visible again.
            m_d3dInterop.OnObscured(false);
        }
    }
}
