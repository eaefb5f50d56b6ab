/*
 * Calls game classes directly inside the test process rather than through Run, using Engine.Frame
 * and Engine.Run to advance frames by hand so callbacks can be checked at known points. Saved
 * preferences outlive new object instances within the process, which the restart checks rely on.
 * NativeOutput captures what native calls print by redirecting file descriptor 1. Request polls
 * frames until the cross-promotion request answers, against a local server started by PromoServer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using HexFit;
using NorleTro.SceneTransition;
using NorleTro.SceneTransition.Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Public calls that nothing in the game makes, and the rules the game rests on, through a caller's
/// own code inside this process.
/// </summary>
public class PartsTests
{
    [Fact]
    public void EventTriggerCountsFiresStopsAndKeepsItsCounters()
    {
        var trigger = new EventTrigger();
        int repeated = 0, once = 0;
        trigger.SetTriggerCondition("test_repeated", 3, true, true, () => repeated++);
        trigger.SetTriggerCondition("test_once", 2, false, false, () => once++);
        // With a count of 3 and repeat on, the trigger fires on every third event: six events
        // return true at the third and sixth, so the action runs twice.
        Assert.Equal(new[] { false, false, true, false, false, true }, Enumerable.Range(0, 6).Select(_ => trigger.EventOccurs("test_repeated")));
        Assert.Equal(2, repeated);
        trigger.EventOccurs("test_once");
        trigger.EventOccurs("test_once");
        // Two events leave the non-repeating trigger unfired; after four it has fired once.
        Assert.Equal(0, once);
        trigger.EventOccurs("test_once");
        trigger.EventOccurs("test_once");
        Assert.Equal(1, once);
        Assert.False(trigger.EventOccurs("test_unknown"));

        // After a restart the saved count goes on: events 7 and 8 fire nothing, 9 fires.
        var restarted = new EventTrigger();
        restarted.SetTriggerCondition("test_repeated", 3, true, true, () => repeated++);
        restarted.EventOccurs("test_repeated");
        restarted.EventOccurs("test_repeated");
        Assert.Equal(2, repeated);
        // Counting resumes from the saved 6, so events 7 and 8 return false, and 9 returns true
        // and runs the action.
        Assert.True(restarted.EventOccurs("test_repeated"));
        restarted.StopTrigger("test_repeated");
        var again = new EventTrigger();
        again.SetTriggerCondition("test_repeated", 1, true, true, () => repeated++);
        // StopTrigger's effect is saved: a new trigger under the same name, even with a count of
        // 1, neither fires nor runs its action.
        Assert.False(again.EventOccurs("test_repeated"));
        Assert.Equal(3, repeated);

        // A damaged saved value is dropped and counting starts over.
        PlayerPrefs.SetString("test_damaged", "not base64!");
        // A null action is accepted, and the event still reports firing.
        again.SetTriggerCondition("test_damaged", 1, true, true, null);
        Assert.Equal("", PlayerPrefs.GetString("test_damaged"));
        Assert.True(again.EventOccurs("test_damaged"));
    }

    [Fact]
    public void SoundPlaysOnlyWhileOnAndControlsTheMusic()
    {
        var go = new GameObject("SoundManager", typeof(SoundManager));
        SoundManager sound = go.GetComponent<SoundManager>();
        AudioSource music = sound.musicSource = go.AddComponent<AudioSource>();
        AudioSource efx = sound.efxSource = go.AddComponent<AudioSource>();
        sound.tipClip = new AudioClip();
        // One frame lets the manager start the music by itself.
        Engine.Frame();
        Assert.True(music.isPlaying);
        sound.PlayEffect(SoundManager.SoundType.Tip);
        Assert.Same(sound.tipClip, efx.clip);
        Assert.True(efx.isPlaying);
        sound.PauseBGM();
        Assert.False(music.isPlaying);
        sound.ResumeBGM();
        Assert.True(music.isPlaying);
        sound.StopBGM();
        sound.PlayBGM();
        Assert.True(music.isPlaying);

        // Effects played earlier are stopped by hand, so the checks below see only plays made
        // after sound is disabled.
        sound.EnableSound(false);
        efx.Stop();
        sound.PlayEffect(SoundManager.SoundType.Button);
        sound.PlayBGM();
        Assert.False(music.isPlaying);
        Assert.False(efx.isPlaying);
        // Passing a default of 1 means a 0 can only come from the saved setting.
        Assert.Equal(0, PlayerPrefs.GetInt(GameConsts.MUSIC_SETTING, 1));
    }

    [Fact]
    public void GoScriptLoadsItsSceneBehindALoadingScreen()
    {
        SceneManager.Register("Next", () => new GameObject("NextScene"));
        var go = new GameObject("Go", typeof(GoScript));
        go.GetComponent<GoScript>().ToScene = "Next";
        go.GetComponent<GoScript>().GoToNextScene();
        GameObject screen = Engine.objects.Single(g => g.name == "LoadingScreen");
        Transform spinner = screen.transform.Find("Spinner");
        Text text = screen.transform.Find("Text").GetComponent<Text>();
        var texts = new List<string>();
        // 58 frames cycle the text through every dot count; Distinct keeps the order of first
        // appearance.
        for (int i = 0; i < 58; i++)
        {
            Engine.Frame();
            texts.Add(text.text);
        }
        Assert.Equal(new[] { "Loading.", "Loading..", "Loading...", "Loading" }, texts.Distinct());
        Assert.True(Quaternion.Angle(spinner.rotation, Quaternion.identity) > 10);
        // A further 0.1 s finishes the load: the loading screen and the Go object are removed, and
        // the registered scene is built.
        Engine.Run(0.1f);
        Assert.DoesNotContain(Engine.objects, g => g.name == "LoadingScreen" || g.name == "Go");
        Assert.Contains(Engine.objects, g => g.name == "NextScene");
    }

    [Fact]
    public void NativeBridgeAnswersForThePhone()
    {
        // Every native call here answers at once: the alert picks index 0, sign-in reports failure
        // and no app counts as installed; the other calls only have to return without throwing.
        NativeBridge bridge = NativeBridge.instance;
        int answer = -1;
        bridge.ShowAlert("Title", "Message", new[] { "OK", "Cancel" }, index => answer = index);
        Assert.Equal(0, answer);
        bool? signedIn = null;
        bridge.AuthenticatePlayer(success => signedIn = success);
        Assert.False(signedIn);
        Assert.False(bridge.CheckAppInstalled("com.example.app"));
        bridge.OpenAppInStore("com.example.app");
        bridge.RateApp("YOUR_APP_ID");
        bridge.ShowLeaderboard("board");
        bridge.SubmitScore(10, "board");
        bridge.ShareImageAndText("shot.png", "text");
        bridge.MoreGames("YOUR_ARTIST_URL");
    }

    [Fact]
    public void HexGeometry()
    {
        var a = new Hex(1, -2, 1);
        // Direction 0 adds (1, 0, -1), turning (1,-2,1) into (2,-2,0); direction 5 adds (0, 1,
        // -1); diagonal 0 adds (2, -1, -1).
        Assert.Equal(new Hex(2, -2, 0), Hex.Neighbor(a, 0));
        Assert.Equal(new Hex(1, -1, 0), Hex.Neighbor(a, 5));
        Assert.Equal(new Hex(3, -3, 0), Hex.DiagonalNeighbor(a, 0));
        // Distance is half the sum of the absolute differences: (3 + 1 + 2) / 2 = 3.
        Assert.Equal(3, Hex.Distance(new Hex(0, 0, 0), new Hex(3, -1, -2)));
        // Plain rounding gives (0, 0, -1), whose sum is not zero; q has the largest rounding
        // error, 0.4, so it is rebuilt as -r - s = 1.
        Assert.Equal(new Hex(1, 0, -1), FractionalHex.HexRound(new FractionalHex(0.4, 0.35, -0.75)));
        Assert.Equal(new[] { new Hex(0, 0, 0), new Hex(1, 0, -1), new Hex(2, -1, -1) }, FractionalHex.HexLinedraw(new Hex(0, 0, 0), new Hex(2, -1, -1)));
        Assert.Equal(new[] { a }, FractionalHex.HexLinedraw(a, a));

        var layout = new Layout(Layout.pointy, new Point(0.5, 0.5), new Point(1, 2));
        Point p = Layout.HexToPixel(layout, new Hex(0, 2, -2));
        // In the pointy layout, x = (√3·0 + √3/2·2)·0.5 + 1 = 1 + √3/2, and y = 1.5·2·0.5 + 2 =
        // 3.5.
        Assert.Equal(1 + Math.Sqrt(3) / 2, p.x, 6);
        Assert.Equal(3.5, p.y, 6);
        Assert.Equal(new Hex(3, -1, -2), FractionalHex.HexRound(Layout.PixelToHex(layout, Layout.HexToPixel(layout, new Hex(3, -1, -2)))));
    }

    [Fact]
    public void GdtNativeCallsAnswerOnTheMainThread()
    {
        GDTAd ads = GDTAd.Instance;
        ads.SetSDKParameters("YOUR_GDT_APP_ID", GDTAd.PosId);
        Assert.False(ads.IsInterstialShowable());
        int? loaded = null;
        ads.RequestInterstitial(code => loaded = code);
        // The load callback does not run inside the request call; it comes on the next frame with
        // code 0.
        Assert.Null(loaded);
        Engine.Frame();
        Assert.Equal(0, loaded);
        Assert.True(ads.IsInterstialShowable());
        bool closed = false;
        // Showing uses up the loaded interstitial, and the close callback also arrives on a frame.
        ads.ShowInterstital(() => closed = true);
        Engine.Frame();
        Assert.True(closed);
        Assert.False(ads.IsInterstialShowable());
    }

    [Fact]
    public void PaidPurchasesAddTipsOrRemoveAds()
    {
        new GameObject("Main Camera", typeof(Camera));
        var results = new List<string>();
        Purchaser.instance.purchaseEvent += (succeed, productId) => results.Add(succeed + " " + productId);
        int tips = GameManager.instance.tip;
        // Paid answers make both purchases succeed; the finally block restores the unpaid default
        // for later tests in this process, even if a call throws.
        StandardPurchasingModule.Instance().answersPaid = true;
        try
        {
            Purchaser.instance.Buy50Tips();
            Purchaser.instance.RemoveAd();
            Engine.Frame();
        }
        finally
        {
            StandardPurchasingModule.Instance().answersPaid = false;
        }
        // The results arrive in purchase order after one frame; 50 tips are added and ads are
        // switched off.
        Assert.Equal(new[] { "True tips50", "True removead" }, results);
        Assert.Equal(tips + 50, GameManager.instance.tip);
        Assert.False(GameManager.instance.adEnabled);
    }

    [DllImport("libc")]
    static extern int dup(int fd);

    [DllImport("libc")]
    static extern int dup2(int fd, int fd2);

    /// <summary>What the phone's native stand-in prints to standard output during this call.</summary>
    static string NativeOutput(Action call)
    {
        string file = Path.Combine(Player.NewData(), "native.txt");
        using (FileStream stream = File.Create(file))
        {
            // Descriptor 1 is duplicated first so the real standard output can be restored; while
            // the file is swapped in, writes that bypass Console still reach it.
            int saved = dup(1);
            dup2((int)stream.SafeFileHandle.DangerousGetHandle(), 1);
            try
            {
                call();
            }
            finally
            {
                // The restore sits in finally, so a throwing call cannot leave standard output
                // pointing at the file.
                dup2(saved, 1);
            }
        }
        return File.ReadAllText(file);
    }

    /// <summary>
    /// Polls up to 500 frames with 10 ms sleeps, about five seconds, and returns null if the
    /// callback never answered.
    /// </summary>
    static int? Request()
    {
        int? result = null;
        CrossPromotion.instance.Request(code => result = code);
        for (int i = 0; i < 500 && result == null; i++)
        {
            Engine.Frame();
            Thread.Sleep(10);
        }
        return result;
    }

    /// <summary>
    /// Builds one app entry for a config; its imageMD5 is the name itself, and the cached image is
    /// later expected at the name plus ".jpg".
    /// </summary>
    static string Ad(string name, int priority) =>
        "{\"ios_url_schemes\":\"" + name + "://\",\"ios_app_id\":\"1\",\"android_package\":\"com.example." + name + "\",\"priority\":" + priority + ",\"image\":\"" + name + ".png\",\"imageMD5\":\"" + name + "\"}";

    [Fact]
    public void CrossPromotionFetchesCachesAndShowsTheFirstAppByPriority()
    {
        var resources = new GameObject("Resources");
        // The popup template sits under an inactive object named Resources; finding a controller
        // after ShowAd shows that ShowAd brought an instance into the scene.
        resources.SetActive(false);
        GameObject popup = new GameObject("CrossPromotion", typeof(RectTransform));
        popup.transform.SetParent(resources.transform, false);
        popup.AddComponent<CrossPromotionController>().promotionImage = new GameObject("Image", typeof(Image)).GetComponent<Image>();
        popup.GetComponent<CrossPromotionController>().promotionImage.transform.SetParent(popup.transform, false);
        string images = Application.persistentDataPath + "/ad/image/";

        HttpListener server = PromoServer.Start(8642, Path.Combine(AppContext.BaseDirectory, "www"));
        Assert.Equal(0, Request());
        // The downloaded image is cached in the image folder under the name the served config
        // gives it.
        Assert.True(File.Exists(images + "38b56401668e5a71e0b88080c5f17e63.jpg"));
        Assert.True(CrossPromotion.instance.IsAdShowable());
        CrossPromotion.instance.ShowAd();
        var shown = (CrossPromotionController)UnityEngine.Object.FindObjectOfType(typeof(CrossPromotionController));
        Assert.Equal(4, shown.promotionImage.sprite.texture.width);
        // The image opens the store page of the app that the config chose.
        Assert.Contains("native: open com.example.promotedgame in the app store", NativeOutput(shown.OnImageClicked));
        Engine.Frame();
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(CrossPromotionController)));
        server.Stop();
        // With the server stopped, the request reports -1.
        Assert.Equal(-1, Request());

        // A newer config: the lowest priority number among the apps wins; a broken one reports -1.
        string folder = Player.NewData();
        File.WriteAllText(Path.Combine(folder, "b.png"), "b");
        File.WriteAllText(Path.Combine(folder, "a.png"), "a");
        // Version 2 lists b with priority 5 and a with priority 2, so only a's image is fetched
        // and cached.
        File.WriteAllText(Path.Combine(folder, "config.json"), "{\"version\":2,\"ads\":[" + Ad("b", 5) + "," + Ad("a", 2) + "]}");
        server = PromoServer.Start(8642, folder);
        Assert.Equal(0, Request());
        Assert.Equal("a", File.ReadAllText(images + "a.jpg"));
        Assert.False(File.Exists(images + "b.jpg"));
        File.WriteAllText(Path.Combine(folder, "config.json"), "{\"version\":3,\"ads\":[{\"priority\":1}]}");
        // A version 3 entry holding only a priority is rejected with -1.
        Assert.Equal(-1, Request());
        server.Stop();
    }
}
