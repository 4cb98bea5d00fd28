/*
 * Builds and runs the main menu. On the first Initialize it spawns skin and font shop items from
 * data arrays, sorts them by showing index and splits them into pages of a set size, then spawns
 * one daily bonus entry per configured price; later calls only show the central objects again. A
 * page index per panel chooses which page is active, and the Check*Panel methods show only that
 * page and reinitialize every item. Player choices and progress are read from PlayerPrefs keys,
 * and coins from ZPlayerPrefs. Button handlers open and close panels, cycle game modes and
 * languages, and reload the localized format strings that the menu texts are built from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MenuUIManager : MonoBehaviour
{
    /// <summary>
    /// ClickExitButton receives these as an int from the UI, so each member's position is the
    /// number a button must pass, and reordering them changes which panel a button closes.
    /// </summary>
    public enum ExitType
    {
        InternetConnectionNotification,
        SkinsPanel,
        FreeCoinPanel,
        InfoPanel,
        EarnCoinPanel,
        FontsPanel,
        TutorialPanel
    }

    /// <summary>
    /// Names are passed to LeanLocalization through ToString and parsed back in Initialize, so they
    /// must match the language names used there. The ordinal indexes localizationIcons.
    /// ClickLanguageButton wraps after Portuguese, so Max is never selected.
    /// </summary>
    public enum Languages
    {
        English,
        Chinese,
        Spanish,
        German,
        Korean,
        French,
        Russian,
        Japanese,
        Italian,
        Turkish,
        Portuguese,
        Max
    }

    #region Variables

    /// <summary>
    /// Set by the constructor to the first instance created; later instances leave it unchanged.
    /// </summary>
    public static MenuUIManager instance;

    /// <summary>
    /// Page indices into spawnedSpinnerItems, spawnedFontItems and spawnedFreeCoinItem; the arrow
    /// handlers keep each within 0 to Count - 1.
    /// </summary>
    private int skinPanelShowingCurrentIndex;
    private int fontPanelShowingCurrentIndex;
    private int freeCoinPanelShowingCurrentIndex;

    private Languages currentLanguage;

    /// <summary>
    /// The inspector value only lasts until CheckLocalizationTextFormat overwrites it with the
    /// translated format.
    /// </summary>
    [Header("Text Formats")] [SerializeField]
    private string earnCoinTextFormat;

    [SerializeField] private string gameModeTextFormat;

    public string dailyBonusDayTextFormat;

    /// <summary>
    /// Page size for the skins panel; it must be above zero for the paging loops in InitSkinsPanel
    /// and FindItemPanelShowingIndex to advance.
    /// </summary>
    [Header("Other")] [SerializeField] private int skinsPanelItemCountOnView;

    [SerializeField] private int fontsPanelItemCountOnView;

    [SerializeField] private ItemInShop spinnerItemTemplate;

    [SerializeField] private ItemInShop fontItemTemplate;

    [SerializeField] private DailyBonusItem dailyBonusItemTemplate;

    [SerializeField] private Transform skinsPanelContent;

    [SerializeField] private Transform fontsPanelContent;

    [SerializeField] private Transform dailyBonusContent;

    [SerializeField] private Text coinText;

    [SerializeField] private Text earnCoinText;

    [SerializeField] private Text gameModeText;

    [SerializeField] private GameObject skinsPanel;

    [SerializeField] private GameObject fontsPanel;

    [SerializeField] private GameObject infoPanel;

    [SerializeField] private GameObject earnCoinPanel;

    [SerializeField] private GameObject tutorialPanel;

    [SerializeField] private GameObject internetConnectionNotification;

    [SerializeField] private GameObject loadingText;

    [SerializeField] private GameObject connectionText;

    [SerializeField] private GameObject[] centerGameObjects;

    /// <summary>
    /// One entry per bonus day; its length sets how many daily bonus items exist and caps
    /// CurrentDayValue in CheckDailyBonus.
    /// </summary>
    [SerializeField] private int[] dailyBonusPrices;

    /// <summary>
    /// Indexed by the Languages ordinal, so the order must follow the enum.
    /// </summary>
    [SerializeField] private Sprite[] localizationIcons;

    [SerializeField] private Button languageButton;

    /// <summary>
    /// Cleared by LoadingAnimation one second after the first Initialize, not by Initialize itself.
    /// </summary>
    private bool isFirstInit = true;

    [HideInInspector] public FreeCoinItem videoAdsFreeCoinItem;

    /// <summary>
    /// ClickFreeCoinPanel reads this to decide whether to show the panel or start a new fetch.
    /// </summary>
    [HideInInspector] public bool isFreeCoinPanelInit;

    /// <summary>
    /// Handle kept so ClickFreeCoinPanel can stop a running fetch before it starts another.
    /// </summary>
    private Coroutine getMyGamesJSONCoroutine;

    /// <summary>
    /// Each entry is one page of spawned skin items, built by InitSkinsPanel.
    /// </summary>
    [HideInInspector] public List<SkinsPanelContentData> spawnedSpinnerItems = new List<SkinsPanelContentData>();

    [HideInInspector] public List<FontsPanelContentData> spawnedFontItems = new List<FontsPanelContentData>();

    [HideInInspector] public List<MyGamesData> spawnedMyGamesData = new List<MyGamesData>();

    [HideInInspector] public List<FreeCoinPanelContentData> spawnedFreeCoinItem = new List<FreeCoinPanelContentData>();

    [HideInInspector] public List<DailyBonusItem> spawnedDailyBonusItems = new List<DailyBonusItem>();

    public int freeCoinPanelItemCountOnView;

    public Transform freeCoinPanelContent;

    public Button[] freeCoinButtons;

    public Color videoAdsAvailableColor;

    public Color videoAdsNotAvailableColor;

    public int videoAdsPrice;

    public SpinnerItemData[] spinnerItemDatas;

    public FontItemData[] fontItemDatas;

    public InputField nameInputField;

    public Button skinsPanelExitButton;

    public Button fontPanelExitButton;

    public Image skinsButtonImage;

    public Text fontsButtonText;

    public FreeCoinItem freeCoinItemTemplate;

    public Sprite videoAdsSprite;

    public GameObject freeCoinPanel;

    public GameObject dailyBonusPanel;

    public GameObject rateUsPanel;

    #endregion

    public MenuUIManager()
    {
        if (instance == null)
            instance = this;
    }

    /// <summary>
    /// Shows the loading text for one second, then reveals the central objects and marks first
    /// initialization as done.
    /// </summary>
    private IEnumerator LoadingAnimation()
    {
        loadingText.SetActive(true);

        yield return new WaitForSeconds(1);

        loadingText.SetActive(false);

        ChangeCenterGameObjectStatus(true);

        isFirstInit = false;

        yield break;
    }

    /// <summary>
    /// Hides the central objects while the connection text shows for one second, then starts the
    /// game if a connection is found. Otherwise it shows the notification, whose exit case in
    /// ClickExitButton brings the central objects back.
    /// </summary>
    private IEnumerator ConnectionAnimation()
    {
        connectionText.SetActive(true);

        ChangeCenterGameObjectStatus(false);

        yield return new WaitForSeconds(1);

        connectionText.SetActive(false);

        if (GameManager.instance.CheckInternetConnection())
            GameManager.instance.StartGame();
        else
            internetConnectionNotification.SetActive(true);

        yield break;
    }

    private void ChangeCenterGameObjectStatus(bool status)
    {
        for (var i = 0; i < centerGameObjects.Length; i++)
            centerGameObjects[i].SetActive(status);
    }

    /// <summary>
    /// Spawns one shop item per spinner in showing-index order, then cuts them into pages. With 10
    /// items and a page size of 4, i takes the values 0, 4 and 8, giving pages of 4, 4 and 2.
    /// </summary>
    private void InitSkinsPanel()
    {
        var tempSkinList = spinnerItemDatas.OrderBy(spinner => spinner.spinnerShowingIndex).ToList();

        var skinsList = new List<ItemInShop>();

        for (var i = 0; i < tempSkinList.Count; i++)
        {
            var spinner = Instantiate(spinnerItemTemplate, Vector2.zero, Quaternion.identity, skinsPanelContent);

            // Fields are copied one by one from the sorted data onto the spawned item's own data,
            // and the displayed sprite is then taken from that copy.
            spinner.gameObject.name = tempSkinList[i].spinnerName;

            spinner.spinnerItemData.spinnerSprite = tempSkinList[i].spinnerSprite;
            spinner.spinnerItemData.spinnerName = tempSkinList[i].spinnerName;
            spinner.spinnerItemData.spinnerPrice = tempSkinList[i].spinnerPrice;
            spinner.spinnerItemData.spinnerShowingIndex = tempSkinList[i].spinnerShowingIndex;

            spinner.spinnerImage.sprite = spinner.spinnerItemData.spinnerSprite;

            skinsList.Add(spinner);
        }

        for (var i = 0; i < skinsList.Count;)
        {
            var item = new SkinsPanelContentData();

            // Only the last page can be shorter, holding whatever remains.
            if (skinsList.Count - i >= skinsPanelItemCountOnView)
                item.spinnerItems = new ItemInShop[skinsPanelItemCountOnView];
            else
                item.spinnerItems = new ItemInShop[skinsList.Count - i];

            for (var k = 0; k < item.spinnerItems.Length; k++)
                item.spinnerItems[k] = skinsList[k + i];

            spawnedSpinnerItems.Add(item);

            i = i + skinsPanelItemCountOnView;
        }

        // The page index is still 0 here, so the first page is shown and the rest are hidden.
        CheckSkinsPanel();
    }

    private void InitFontsPanel()
    {
        // Same sort-spawn-page steps as InitSkinsPanel, using font data and
        // fontsPanelItemCountOnView.
        var tempFontList = fontItemDatas.OrderBy(font => font.fontShowingIndex).ToList();

        var fontsList = new List<ItemInShop>();

        for (var i = 0; i < tempFontList.Count; i++)
        {
            var fonts = Instantiate(fontItemTemplate, Vector2.zero, Quaternion.identity, fontsPanelContent);

            fonts.gameObject.name = tempFontList[i].fontName;

            fonts.fontItemData.fontValue = tempFontList[i].fontValue;
            fonts.fontItemData.fontName = tempFontList[i].fontName;
            fonts.fontItemData.fontPrice = tempFontList[i].fontPrice;
            fonts.fontItemData.fontShowingIndex = tempFontList[i].fontShowingIndex;

            fonts.fontText.font = fonts.fontItemData.fontValue;

            fontsList.Add(fonts);
        }

        for (var i = 0; i < fontsList.Count;)
        {
            var item = new FontsPanelContentData();

            if (fontsList.Count - i >= fontsPanelItemCountOnView)
                item.fontItems = new ItemInShop[fontsPanelItemCountOnView];
            else
                item.fontItems = new ItemInShop[fontsList.Count - i];

            for (var k = 0; k < item.fontItems.Length; k++)
                item.fontItems[k] = fontsList[k + i];

            spawnedFontItems.Add(item);

            i = i + fontsPanelItemCountOnView;
        }

        CheckFontsPanel();
    }

    /// <summary>
    /// Day numbers are 1-based: price index 0 becomes item "Day1" with index 1.
    /// </summary>
    private void InitDailyBonusPanel()
    {
        for (var i = 0; i < dailyBonusPrices.Length; i++)
        {
            var dailyBonus = Instantiate(dailyBonusItemTemplate, Vector2.zero, Quaternion.identity, dailyBonusContent);

            dailyBonus.gameObject.name = "Day" + (i + 1);

            dailyBonus.index = i + 1;

            dailyBonus.price = dailyBonusPrices[i];

            spawnedDailyBonusItems.Add(dailyBonus);
        }
    }

    /// <summary>
    /// Finds the spawned item whose name equals the stored UsedSpinner value and shows its sprite
    /// on the skins button. This relies on the stored name matching some spawned item; if several
    /// match, the last one wins.
    /// </summary>
    private void CheckSkinsButtonImage()
    {
        var usedSpinnerName = PlayerPrefs.GetString("UsedSpinner");

        ItemInShop spinnerItem = null;

        for (var i = 0; i < spawnedSpinnerItems.Count; i++)
        {
            for (var j = 0; j < spawnedSpinnerItems[i].spinnerItems.Length; j++)
            {
                if (spawnedSpinnerItems[i].spinnerItems[j].spinnerItemData.spinnerName == usedSpinnerName)
                {
                    spinnerItem = spawnedSpinnerItems[i].spinnerItems[j];
                }
            }
        }

        skinsButtonImage.sprite = spinnerItem.spinnerItemData.spinnerSprite;
    }

    /// <summary>
    /// Same search as CheckSkinsButtonImage, keyed on UsedFont, putting the chosen font on the
    /// fonts button.
    /// </summary>
    private void CheckFontsButtonText()
    {
        var usedFontName = PlayerPrefs.GetString("UsedFont");

        ItemInShop fontItem = null;

        for (var i = 0; i < spawnedFontItems.Count; i++)
        {
            for (var j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
            {
                if (spawnedFontItems[i].fontItems[j].fontItemData.fontName == usedFontName)
                {
                    fontItem = spawnedFontItems[i].fontItems[j];
                }
            }
        }

        fontsButtonText.font = fontItem.fontItemData.fontValue;
    }

    /// <summary>
    /// Activates only the items on the current page and reinitializes every item, including hidden
    /// ones, then re-enables the exit button.
    /// </summary>
    private void CheckSkinsPanel()
    {
        for (var i = 0; i < spawnedSpinnerItems.Count; i++)
        {
            for (var j = 0; j < spawnedSpinnerItems[i].spinnerItems.Length; j++)
            {
                if (skinPanelShowingCurrentIndex != i)
                    spawnedSpinnerItems[i].spinnerItems[j].gameObject.SetActive(false);
                else
                    spawnedSpinnerItems[i].spinnerItems[j].gameObject.SetActive(true);

                spawnedSpinnerItems[i].spinnerItems[j].Initialize();
            }
        }

        skinsPanelExitButton.interactable = true;
    }

    private void CheckFontsPanel()
    {
        for (var i = 0; i < spawnedFontItems.Count; i++)
        {
            for (var j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
            {
                if (fontPanelShowingCurrentIndex != i)
                    spawnedFontItems[i].fontItems[j].gameObject.SetActive(false);
                else
                    spawnedFontItems[i].fontItems[j].gameObject.SetActive(true);

                spawnedFontItems[i].fontItems[j].Initialize();
            }
        }

        fontPanelExitButton.interactable = true;
    }

    /// <summary>
    /// Decides from whole days since LastPlayedTime whether the bonus panel shows and which day is
    /// active. It only defaults and resets CurrentDayValue and never advances it or writes a new
    /// LastPlayedTime.
    /// </summary>
    private void CheckDailyBonus()
    {
        if (PlayerPrefs.GetInt("CurrentDayValue") == 0)
            PlayerPrefs.SetInt("CurrentDayValue", 1);

        // With no stored time, DateTime.MinValue is stored instead, so the first check sees a very
        // large gap and takes the reset branch.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("LastPlayedTime")))
            PlayerPrefs.SetString("LastPlayedTime", Convert.ToString(DateTime.MinValue));

        var currentDayValue = PlayerPrefs.GetInt("CurrentDayValue");

        var lastPlayedTime = PlayerPrefs.GetString("LastPlayedTime");

        var lastTime = Convert.ToDateTime(lastPlayedTime);

        var currentTime = DateTime.Now;

        var timePassed = currentTime.Subtract(lastTime);

        // Clamps only the local copy: with 7 items and a stored value of 9, day 7 is highlighted
        // and the stored 9 is kept.
        if (currentDayValue > spawnedDailyBonusItems.Count)
            currentDayValue = spawnedDailyBonusItems.Count;

        // The same calendar gap under a full day hides the panel; exactly one whole day keeps the
        // streak; anything else, including a negative gap if the clock moved back, resets to day
        // 1.
        if (timePassed.Days == 0)
        {
            dailyBonusPanel.SetActive(false);
        }
        else if (timePassed.Days == 1)
        {
            dailyBonusPanel.SetActive(true);

            for (var i = 0; i < spawnedDailyBonusItems.Count; i++)
            {
                if (currentDayValue == i + 1)
                    spawnedDailyBonusItems[i].active = true;
                else
                    spawnedDailyBonusItems[i].active = false;

                spawnedDailyBonusItems[i].Initialize();
            }
        }
        else
        {
            dailyBonusPanel.SetActive(true);

            PlayerPrefs.SetInt("CurrentDayValue", 1);

            currentDayValue = 1;

            for (var i = 0; i < spawnedDailyBonusItems.Count; i++)
            {
                if (currentDayValue == i + 1)
                    spawnedDailyBonusItems[i].active = true;
                else
                    spawnedDailyBonusItems[i].active = false;

                spawnedDailyBonusItems[i].Initialize();
            }
        }
    }

    /// <summary>
    /// Switches LeanLocalization by enum name, then reloads the formats and rewrites the game mode
    /// text. The earn coin text only changes the next time ShowEarnCoinPanel runs.
    /// </summary>
    private void ChangeCurrentLanguage()
    {
        LeanLocalization.CurrentLanguage = currentLanguage.ToString();

        CheckLocalizationTextFormat();
        CheckGameModeText();
    }

    /// <summary>
    /// Returns the page holding the item in use, or 0 if no name matches. The k loop counts how
    /// many multiples of the page size fit at or below the item's showing index, which is integer
    /// division: page size 4 and showing index 9 pass k = 4 and 8, giving page 2. This matches the
    /// item's page when showing indices run 0, 1, 2… in sort order.
    /// </summary>
    private int FindItemPanelShowingIndex(ItemInShop.ItemType type)
    {
        var currentShowingIndex = 0;

        switch (type)
        {
            case ItemInShop.ItemType.Spinner:

                var usedSpinnerName = PlayerPrefs.GetString("UsedSpinner");

                for (var i = 0; i < spawnedSpinnerItems.Count; i++)
                {
                    for (var j = 0; j < spawnedSpinnerItems[i].spinnerItems.Length; j++)
                    {
                        var spinnerData = spawnedSpinnerItems[i].spinnerItems[j].spinnerItemData;

                        if (spinnerData.spinnerName == usedSpinnerName)
                        {
                            for (var k = skinsPanelItemCountOnView; k <= spinnerData.spinnerShowingIndex;)
                            {
                                currentShowingIndex++;

                                k = k + skinsPanelItemCountOnView;
                            }

                            break;
                        }
                    }
                }

                break;

            case ItemInShop.ItemType.Font:

                var usedFontName = PlayerPrefs.GetString("UsedFont");

                for (var i = 0; i < spawnedFontItems.Count; i++)
                {
                    for (var j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
                    {
                        var fontData = spawnedFontItems[i].fontItems[j].fontItemData;

                        if (fontData.fontName == usedFontName)
                        {
                            for (var k = fontsPanelItemCountOnView; k <= fontData.fontShowingIndex;)
                            {
                                currentShowingIndex++;

                                k = k + fontsPanelItemCountOnView;
                            }

                            break;
                        }
                    }
                }

                break;
        }

        return currentShowingIndex;
    }

    #region Call Functions

    /// <summary>
    /// Formats load first because CheckGameModeText formats with gameModeTextFormat. The daily
    /// bonus and item checks run after spawning because they walk the spawned lists.
    /// </summary>
    public void Initialize()
    {
        CheckLocalizationTextFormat();

        if (isFirstInit)
        {
            InitSkinsPanel();

            InitFontsPanel();

            InitDailyBonusPanel();

            StartCoroutine(LoadingAnimation());

            // The fetch starts only if the cached connection flag is already true;
            // ClickFreeCoinPanel can start it later.
            if (GameManager.instance.internetConnection)
                getMyGamesJSONCoroutine = StartCoroutine(GameManager.instance.GetMyGamesJSON());

            // Enum.Parse throws if the current LeanLocalization language name is not a Languages
            // member.
            currentLanguage = (Languages) Enum.Parse(typeof(Languages), LeanLocalization.CurrentLanguage);

            languageButton.image.sprite = localizationIcons[(int) currentLanguage];
        }
        else
        {
            ChangeCenterGameObjectStatus(true);
        }

        CheckDailyBonus();

        UpdateCoinText();

        CheckGameModeText();

        CheckSkinItems();

        CheckFontItems();
    }

    public void UpdateCoinText()
    {
        // Coins are read from ZPlayerPrefs, not PlayerPrefs, under the key "Coin".
        coinText.text = ZPlayerPrefs.GetInt("Coin").ToString();
    }

    public void CheckSkinItems()
    {
        for (int i = 0; i < spawnedSpinnerItems.Count; i++)
        {
            for (int j = 0; j < spawnedSpinnerItems[i].spinnerItems.Length; j++)
            {
                spawnedSpinnerItems[i].spinnerItems[j].Initialize();
            }
        }

        CheckSkinsButtonImage();
    }

    public void CheckFontItems()
    {
        for (int i = 0; i < spawnedFontItems.Count; i++)
        {
            for (int j = 0; j < spawnedFontItems[i].fontItems.Length; j++)
            {
                spawnedFontItems[i].fontItems[j].Initialize();
            }
        }

        CheckFontsButtonText();
    }

    public void ShowEarnCoinPanel(int coin)
    {
        earnCoinPanel.SetActive(true);
        // With the format "Earn {0}" and coin 50, the text becomes "Earn 50".
        earnCoinText.text = string.Format(earnCoinTextFormat, coin);
    }

    public void CheckGameModeText()
    {
        gameModeText.text = string.Format(gameModeTextFormat, GameManager.instance.currentGameMode.ToString());
    }

    /// <summary>
    /// The 2x2 texture is only a starting size. The pivot is the bottom-left corner, and if
    /// LoadImage fails the empty Sprite made just below is returned.
    /// </summary>
    public Sprite LoadNewSprite(byte[] fileData, float pixelsPerUnit = 100.0f)
    {
        // Load a PNG or JPG image from bytes to a Texture2D, assign this texture to a new sprite and return its reference
        var tx = new Texture2D(2, 2);

        var result = new Sprite();

        if (tx.LoadImage(fileData)) //..this will auto-resize the texture dimensions.
            result = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), Vector2.zero, pixelsPerUnit);

        return result;
    }

    /// <summary>
    /// Same paging display as CheckSkinsPanel, for the free coin pages filled elsewhere into
    /// spawnedFreeCoinItem.
    /// </summary>
    public void CheckFreeCoinPanel()
    {
        for (var i = 0; i < spawnedFreeCoinItem.Count; i++)
        {
            for (var j = 0; j < spawnedFreeCoinItem[i].freeCoinItem.Length; j++)
            {
                if (freeCoinPanelShowingCurrentIndex != i)
                    spawnedFreeCoinItem[i].freeCoinItem[j].gameObject.SetActive(false);
                else
                    spawnedFreeCoinItem[i].freeCoinItem[j].gameObject.SetActive(true);

                spawnedFreeCoinItem[i].freeCoinItem[j].Initialize();
            }
        }
    }

    public void CheckLocalizationTextFormat()
    {
        // The English phrase is the translation key, and each translation must keep its {0}
        // placeholder for the string.Format calls that use it.
        earnCoinTextFormat = LeanLocalization.GetTranslationText("Earn {0}");
        dailyBonusDayTextFormat = LeanLocalization.GetTranslationText("Day {0}");
        gameModeTextFormat = LeanLocalization.GetTranslationText("Game Mode : {0}");
    }

    #region Button OnClick Functions

    /// <summary>
    /// On the first press it opens the tutorial and sets FirstPlay, so later presses go through the
    /// connection check and start the game.
    /// </summary>
    public void ClickPlayButton()
    {
        if (PlayerPrefs.GetInt("FirstPlay") == 1)
        {
            StartCoroutine(ConnectionAnimation());
        }
        else
        {
            ClickTutorialButton();

            PlayerPrefs.SetInt("FirstPlay", 1);
        }
    }

    public void ClickLeaderBoardButton()
    {
        Social.ShowLeaderboardUI();
    }

    public void ClickInfoButton()
    {
        infoPanel.SetActive(true);
    }

    public void ClickGameModeLeftArrowButton()
    {
        // The wrap relies on the GameManager.GameMode ordinals: Tag is treated as the last real
        // mode and Last as the end marker.
        var index = (int) GameManager.instance.currentGameMode;

        index = index - 1;

        // Wrap from the first game mode to the last, Tag.
        if (index < 0)
            index = (int) GameManager.GameMode.Tag;

        GameManager.instance.currentGameMode = (GameManager.GameMode) index;

        CheckGameModeText();
    }

    public void ClickGameModeRightArrowButton()
    {
        var index = (int) GameManager.instance.currentGameMode;

        index = index + 1;

        // Wrap at GameMode.Last, which is no mode of its own, back to the first game mode.
        if (index >= (int) GameManager.GameMode.Last)
            index = (int) GameManager.GameMode.FFA;

        GameManager.instance.currentGameMode = (GameManager.GameMode) index;

        CheckGameModeText();
    }

    public void ClickSkinsPanel()
    {
        skinsPanel.SetActive(true);

        skinPanelShowingCurrentIndex = FindItemPanelShowingIndex(ItemInShop.ItemType.Spinner);

        CheckSkinsPanel();
    }

    public void ClickFontsPanel()
    {
        fontsPanel.SetActive(true);

        fontPanelShowingCurrentIndex = FindItemPanelShowingIndex(ItemInShop.ItemType.Font);

        CheckFontsPanel();
    }

    /// <summary>
    /// Refreshes the cached connection flag first. If the panel data is ready and a connection
    /// exists, it opens the panel on page 0 and closes the skins and fonts panels. If the data is
    /// not ready but a connection exists, it restarts the fetch and shows the notification. Without
    /// a connection, it only shows the notification.
    /// </summary>
    public void ClickFreeCoinPanel()
    {
        GameManager.instance.internetConnection = GameManager.instance.CheckInternetConnection();

        if (isFreeCoinPanelInit && GameManager.instance.internetConnection)
        {
            freeCoinPanelShowingCurrentIndex = 0;

            CheckFreeCoinPanel();

            freeCoinPanel.SetActive(true);

            skinsPanel.SetActive(false);

            fontsPanel.SetActive(false);

            videoAdsFreeCoinItem.Initialize();
        }
        else if (!isFreeCoinPanelInit && GameManager.instance.internetConnection)
        {
            // Stopping the earlier handle first means at most one fetch is held in this field.
            if (getMyGamesJSONCoroutine != null)
                StopCoroutine(getMyGamesJSONCoroutine);

            getMyGamesJSONCoroutine = StartCoroutine(GameManager.instance.GetMyGamesJSON());

            internetConnectionNotification.SetActive(true);
        }
        else
        {
            internetConnectionNotification.SetActive(true);
        }
    }

    public void ClickTutorialButton()
    {
        tutorialPanel.SetActive(true);
    }

    public void ClickExitButton(int exitTypeIndex)
    {
        // A number with no ExitType member matches no case and does nothing.
        switch ((ExitType) exitTypeIndex)
        {
            case ExitType.InternetConnectionNotification:
                internetConnectionNotification.SetActive(false);
                ChangeCenterGameObjectStatus(true);
                break;

            case ExitType.SkinsPanel:
                skinsPanel.SetActive(false);
                break;

            case ExitType.FreeCoinPanel:
                freeCoinPanel.SetActive(false);
                break;

            case ExitType.InfoPanel:
                infoPanel.SetActive(false);
                break;

            case ExitType.EarnCoinPanel:
                earnCoinPanel.SetActive(false);
                break;

            case ExitType.FontsPanel:
                fontsPanel.SetActive(false);
                break;

            case ExitType.TutorialPanel:
                tutorialPanel.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Only -1 and 1 move the page, and only within 0 to Count - 1; any other value is ignored.
    /// </summary>
    public void ClickSkinsPanelArrow(int direction)
    {
        if (direction == -1 && skinPanelShowingCurrentIndex > 0)
        {
            skinPanelShowingCurrentIndex--;

            CheckSkinsPanel();
        }
        else if (direction == 1 && skinPanelShowingCurrentIndex < spawnedSpinnerItems.Count - 1)
        {
            skinPanelShowingCurrentIndex++;

            CheckSkinsPanel();
        }
    }

    public void ClickFontsPanelArrow(int direction)
    {
        if (direction == -1 && fontPanelShowingCurrentIndex > 0)
        {
            fontPanelShowingCurrentIndex--;

            CheckFontsPanel();
        }
        else if (direction == 1 && fontPanelShowingCurrentIndex < spawnedFontItems.Count - 1)
        {
            fontPanelShowingCurrentIndex++;

            CheckFontsPanel();
        }
    }

    public void ClickFreeCoinPanelArrow(int direction)
    {
        if (direction == -1 && freeCoinPanelShowingCurrentIndex > 0)
        {
            freeCoinPanelShowingCurrentIndex--;

            CheckFreeCoinPanel();
        }
        else if (direction == 1 && freeCoinPanelShowingCurrentIndex < spawnedFreeCoinItem.Count - 1)
        {
            freeCoinPanelShowingCurrentIndex++;

            CheckFreeCoinPanel();
        }
    }

    public void ClickRateStarButton(bool goStore)
    {
        if (goStore)
        {
            // Both branches close the panel; the difference is that this one first opens the store
            // page from GameManager.androidURL.
            Application.OpenURL(GameManager.instance.androidURL);

            rateUsPanel.SetActive(false);
        }
        else
        {
            rateUsPanel.SetActive(false);
        }

        // PopupRated is set whether or not the store was opened.
        PlayerPrefs.SetInt("PopupRated", 1);
    }

    /// <summary>
    /// Cycles English through Portuguese in enum order and wraps back to English, then updates the
    /// icon and applies the language.
    /// </summary>
    public void ClickLanguageButton()
    {
        if (currentLanguage < Languages.Portuguese)
            currentLanguage++;
        else
            currentLanguage = Languages.English;

        languageButton.image.sprite = localizationIcons[(int) currentLanguage];

        ChangeCurrentLanguage();
    }

    #endregion

    #endregion
}

/// <summary>
/// One page of skin items, sized by skinsPanelItemCountOnView except possibly the last.
/// </summary>
[Serializable]
public class SkinsPanelContentData
{
    public ItemInShop[] spinnerItems;
}

[Serializable]
public class FontsPanelContentData
{
    public ItemInShop[] fontItems;
}

/// <summary>
/// One page of free coin items, as read by CheckFreeCoinPanel.
/// </summary>
[Serializable]
public class FreeCoinPanelContentData
{
    public FreeCoinItem[] freeCoinItem;
}

/// <summary>
/// Serializable record; the only use shown in this class is the type of spawnedMyGamesData.
/// </summary>
[Serializable]
public class MyGamesData
{
    public string Name;
    public int IndexNo;
    public int Price;
    public string IconUrl;
    public string FileName;
    public string AndroidMarketUrl;
    public string AppleId;
    public int Visible;
    public int AppleCoin;
}
