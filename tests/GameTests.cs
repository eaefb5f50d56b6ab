/*
 * Plays the game end to end. Each test makes a data folder with NewData and chosen saved
 * preferences, then runs the game as a separate process through Run, giving it a script of
 * commands separated by semicolons. It checks the whole printed text, the part after each "show"
 * as split by Shows, and the preferences file read back by Prefs. Running a second time on the
 * same folder checks what a restart keeps. The game echoes each command, so the order of the
 * output shows which command a message followed.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Player;

/// <summary>What the running game does, played through example/ with typed input.</summary>
public class GameTests
{
    [Fact]
    public void StartLoadsSavedStateAndShowsHome()
    {
        // The saved last_date lies long before today, so this start counts as a new day for the
        // free-tip reset checked below.
        string data = NewData("""{"free_tips":"9","last_date":"20000101"}""");
        string output = Run(data, "show; click Shop; wait 0.1; show");
        // The ratio is width over height: 1080 / 1920 = 0.5625.
        Assert.Contains("screen(1080, 1920) ratio 0.5625", output);
        Assert.Contains("Main Camera size 6.4", output);
        Assert.Contains("Umeng analytics started: YOUR_UMENG_KEY", output);
        Assert.Contains("GDT ad loaded: YOUR_GDT_INTERSTITIAL_ID_HARD", output);
        // Shows(output)[0] is the text after the first "> show", so music is already playing on
        // the home screen before any input.
        Assert.Contains("SoundManager playing music", Shows(output)[0]);
        Assert.Contains("Canvas/Home(Clone)/Classic", Shows(output)[0]);
        // With no saved tip count, the shop shows 5 tips, the count a fresh save starts with.
        Assert.Contains("Canvas/Purchase(Clone)/Tips \"5\"", Shows(output)[1]);
        // A new day resets the free-tip count; the cross-promotion counter advances once a launch.
        Assert.Contains("\"free_tips\":\"0\",\"last_date\":\"" + Today + "\"", Prefs(data));
        Assert.Contains("trigger_show_cross_promotion", Prefs(data));
    }

    [Fact]
    public void HomeButtonsAndSoundToggleKeptAcrossRestart()
    {
        string data = NewData();
        // The three shows come after the Sound toggle, after Extra opens the level list, and after
        // Back and then Classic reopen it.
        string output = Run(data, "click MoreGames; click Rate; toggle Sound; wait 0.1; show; click Extra; wait 0.5; show; click Back; wait 0.5; click Classic; wait 0.5; show");
        Assert.Contains("OpenURL YOUR_ARTIST_URL", output);
        Assert.Contains("native: rate app YOUR_APP_ID", output);
        // Right after the toggle, the button reads on with a colour beginning 0.780, and the music
        // has stopped.
        Assert.Contains("Sound [on] RGBA(0.780", Shows(output)[0]);
        Assert.DoesNotContain("playing music", Shows(output)[0]);
        Assert.Contains("Canvas/Level(Clone)", Shows(output)[1]);
        Assert.DoesNotContain("Canvas/Home(Clone)", Shows(output)[1]);
        Assert.Contains("Canvas/Level(Clone)", Shows(output)[2]);

        // On the same folder, the first show proves the toggle was saved, the second toggle brings
        // the music back, and Back follows Classic with no wait.
        string[] again = Shows(Run(data, "show; toggle Sound; wait 0.1; show; click Classic; click Back; wait 0.5; show"));
        Assert.Contains("Sound [on] RGBA(0.780", again[0]);
        Assert.DoesNotContain("playing music", again[0]);
        Assert.Contains("Sound [off] RGBA(1.000", again[1]);
        Assert.Contains("playing music", again[1]);
        // Back pressed while the level list still slides in: only the new home panel stays.
        Assert.Contains("Canvas/Home(Clone)", again[2]);
        Assert.DoesNotContain("Canvas/Level(Clone)", again[2]);
    }

    [Fact]
    public void LevelListShowsProgressScrollsAndOpensLevels()
    {
        string data = NewData("""{"tutorial":"1","passed_level_easy":"1"}""");
        string[] shows = Shows(Run(data, "click Classic; show; scroll EasyList 0 400; wait 0.1; show; click HardList/1; wait 0.5; show; click Back; wait 0.5; click Back; wait 0.5; show"));
        // Before scrolling, only two Easy cells come before HardList: level 1 passed and level 2
        // unlocked.
        Assert.Matches("EasyCell\\(Clone\\) <passed>\\n.*Text \"1\"\\n.*EasyCell\\(Clone\\) <unlock>\\n.*Text \"2\"\\n.*HardList", shows[0]);
        // Scrolled: the third level is added, locked and unnumbered; the first is recycled.
        Assert.Matches("EasyCell\\(Clone\\) <unlock>\\n.*Text \"2\"\\n.*EasyCell\\(Clone\\) <lock> \\(not clickable\\)\\n.*Text\\n.*HardList", shows[1]);
        Assert.Contains("Level \"LEVEL 1\"", shows[2]);
        Assert.Contains("Board1/Hex(-3,14)", shows[2]);
        // Opening a level from HardList saves last_difficulty as 1.
        Assert.Contains("\"last_difficulty\":\"1\"", Prefs(data));
        Assert.Contains("Canvas/Home(Clone)", shows[3]);
    }

    [Fact]
    public void DraggedShapesLandOnFreePlayableCellsAndCompleteTheLevel()
    {
        string data = NewData(NoTutorial);
        // Shape 2 onto shape 1, then past the last column: each lands where its shadow last was
        // allowed. Then shape 1, taken by a touch just beside it, and shape 2 go to their places.
        string output = Run(data, PlayLevel1 + "; drag 648 362 173 262; show; drag 303 362 1037 262; show; drag 70 362 562 1085; drag 908 362 518 1010; wait 1; show");
        string[] shows = Shows(output);
        // After the first drag, shape 1 is still on its start cell and shape 2 sits beside it at x
        // -1.58 instead of on top of it.
        Assert.Contains("Shape1/Hex(1,2) @(-2.16, -3.99)", shows[0]);
        Assert.Contains("Shape2/Hex(6,2) @(-1.58, -3.99)", shows[0]);
        Assert.Contains("Shape2/Hex(7,2) @(3.02, -3.99)", shows[1]);
        Assert.Single(Regex.Matches(output, "Level Completed."));
        // Because commands are echoed, this puts the message straight after the last drag and
        // before the wait.
        Assert.Contains("drag 908 362 518 1010\nLevel Completed.", output);
        Assert.Contains("Shape1/Hex(0,2) @(-0.14, 1.50)", shows[2]);
        Assert.Contains("Shape2/Hex(7,2) @(0.14, 1.00)", shows[2]);
        Assert.Contains("playing levelComplete", shows[2]);
        Assert.Contains("Canvas/Game(Clone)/Next", shows[2]);
        Assert.DoesNotContain("Canvas/Game(Clone)/Tip/", shows[2]);
        Assert.Contains("\"passed_level_easy\":\"1\"", Prefs(data));
    }

    [Fact]
    public void TipsShowSolutionsSpendTipsAndOpenTheAdPanelAtNone()
    {
        // With one saved tip, the first press spends it on a solution; the second finds none left
        // and opens the watch-ad panel.
        string[] shows = Shows(Run(NewData("""{"tutorial":"1","tips":"1"}"""), PlayLevel1 + "; click Tip; wait 2; show; click Tip; wait 0.1; show"));
        Assert.Contains("Shape1(Clone)/Hex(0,2) @(-0.14, 1.50)", shows[0]);
        Assert.Contains("TipCount \"+\"", shows[0]);
        Assert.Contains("Canvas/Game(Clone)/WatchAd/WatchAd", shows[1]);

        // Once both solutions are shown, a press spends nothing.
        string output = Run(NewData("""{"tutorial":"1","tips":"5"}"""), PlayLevel1 + "; click Tip; click Tip; click Tip; wait 2; show");
        Assert.Contains("TipCount \"3\"", Shows(output)[0]);
        Assert.Contains("Shape2(Clone)/Hex(7,2) @(0.14, 1.00)", Shows(output)[0]);
    }

    [Fact]
    public void ReloadBackAndNext()
    {
        string data = NewData(NoTutorial);
        string[] shows = Shows(Run(data, PlayLevel1 + "; " + SolveLevel1 + "; click Reload; wait 1; show; " + SolveLevel1 + "; click Next; wait 1; show; click Back; wait 0.5; show"));
        // Reload puts shape 1 back on its start cell, brings the tip controls back, and shows
        // neither Next nor Cover.
        Assert.Contains("Shape1/Hex(0,2) @(-2.74, -3.99)", shows[0]);
        Assert.Contains("Canvas/Game(Clone)/Tip/", shows[0]);
        Assert.DoesNotContain("Canvas/Game(Clone)/Next", shows[0]);
        Assert.DoesNotContain("Cover", shows[0]);
        Assert.Contains("Level \"LEVEL 2\"", shows[1]);
        // Back from a game leads to the level list, not to home.
        Assert.Contains("Canvas/Level(Clone)/EasyList", shows[2]);
        Assert.DoesNotContain("Canvas/Game(Clone)", shows[2]);
        // Completing level 1 again, once passed, does not advance progress.
        Assert.Contains("\"passed_level_easy\":\"1\"", Prefs(data));
    }

    [Fact]
    public void TutorialShowsOnceAndStartsTheLevelWhenClosed()
    {
        string data = NewData();
        string[] shows = Shows(Run(data, PlayLevel1 + "; show; click Close; wait 0.1; show"));
        Assert.Contains("Canvas/Tutorial(Clone)/Close", shows[0]);
        Assert.DoesNotContain("Board1", shows[0]);
        Assert.DoesNotContain("Tutorial(Clone)", shows[1]);
        Assert.Contains("Board1/Hex(0,13)", shows[1]);
        // On the same folder, the closed tutorial was saved as seen, so the level opens directly.
        string again = Shows(Run(data, PlayLevel1 + "; show"))[0];
        Assert.DoesNotContain("Tutorial", again);
        Assert.Contains("Level \"LEVEL 1\"", again);
    }

    [Fact]
    public void ShopShowsTranslatedTextsAndPricesAndRefusesUnpaidOrTooManyTips()
    {
        // The third argument sets LANG, so texts come in Chinese; the product title stays as its
        // identifier.
        string[] shows = Shows(Run(NewData(), "click Shop; wait 0.1; show; click Buy10; show; wait 0.1; show; click Close; wait 0.1; show", "zh_CN.UTF-8"));
        Assert.Contains("WatchAdText \"看广告得 3 个提示\"", shows[0]);
        Assert.Contains("Tips10Price \"$0.99\"", shows[0]);
        Assert.Contains("Tips10Title \"tips10\"", shows[0]);
        Assert.DoesNotContain("RestoreButton", shows[0]);
        Assert.Contains("Purchase(Clone)/Loading", shows[1]);
        // The purchase is not paid in this run, so after the wait the loading view is gone, a
        // failure toast shows and tips stay at 5.
        Assert.DoesNotContain("Loading", shows[2]);
        Assert.Contains("Toast \"购买失败，请稍后再试。\"", shows[2]);
        Assert.Contains("Tips \"5\"", shows[2]);
        Assert.DoesNotContain("Purchase(Clone)", shows[3]);

        // With 100 saved tips, Buy50 is refused before any loading or purchase starts.
        string output = Run(NewData("""{"tips":"100"}"""), "click Shop; wait 0.1; click Buy50; show");
        Assert.Contains("Toast \"You have too many tips. Please use them before buying.\"", output);
        Assert.DoesNotContain("Loading", output);
        Assert.DoesNotContain("Purchasing", output);
    }

    [Fact]
    public void FreeTipsForAdsUpToTheDailyCap()
    {
        string output = Run(NewData("""{"tutorial":"1","tips":"0"}"""), PlayLevel1 + "; click Tip; click WatchAd; wait 0.5; show");
        Assert.Contains("GDT ad shown: YOUR_GDT_REWARD_POS_ID", output);
        Assert.Contains("TipCount \"3\"", Shows(output)[0]);

        // Of four ad requests from the shop only three are shown, so tips go 5 + 3 × 3 = 14, and
        // the fourth request gets the daily-cap toast.
        output = Run(NewData(), "click Shop; wait 0.1; " + Repeat("click WatchAd; wait 0.5", 4) + "; show");
        Assert.Equal(3, Regex.Matches(output, "GDT ad shown").Count);
        Assert.Contains("Tips \"14\"", Shows(output)[0]);
        Assert.Contains("Toast \"You have got all the free tips today. Please try again tomorrow.\"", Shows(output)[0]);
    }

    [Fact]
    public void InterstitialEveryFifthCompletedLevelWhileAdsAreOn()
    {
        string input = PlayLevel1 + "; " + Repeat(SolveLevel1 + "; click Reload; wait 1", 10);
        string output = Run(NewData(NoTutorial), input);
        // PlayLevel1 enters the level once and the repeated block completes it ten times; with an
        // ad every fifth completion, that gives two interstitials.
        Assert.Equal(2, Regex.Matches(output, "GDT ad shown: YOUR_GDT_INTERSTITIAL_ID_EASY").Count);
        Assert.Matches("GDT ad shown: YOUR_GDT_INTERSTITIAL_ID_EASY\\n(.*\\n)*GDT LoadInterstitial\\nGDT ad loaded: YOUR_GDT_INTERSTITIAL_ID_EASY", output);

        // A saved advertisement value of 0 turns ads off, so the same ten completions show none.
        Assert.DoesNotContain("GDT ad shown", Run(NewData("""{"tutorial":"1","advertisement":"0"}"""), input));
    }

    [Fact]
    public void CrossPromotionPopupEverySecondStart()
    {
        string data = NewData();
        // The first start on fresh data shows no popup; the second start on the same folder does.
        Assert.DoesNotContain("CrossPromotion(Clone)", Run(data, "show"));
        string output = Run(data, "show; click Image; wait 0.1; show");
        Assert.Contains("native: is com.welvefen.swapcolor installed: no", output);
        Assert.Contains("CrossPromotion(Clone)/Image", Shows(output)[0]);
        Assert.Contains("native: open com.welvefen.swapcolor in the app store", Shows(output)[0]);
        Assert.DoesNotContain("CrossPromotion(Clone)", Shows(output)[1]);
    }

    [Fact]
    public void RatePromptAfterTwentyCompletedLevelsStopsOnceRated()
    {
        string output = Run(NewData(NoTutorial), PlayLevel1 + "; " + Repeat(SolveLevel1 + "; click Reload; wait 1", 40));
        Assert.Equal(40, Regex.Matches(output, "Level Completed").Count);
        Assert.Single(Regex.Matches(output, "native: alert \"Rate this game\""));
        // The alert is answered with button 0, which rates the app; the single alert over forty
        // completions shows that no prompt follows.
        Assert.Matches("Level Completed.\\n(.*\\n)*native: alert answered with button 0\\nRate app YOUR_APP_ID\\nnative: rate app YOUR_APP_ID", output);
        // Counting completions before the alert shows it came right after the twentieth.
        Assert.Equal(20, Regex.Matches(output.Substring(0, output.IndexOf("native: alert")), "Level Completed").Count);
    }

    [Fact]
    public void BackKeyExitsTheApp()
    {
        // Escape exits before the show can print, so no scene listing appears.
        string output = Run(NewData(), "key Escape; show");
        Assert.Contains("native: exit app", output);
        Assert.DoesNotContain("Main Camera", output);
    }

    [Fact]
    public void FpsReadoutScreenshotKeyAndCameraFit()
    {
        string data = NewData();
        // The one-second wait lets the readout measure frames: 1000 / 60 ≈ 16.7 ms.
        string output = Run(data, "wait 1; key S; show");
        Assert.Contains("GUI: 16.7 ms (60 fps)", output);
        Assert.Contains("Main Camera size 6.4", output);
        // Run sets HOME to the data folder, so the screenshot is looked for under it; Single
        // requires exactly one file.
        string shot = Directory.GetFiles(Path.Combine(data, "Documents/screenshot"), "*.png").Single();
        // The first four bytes are the PNG file signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
    }
}
