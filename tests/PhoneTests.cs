/*
 * Drives the phone app end to end through the shared Phone host. Most tests relaunch the app with
 * a chosen UI culture and music state, send it text commands, and then check three things: the
 * game's answers to queries, the console text the phone prints, and platform statics. Console
 * output is captured per test instance, so assertions read everything printed since construction.
 * Launch and several tests overwrite process-wide statics, so the assembly attribute turns off
 * parallel runs. Tests that change a hook restore it in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using PhoneXamlDirect3DApp2;
using SkiaSharp;
using Xunit;
using __MandreelWP8Direct3DInterop;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the app as the example does, with the app's statics as a new process has them, and reads what
// the phone shows.
public class PhoneTests
{
    /// <summary>
    /// Collects everything written to the console after construction. xUnit builds a new instance
    /// per test, so each test sees only its own output unless it clears the buffer, as the prompt
    /// language loop does.
    /// </summary>
    private readonly StringWriter m_shown = new StringWriter();

    public PhoneTests()
    {
        // The console is process-wide, so redirecting it here only works while tests run one at a
        // time.
        Console.SetOut(m_shown);
    }

    /// <summary>
    /// Resets the statics a fresh process would start with, then launches. Culture decides the
    /// game's language. Music decides whether the player reports Playing at load, which makes the
    /// app ask about audio. The tray is set visible so a test can see the app hide it.
    /// </summary>
    private static void Launch(string culture = "en-US", bool music = false)
    {
        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
        MediaPlayer.State = music ? MediaState.Playing : MediaState.Stopped;
        SystemTray.IsVisible = true;
        // MainPage keeps these in statics. Without this reset, a previous test's music answer or
        // cancelled prompt would carry into this launch.
        MainPage.my_music_state = 0;
        MainPage.my_prompt_cancel = false;
        Phone.Launch();
    }

    /// <summary>
    /// Sends a query command and returns the game's answer as text, such as "0", "1" or "error".
    /// </summary>
    private static string Query(string text)
    {
        return Phone.Input("query " + text);
    }

    /// <summary>
    /// Checks the state after launch: the tray is hidden, idle detection is off, and the frame's
    /// language and direction follow en-US. The game renders at 768 x 1280 while its window is 480
    /// x 800, a scale of 1.6 on both axes (768 / 480 and 1280 / 800).
    /// </summary>
    [Fact]
    public void LaunchShowsTheGameOnTheMainPage()
    {
        Launch();
        DrawingSurface surface = (DrawingSurface)Phone.App.RootFrame.Content.FindName("DrawingSurface");
        // The surface's manipulation handler is the game object, and the check below expects the
        // same object as its content provider.
        Direct3DInterop game = (Direct3DInterop)surface.ManipulationHandler;
        Assert.Equal("en", Query("get_language"));
        Assert.False(SystemTray.IsVisible);
        Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.UserIdleDetectionMode);
        Assert.Equal("en-US", Phone.App.RootFrame.Language.IetfLanguageTag);
        Assert.Equal(FlowDirection.LeftToRight, Phone.App.RootFrame.FlowDirection);
        Assert.Equal((480f, 800f), (game.WindowBounds.Width, game.WindowBounds.Height));
        Assert.Equal((768f, 1280f), (game.NativeResolution.Width, game.NativeResolution.Height));
        Assert.Equal(game.NativeResolution, game.RenderResolution);
        Assert.Same(game, surface.ContentProvider);
        Assert.Contains("game: renders 768 x 1280", m_shown.ToString());
        LocalizedStrings strings = (LocalizedStrings)Application.Current.Resources["LocalizedStrings"];
        // ApplicationTitle is read by reflection as a static property of the type held by the
        // LocalizedStrings resource.
        Assert.Equal("PHONE XAML DIRECT3D APP2", strings.LocalizedResources.GetType().GetProperty("ApplicationTitle").GetValue(null));
    }

    /// <summary>
    /// Each pair maps a UI culture to the language code the game receives. An unlisted culture,
    /// here sv-SE, is expected to give en.
    /// </summary>
    [Fact]
    public void TheGamesLanguageFollowsTheUiCulture()
    {
        foreach ((string culture, string language) in new[] { ("fr-CA", "fr"), ("de-AT", "de"), ("it-IT", "it"), ("ja-JP", "ja"),
            ("ko-KR", "ko"), ("pl-PL", "p"), ("ru-RU", "ru"), ("zh-CN", "zh-Hans"), ("zh-TW", "zh-Hant"),
            ("es-ES", "es"), ("es-MX", "spa"), ("pt-PT", "pt"), ("pt-BR", "br"), ("sv-SE", "en") })
        {
            Launch(culture);
            Assert.Equal(language, Query("get_language"));
        }
    }

    /// <summary>
    /// A query the app does not know is expected to answer error.
    /// </summary>
    [Fact]
    public void UnknownQueryIsAnError()
    {
        Launch();
        Assert.Equal("error", Query("get_score"));
    }

    /// <summary>
    /// The game leaves a PNG in the shared ShellContent folder of isolated storage. save_picture
    /// re-encodes it as SavedPicture.jpg in the user's pictures folder, keeping its 3 x 2 size.
    /// </summary>
    [Fact]
    public void SavePictureTurnsTheGamesPngIntoAJpegInThePictureLibrary()
    {
        Launch();
        string saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "SavedPicture.jpg");
        // Deleting first makes the later check see only this run's file.
        File.Delete(saved);
        using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
        {
            store.CreateDirectory("shared/ShellContent");
            using (Stream png = store.CreateFile("shared/ShellContent/savedpicture.png"))
            using (SKBitmap bitmap = new SKBitmap(3, 2))
            {
                bitmap.Encode(png, SKEncodedImageFormat.Png, 100);
            }
            Phone.Input("message save_picture");
            // The PNG is removed before the second save_picture, so that call has no source. The
            // test expects no picture to appear and the app to keep answering queries.
            store.DeleteFile("shared/ShellContent/savedpicture.png");
        }
        using (SKCodec codec = SKCodec.Create(saved))
        {
            Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
            Assert.Equal((3, 2), (codec.Info.Width, codec.Info.Height));
        }
        File.Delete(saved);
        Phone.Input("message save_picture");
        Assert.False(File.Exists(saved));
        Assert.Equal("en", Query("get_language"));
    }

    /// <summary>
    /// check_LicensePurchaseResult reads 1 before any purchase and 0 while a purchase is pending
    /// after purchaseGame. It reads 2 once reactivation finds the licence bought, and at that point
    /// licenseStatus turns from 0 to 1.
    /// </summary>
    [Fact]
    public void PurchaseIsPendingUntilTheAppReturnsAndTheLicenceIsCheckedAgain()
    {
        Launch();
        Assert.Equal("0", Query("licenseStatus"));
        Assert.Equal("1", Query("check_LicensePurchaseResult"));
        Phone.Input("message purchaseGame");
        Assert.Contains("the store's page of this app opens", m_shown.ToString());
        Assert.Equal("0", Query("check_LicensePurchaseResult"));
        // The hook marks the app as bought only after purchaseGame, so the licence can change only
        // through the deactivate and activate round trip. finally clears the hook for later tests.
        LicenseInformation.s_boughtByTest = true;
        try
        {
            Phone.Input("deactivate");
            Phone.Input("activate");
            Assert.Equal("1", Query("licenseStatus"));
            Assert.Equal("2", Query("check_LicensePurchaseResult"));
        }
        finally
        {
            LicenseInformation.s_boughtByTest = false;
        }
    }

    /// <summary>
    /// Each message opens its own page in the browser, in the order sent, which the single Contains
    /// over three lines checks.
    /// </summary>
    [Fact]
    public void TheGamesLinksOpenInTheBrowser()
    {
        Launch();
        Phone.Input("message open_ShowPolicy");
        Phone.Input("message open_MoreGames");
        Phone.Input("message open_Toys");
        Assert.Contains("the browser opens http://studio.example/pp\n"
            + "phone: the browser opens http://www.studio.example/our-games\n"
            + "phone: the browser opens http://store.studio.example/#home\n", m_shown.ToString());
    }

    /// <summary>
    /// check_promptExit reads 1 after the exit prompt was cancelled and 0 once the prompt is shown
    /// again. OK then closes the app, and the close must be the last thing printed.
    /// </summary>
    [Fact]
    public void PromptExitClosesTheAppOnOkAndIsRememberedOnCancel()
    {
        Launch();
        Phone.Input("message PromptExit");
        Assert.Contains("message box \"Exit\": Are you sure you want to quit the game?", m_shown.ToString());
        Phone.Input("Cancel");
        Assert.Equal("1", Query("check_promptExit"));
        Phone.Input("message PromptExit");
        Assert.Equal("0", Query("check_promptExit"));
        Phone.Input("OK");
        Assert.True(Phone.Closed);
        Assert.EndsWith("phone: the app closes\n", m_shown.ToString());
    }

    /// <summary>
    /// Cancel must leave no mention of the store in the output. Only OK opens the store's
    /// applications page.
    /// </summary>
    [Fact]
    public void PromptUpdateOpensTheStoreOnOkOnly()
    {
        Launch();
        Phone.Input("message PromptUpdate");
        Phone.Input("Cancel");
        Assert.DoesNotContain("store", m_shown.ToString());
        Phone.Input("message PromptUpdate");
        Phone.Input("OK");
        Assert.EndsWith("phone: the store's page of this app opens (Applications)\n", m_shown.ToString());
    }

    /// <summary>
    /// Each culture gives the expected exit box title and the start of the update text, and ru-RU
    /// is expected to get English. The buffer is cleared per culture so one culture's text cannot
    /// satisfy a later one.
    /// </summary>
    [Fact]
    public void PromptsSpeakTheGamesLanguage()
    {
        foreach ((string culture, string exit, string update) in new[] { ("de-DE", "Beenden", "Ein Update"), ("es-MX", "Salir", "¡Hay"),
            ("fr-FR", "Quitter", "Une mise"), ("it-IT", "Esci", "È disponibile"), ("zh-TW", "退出", "有可用"),
            ("ja-JP", "終了", "利用可能"), ("ko-KR", "종료", "업데이트할"), ("ru-RU", "Exit", "An update") })
        {
            m_shown.GetStringBuilder().Clear();
            Launch(culture);
            Phone.Input("message PromptExit");
            Phone.Input("Cancel");
            Phone.Input("message PromptUpdate");
            Phone.Input("Cancel");
            Assert.Contains("message box \"" + exit + "\"", m_shown.ToString());
            Assert.Contains("message box \"Update\": " + update, m_shown.ToString());
        }
    }

    /// <summary>
    /// An async input with value 7 must reach the game as dispatch_async_uithread(7), running on
    /// the UI thread.
    /// </summary>
    [Fact]
    public void AsyncEventReachesTheGameOnTheUiThread()
    {
        Launch();
        Phone.Input("async 7");
        Assert.Contains("game: dispatch_async_uithread(7) on the UI thread", m_shown.ToString());
    }

    /// <summary>
    /// When a machine-id file exists, the id is the Base64 of its SHA-1 hash: 20 bytes give 28
    /// characters. Without the file, the app makes a GUID, returns the same one on later queries
    /// and stores it in the __ApplicationSettings file of isolated storage.
    /// </summary>
    [Fact]
    public void DeviceIdIsTheDevicesOrAGuidKeptInTheSettings()
    {
        Launch();
        Assert.Equal(Convert.ToBase64String(SHA1.HashData(File.ReadAllBytes("/etc/machine-id"))), Query("get_deviceId"));
        string machineIdFile = DeviceExtendedProperties.s_machineIdFile;
        // A path that does not exist forces the GUID case. finally restores the hook.
        DeviceExtendedProperties.s_machineIdFile = "/no/machine-id";
        try
        {
            string id = Query("get_deviceId");
            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, Query("get_deviceId"));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamReader settings = new StreamReader(store.OpenFile("__ApplicationSettings", FileMode.Open)))
            {
                Assert.Contains(id, settings.ReadToEnd());
            }
        }
        finally
        {
            DeviceExtendedProperties.s_machineIdFile = machineIdFile;
        }
    }

    /// <summary>
    /// get_music_state is 0 with no music at load and 1 while the audio box waits. It becomes 3
    /// when OK keeps the music playing and 2 when Cancel stops it.
    /// </summary>
    [Fact]
    public void MusicAtLoadIsKeptOnOkAndStoppedOnCancel()
    {
        Launch(music: true);
        Assert.Contains("message box \"Audio\"", m_shown.ToString());
        Assert.Equal("1", Query("get_music_state"));
        Phone.Input("OK");
        Assert.Equal("3", Query("get_music_state"));
        Assert.Equal(MediaState.Playing, MediaPlayer.State);
        // Launch resets my_music_state and sets the player Playing again, so this launch asks
        // again.
        Launch(music: true);
        Phone.Input("Cancel");
        Assert.Equal("2", Query("get_music_state"));
        Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        Launch();
        Assert.Equal("0", Query("get_music_state"));
    }

    /// <summary>
    /// check_NavigatedTo turns 1 on each navigation to the page, and only reset_NavigatedTo turns
    /// it back to 0. The navigations covered are launch, reactivation, and SessionID values after
    /// pdlc- that are either a GUID with a suffix or text that is not a GUID.
    /// </summary>
    [Fact]
    public void NavigatedToIsSetOnEachNavigationAndResetByTheGame()
    {
        Launch();
        Assert.Equal("1", Query("check_NavigatedTo"));
        Phone.Input("message reset_NavigatedTo");
        Assert.Equal("0", Query("check_NavigatedTo"));
        Phone.Input("deactivate");
        Phone.Input("activate");
        Assert.Equal("1", Query("check_NavigatedTo"));
        foreach (string session in new[] { Guid.NewGuid() + "-1", "not-a-guid" })
        {
            Phone.Input("message reset_NavigatedTo");
            // The navigation runs through OnUiThread, as do the frame calls in the back stack
            // test.
            Phone.OnUiThread(() => Phone.App.RootFrame.Navigate(new Uri("/MainPage.xaml?SessionID=pdlc-" + session, UriKind.Relative)));
            Assert.Equal("1", Query("check_NavigatedTo"));
        }
    }

    /// <summary>
    /// The back key goes to the game's OnBackButtonPressed, and the app is expected to stay open.
    /// </summary>
    [Fact]
    public void BackKeyGoesToTheGameAndTheAppStays()
    {
        Launch();
        Phone.Input("back");
        Assert.Contains("game: OnBackButtonPressed", m_shown.ToString());
        Assert.False(Phone.Closed);
    }

    /// <summary>
    /// Reactivation makes the game render again at 768 x 1280, before the obscured and unobscured
    /// events reach it in that order. EndsWith checks the whole sequence.
    /// </summary>
    [Fact]
    public void ObscuringTheAppTellsTheGame()
    {
        Launch();
        Phone.Input("deactivate");
        Phone.Input("activate");
        Phone.Input("obscure");
        Phone.Input("unobscure");
        Assert.EndsWith("game: renders 768 x 1280\ngame: OnObscured(True)\ngame: OnObscured(False)\n", m_shown.ToString());
    }

    /// <summary>
    /// One plain navigation gives CanGoBack true. After a Reset navigation, the next plain
    /// navigation must leave nothing to go back to.
    /// </summary>
    [Fact]
    public void ResetNavigationFollowedByANewOneClearsTheBackStack()
    {
        Launch();
        PhoneApplicationFrame frame = Phone.App.RootFrame;
        Uri page = new Uri("/MainPage.xaml", UriKind.Relative);
        Phone.OnUiThread(() => frame.Navigate(page));
        Assert.True(frame.CanGoBack);
        Phone.OnUiThread(() => frame.Navigate(page, NavigationMode.Reset));
        Phone.OnUiThread(() => frame.Navigate(page));
        Assert.False(frame.CanGoBack);
    }

    /// <summary>
    /// Runs without Launch. CycleTile writes to the first active tile: the first image becomes the
    /// small background, and the other four, in order, become the cycle images.
    /// </summary>
    [Fact]
    public void CycleTileShowsOnThePrimaryTile()
    {
        Uri[] images = Enumerable.Range(1, 5).Select(i => new Uri("/Assets/tile" + i + ".png", UriKind.Relative)).ToArray();
        MainPage.CycleTile("Game", 3, images[0], images[1], images[2], images[3], images[4]);
        CycleTileData shown = (CycleTileData)ShellTile.ActiveTiles.First().Data;
        Assert.Equal(("Game", 3, images[0]), (shown.Title, shown.Count, shown.SmallBackgroundImage));
        Assert.Equal(images.Skip(1), shown.CycleImages);
    }
}
