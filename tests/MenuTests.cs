/*
 * Drives the main menu through Scene. Each test builds a fresh scene with its own PlayerPrefs
 * folder, issues text commands and checks the text dump that "show" returns. A command names a
 * target and a button, as in "Menu ClickPlayButton", and "wait n" advances the engine by n
 * seconds. Prefs written between new Scene() and Open are the ones the menu reads when it starts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void OpeningShowsLoadingThenTheMenuWithTheItemsInUse()
    {
        var scene = new Scene();
        Engine.Step();
        var loading = scene.Show();
        Assert.Contains("LoadingText", loading);
        Assert.DoesNotContain("PlayButton", loading);

        // After 1.2 seconds the loading text is gone. A first run shows 0 coins, FFA, and the
        // English, Classic and Arial defaults.
        var menu = scene.Do("wait 1.2", "show");
        Assert.DoesNotContain("LoadingText", menu);
        Assert.Contains("PlayButton", menu);
        // The leading newline and four spaces tie the match to the menu's own CoinText line at its
        // depth in the dump.
        Assert.Contains("\n    CoinText: \"0\"", menu);
        Assert.Contains("GameModeText: \"Game Mode : FFA\"", menu);
        Assert.Contains("LanguageButton <EnglishIcon>", menu);
        Assert.Contains("SkinsButton <ClassicSprite>", menu);
        Assert.Contains("Text: \"Fonts\" [ArialFont]", menu);
    }

    [Fact]
    public void DailyBonusOnFirstRunPaysDayOneAndCloses()
    {
        var scene = new Scene().Open();
        Assert.Contains("DailyBonusPanel", scene.Show());
        // On a first run exactly one daily bonus item is active, and it is Day1.
        Assert.Equal("Day1", MenuUIManager.instance.spawnedDailyBonusItems.Single(item => item.active).name);

        // Collecting pays 25 coins, closes the panel and stores 2 as the next day to offer.
        var screen = scene.Do("Day1 ClickCollectButton", "show");
        Assert.Contains("\n    CoinText: \"25\"", screen);
        Assert.DoesNotContain("DailyBonusPanel", screen);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentDayValue"));
    }

    /// <summary>
    /// Five hours away offers no bonus. Thirty hours away offers the stored day, so 3 gives Day3,
    /// while a stored 9 is shown as Day7.
    /// </summary>
    [Theory]
    [InlineData(5, 3, null)]
    [InlineData(30, 3, "Day3")]
    [InlineData(30, 9, "Day7")]
    public void DailyBonusOffersTheStoredDayAfterADayAway(int hoursAway, int storedDay, string activeDay)
    {
        var scene = new Scene();
        PlayerPrefs.SetString("LastPlayedTime", Convert.ToString(DateTime.Now.AddHours(-hoursAway)));
        PlayerPrefs.SetInt("CurrentDayValue", storedDay);
        scene.Open();

        Assert.Equal(activeDay != null, scene.Show().Contains("DailyBonusPanel"));
        if (activeDay != null)
            Assert.Equal(activeDay, MenuUIManager.instance.spawnedDailyBonusItems.Single(item => item.active).name);
    }

    [Fact]
    public void GameModeArrowsCycleAndWrap()
    {
        var scene = new Scene().Open();
        // The left arrow goes from FFA to Tag. Right steps run FFA, Teams, Tag and back to FFA, so
        // both directions wrap.
        Assert.Contains("Game Mode : Tag", scene.Do("Menu ClickGameModeLeftArrowButton", "show"));
        Assert.Contains("Game Mode : FFA", scene.Do("Menu ClickGameModeRightArrowButton", "show"));
        Assert.Contains("Game Mode : Teams", scene.Do("Menu ClickGameModeRightArrowButton", "show"));
        Assert.Contains("Game Mode : Tag", scene.Do("Menu ClickGameModeRightArrowButton", "show"));
        Assert.Contains("Game Mode : FFA", scene.Do("Menu ClickGameModeRightArrowButton", "show"));
    }

    [Fact]
    public void LanguageButtonTranslatesMenuAndRoundAndWraps()
    {
        var scene = new Scene();
        // FirstPlay set to 1 skips the tutorial, so the play button starts a round at once.
        PlayerPrefs.SetInt("FirstPlay", 1);
        scene.Open();
        var menu = scene.Do("Menu ClickLanguageButton", "show");
        Assert.Contains("LanguageButton <ChineseIcon>", menu);
        Assert.Contains("游戏模式 : FFA", menu);

        scene.Do("Menu ClickPlayButton", "wait 1.1");
        // The round's time-alive label is translated too; it is read from the statistics panel
        // after leaving.
        Assert.Contains("存活时间 : 00:00:0", scene.Leave());

        scene.Do("InGame ClickPlayerStatisticPanelExitButton");
        // Eleven clicks in all bring the language back to English.
        for (var i = 0; i < 10; i++)
            scene.Do("Menu ClickLanguageButton");
        menu = scene.Show();
        Assert.Contains("LanguageButton <EnglishIcon>", menu);
        Assert.Contains("Game Mode : FFA", menu);
    }

    [Fact]
    public void SkinsShopBuysFlashesChoosesAndDressesTheHumanSpinner()
    {
        var scene = new Scene();
        ZPlayerPrefs.SetInt("Coin", 300);
        PlayerPrefs.SetInt("FirstPlay", 1);
        scene.Open();
        var page = scene.Do("Menu ClickSkinsPanel", "show");
        Assert.Contains("Star", page);
        Assert.DoesNotContain("Gold", page);

        // Star costs 100, so 300 becomes 200, and the bought skin is put in use at once.
        var bought = scene.Do("Star ClickBuyButton", "show");
        Assert.Contains("\n    CoinText: \"200\"", bought);
        Assert.Contains("SkinsButton <StarSprite>", bought);

        // Gold costs more than the 200 left, so its buy button locks and no coins are taken. The
        // lock lifts within 1.3 seconds.
        var refused = scene.Do("Menu ClickSkinsPanelArrow 1", "Gold ClickBuyButton", "show");
        Assert.Contains("BuyButton (locked)", refused);
        Assert.Contains("\n    CoinText: \"200\"", refused);
        Assert.DoesNotContain("BuyButton (locked)", scene.Do("wait 1.3", "show"));

        // Choosing an item that has not been bought logs an error and keeps the skin in use.
        var locked = scene.Do("Gold ClickItemButton", "show");
        Assert.Contains("Error: the ClickItemButton button Gold is locked", locked);
        Assert.Contains("SkinsButton <StarSprite>", locked);
        Assert.Contains("SkinsButton <ClassicSprite>", scene.Do("Menu ClickSkinsPanelArrow -1", "Classic ClickItemButton", "show"));
        // Exit index 1 closes the skins panel. The round then dresses the human in the Star mesh
        // with the default Arial font.
        scene.Do("Star ClickItemButton", "Menu ClickExitButton 1", "Menu ClickPlayButton", "wait 1.1");
        Assert.Contains("Spinner Player \"Player\" score", scene.Show());
        Assert.Contains("[StarMesh, ArialFont]", scene.Show());
    }

    /// <summary>
    /// The shop opens on the page of the skin in use. Flame's page shows Classic but not Ice, and
    /// Ice's page shows Gold but not Classic.
    /// </summary>
    [Theory]
    [InlineData("Flame", "Classic", "Ice")]
    [InlineData("Ice", "Gold", "Classic")]
    public void SkinsShopOpensOnThePageOfTheShowingIndexInUse(string used, string shown, string hidden)
    {
        var scene = new Scene();
        // Setting the skin's key to 1 marks it as bought, so UsedSpinner names an owned skin.
        PlayerPrefs.SetInt(used, 1);
        PlayerPrefs.SetString("UsedSpinner", used);
        var page = scene.Open().Do("Menu ClickSkinsPanel", "show");
        Assert.Contains(shown, page);
        Assert.DoesNotContain(hidden, page);

        var last = scene.Do("Menu ClickSkinsPanelArrow 1", "Menu ClickSkinsPanelArrow 1", "show");
        Assert.Contains("Gold", last);
    }

    [Fact]
    public void FontsShopBuysRefusesAndSetsTheNameFont()
    {
        var scene = new Scene();
        ZPlayerPrefs.SetInt("Coin", 200);
        PlayerPrefs.SetInt("FirstPlay", 1);
        scene.Open();
        Assert.Contains("Comic", scene.Do("Menu ClickFontsPanel", "show"));

        // Comic costs 150, so 200 becomes 50, and the bought font becomes the name font.
        var bought = scene.Do("Comic ClickBuyButton", "show");
        Assert.Contains("\n    CoinText: \"50\"", bought);
        Assert.Contains("Text: \"Fonts\" [ComicFont]", bought);
        Assert.Contains("BuyButton (locked)", scene.Do("Menu ClickFontsPanelArrow 1", "Mono ClickBuyButton", "show"));

        // While the refusal lock is on, exit index 5 is refused as well. After 1.3 seconds it
        // closes the fonts panel.
        Assert.Contains("ExitButton is locked", scene.Do("Menu ClickExitButton 5"));
        scene.Do("wait 1.3", "Menu ClickExitButton 5", "Menu ClickPlayButton", "wait 1.1");
        Assert.Contains("[ClassicMesh, ComicFont]", scene.Show());
    }

    [Fact]
    public void FreeCoinPanelListsTheMakersGamesAndPaysTheirCoinsAndVideos()
    {
        // The server lives only for this test. Collecting Day1 first closes the bonus panel and
        // brings the balance to 25.
        using var server = new MyGamesServer();
        var scene = new Scene(server.url).Open();
        scene.Do("Day1 ClickCollectButton");

        var panel = scene.Do("Menu ClickFreeCoinPanel", "show");
        Assert.Contains("VideoAds", panel);
        Assert.Contains("NameText: \"BlockPuzzle\"", panel);
        Assert.Contains("Icon <16x16 image>", panel);
        Assert.DoesNotContain("RoadRacer", panel);
        // Three bytes that form no image still yield a sprite rather than null.
        Assert.NotNull(MenuUIManager.instance.LoadNewSprite(new byte[] { 1, 2, 3 }));

        // Clicking a game's price opens its store page and pays once, 25 + 100 = 125. The button
        // then hides, and a second click pays nothing.
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.studio.blockpuzzle",
            scene.Do("BlockPuzzle ClickPriceButton"));
        var paid = scene.Show();
        Assert.Contains("\n    CoinText: \"125\"", paid);
        Assert.Contains("Earn 100", paid);
        Assert.DoesNotContain("+100", paid);
        Assert.Contains("PriceButton is hidden", scene.Do("BlockPuzzle ClickPriceButton"));
        Assert.Contains("\n    CoinText: \"125\"", scene.Show());

        // Two rewarded videos together add 100 coins, 125 → 225.
        for (var video = 0; video < 2; video++)
            Assert.Contains("Ad: rewarded video played", scene.Do("VideoAds ClickPriceButton"));
        Assert.Contains("\n    CoinText: \"225\"", scene.Show());

        var next = scene.Do("Menu ClickFreeCoinPanelArrow 1", "show");
        Assert.Contains("NameText: \"RoadRacer\"", next);
        Assert.DoesNotContain("WordQuest", next);
    }

    [Fact]
    public void FreeCoinPanelWithoutTheListShowsTheNotification()
    {
        // Scene.NoServer points at loopback port 9, where nothing is served. Within 0.1 seconds
        // the notification shows and the panel stays closed.
        var screen = new Scene().Open().Do("Menu ClickFreeCoinPanel", "wait 0.1", "show");
        Assert.Contains("InternetConnectionNotification", screen);
        Assert.DoesNotContain("FreeCoinPanel", screen);
    }

    [Fact]
    public void PanelsOpenAndEachExitButtonClosesItsOwn()
    {
        var scene = new Scene().Open();
        Assert.Contains("InfoPanel", scene.Do("Menu ClickInfoButton", "show"));
        Assert.Contains("TutorialPanel", scene.Do("Menu ClickTutorialButton", "show"));
        scene.Do("Menu ClickSkinsPanel", "Menu ClickFontsPanel", "Menu ClickFreeCoinPanel");
        // The free-coin panel is switched on directly because, without a server, its button shows
        // the notification instead.
        MenuUIManager.instance.ShowEarnCoinPanel(5);
        MenuUIManager.instance.freeCoinPanel.SetActive(true);

        // ExitType names match the panel names in the dump, and exit index i closes panel i. Each
        // panel is checked open before its button and closed after it.
        var panels = Enum.GetNames(typeof(MenuUIManager.ExitType));
        for (var i = 0; i < panels.Length; i++)
        {
            Assert.Contains(panels[i], scene.Show());
            Assert.DoesNotContain(panels[i], scene.Do($"Menu ClickExitButton {i}", "show"));
        }
    }

    [Fact]
    public void LeaderboardButtonAsksTheServiceToShow()
    {
        Assert.Contains("Leaderboard: shown", new Scene().Open().Do("Menu ClickLeaderBoardButton"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RateUsOpensTheStoreOnlyWhenAskedAndNeverAsksAgain(bool goStore)
    {
        // The first return to the menu after a round asks for a rating. Either answer closes the
        // panel, only true opens the store, and after a second round the panel does not come back.
        var scene = new Scene().Play();
        scene.Leave();
        Assert.Contains("RateUsPanel", scene.Do("InGame ClickPlayerStatisticPanelExitButton", "show"));

        var output = scene.Do($"Menu ClickRateStarButton {goStore}");
        Assert.Equal(goStore, output.Contains("OpenURL: " + Scene.Game.androidURL));
        Assert.DoesNotContain("RateUsPanel", scene.Show());

        scene.Do("Menu ClickPlayButton", "wait 1.1");
        scene.Leave();
        Assert.DoesNotContain("RateUsPanel", scene.Do("InGame ClickPlayerStatisticPanelExitButton", "show"));
    }

    [Fact]
    public void PlayShowsTheTutorialFirstThenChecksTheConnectionAndStartsARound()
    {
        var scene = new Scene().Open();
        // Without FirstPlay, play opens the tutorial instead of a round.
        var first = scene.Do("Menu ClickPlayButton", "show");
        Assert.Contains("TutorialPanel", first);
        Assert.DoesNotContain("InGame", first);

        // Exit index 6 closes the tutorial. Play then shows the connection text in place of the
        // menu, and the round starts within 1.1 seconds.
        var checking = scene.Do("Menu ClickExitButton 6", "Menu ClickPlayButton", "show");
        Assert.Contains("ConnectionText", checking);
        Assert.DoesNotContain("PlayButton", checking);

        var round = scene.Do("wait 1.1", "show");
        Assert.Contains("InGame", round);
        Assert.Contains("Spinner Player", round);
    }
}
