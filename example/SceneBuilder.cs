/*
 * Creates the whole game world in code before the first frame: a canvas holding the menu and
 * in-game interfaces, six spinners with the human first, the managers, four walls and two cameras.
 * Each manager's fields are set by name through Wire, the way a loaded scene would fill them, so
 * field names and value types must match the scripts' declarations. Buttons are made by Tap and
 * Bind with a persistent call naming a target, method and argument, which is what Commands reads
 * to press them. The interface is built before the spinners, and the spinners before GameManager,
 * which receives their list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene and prefabs would hold, with every serialized field wired.
/// There is no art: sprites, meshes and fonts are blank placeholders that carry a name.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Layers become masks by shifting, so the player mask is 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int PlayerLayer = 8;

    /// <summary>
    /// Food and XP food share one mask, (1 &lt;&lt; 9) | (1 &lt;&lt; 10) = 512 + 1024 = 1536, given
    /// to GameManager and to each spinner.
    /// </summary>
    public const int FoodLayer = 9;

    public const int XpFoodLayer = 10;

    #region Build

    /// <summary>
    /// Builds the scene; the engine's first frame starts it.
    /// </summary>
    public static void Build(string myGamesUrl)
    {
        // Root of the interface, with no parent; Show in Commands starts from an object of this
        // name.
        var canvas = Node("Canvas", null);
        BuildMenu(canvas.transform);
        BuildInGameUI(canvas.transform);

        var players = new List<PlayerController>();
        // The human spinner goes first and carries no AiController. GameManager.Start gives
        // playerIndex by list order and makes every spinner other than playerInGame an AI, reading
        // its AiController, so each of the five others must have one.
        var human = Spinner("Player", false);
        players.Add(human);
        for (var i = 1; i <= 5; i++)
            players.Add(Spinner("AI" + i, true));

        // The arena spans -20 to 20 on x and on z. A tagModeColorCount of 4 gives six spinners the
        // tag colours 0, 1, 2, 3, 0, 1 when GameManager deals them by index.
        Wire(new GameObject("GameManager").AddComponent<GameManager>(),
            "xpFoodLayerMask", (LayerMask) ((1 << FoodLayer) | (1 << XpFoodLayer)),
            "playerLayerMask", (LayerMask) (1 << PlayerLayer),
            "areaRangeX", new[] { -20f, 20f },
            "areaRangeY", new[] { -20f, 20f },
            "inGameFoodMaterials", Materials("Food", new Color(1, 0.8f, 0), new Color(0, 0.9f, 0.9f), new Color(1, 0.4f, 0.7f)),
            "inGamePlayerMaterials", Materials("Player", new Color(1, 0.5f, 0), new Color(0.2f, 0.8f, 0.2f), new Color(0.9f, 0.9f, 0.2f), new Color(0.6f, 0.3f, 1)),
            "teamModeBlueColor", new Color(0.2f, 0.4f, 1),
            "teamModeRedColor", new Color(1, 0.2f, 0.2f),
            "tagModeBlueColor", new Color(0.2f, 0.4f, 1),
            "tagModeRedColor", new Color(1, 0.2f, 0.2f),
            "tagModeGreenColor", new Color(0.2f, 0.9f, 0.3f),
            "tagModePurpleColor", new Color(0.6f, 0.3f, 1),
            "playerList", players,
            "playerInGame", human,
            "tagModeColorCount", 4,
            "aiNames", new[] { "Blade", "Vortex", "Comet", "Nova", "Zephyr", "Orbit", "Rex", "Luna" },
            "androidURL", "https://play.google.com/store/apps/details?id=com.studio.spinners",
            "myGamesURL", myGamesUrl);

        // Food, XP food and portals are each made once as a prefab. The portal keeps layer 0,
        // outside the food mask built from layers 9 and 10.
        Wire(new GameObject("FarmManager").AddComponent<FarmManager>(),
            "foodPrefab", Pickup("Food", "Food", FoodLayer, 0.3f).gameObject,
            "xpFoodPrefab", XpFoodPrefab(),
            "portalPrefab", Pickup("Portal", "Portal", 0, 0.8f).gameObject,
            "foodCount", 60,
            "xpFoodCount", 10,
            "portalCount", 3);

        // These two get no wired fields.
        new GameObject("UpdateManager").AddComponent<UpdateManager>();
        new GameObject("AdsManager").AddComponent<AdsManager>();

        // Each wall is 3 thick and centred at ±21.5, so its inner face lies at 20, the arena's
        // edge. It is 47 long, reaching 23.5 each way, so the corners overlap.
        Wall(new Vector3(0, 0, 21.5f), new Vector3(47, 2, 3));
        Wall(new Vector3(0, 0, -21.5f), new Vector3(47, 2, 3));
        Wall(new Vector3(21.5f, 0, 0), new Vector3(3, 2, 47));
        Wall(new Vector3(-21.5f, 0, 0), new Vector3(3, 2, 47));

        // Both cameras follow the human's spinner; the follow camera starts 10 above the origin.
        new GameObject("Main Camera", typeof(Camera)).AddComponent<SmoothFollow>().target = human.transform;
        var followCamera = new GameObject("Follow Camera", typeof(Camera)).AddComponent<FollowCamera>();
        followCamera.target = human.transform;
        followCamera.transform.position = new Vector3(0, 10, 0);
        followCamera.followSpeed = 5;
    }

    private static void BuildMenu(Transform canvas)
    {
        var menu = Node("Menu", canvas).AddComponent<MenuUIManager>();
        var root = menu.transform;

        var coinText = Label("CoinText", root, "0");
        var loading = Label("LoadingText", root, "Loading...").gameObject;
        // ConnectionText and the centre objects below start hidden and are handed to the menu
        // through connectionText and centerGameObjects.
        var connection = Label("ConnectionText", root, "Connecting...").gameObject;
        connection.SetActive(false);

        var play = Tap("PlayButton", root, "Play", menu, "ClickPlayButton").gameObject;
        var gameMode = Node("GameMode", root);
        var gameModeText = Label("GameModeText", gameMode.transform, "");
        Tap("LeftArrow", gameMode.transform, "<", menu, "ClickGameModeLeftArrowButton");
        Tap("RightArrow", gameMode.transform, ">", menu, "ClickGameModeRightArrowButton");
        var nameInput = Node("NameInput", root).AddComponent<InputField>();
        nameInput.text = "Player";
        // A null text gives the button no Text child, so the skins and language buttons show only
        // their image.
        var skinsButton = Tap("SkinsButton", root, null, menu, "ClickSkinsPanel");
        var fontsButton = Tap("FontsButton", root, "Fonts", menu, "ClickFontsPanel");
        var languageButton = Tap("LanguageButton", root, null, menu, "ClickLanguageButton");
        var freeCoinButton = Tap("FreeCoinButton", root, "Free Coins", menu, "ClickFreeCoinPanel");
        var leaderBoardButton = Tap("LeaderBoardButton", root, "Leaderboard", menu, "ClickLeaderBoardButton");
        var infoButton = Tap("InfoButton", root, "Info", menu, "ClickInfoButton");
        var centerObjects = new[]
        {
            play, gameMode, nameInput.gameObject, skinsButton.gameObject, fontsButton.gameObject,
            languageButton.gameObject, freeCoinButton.gameObject, leaderBoardButton.gameObject, infoButton.gameObject
        };
        foreach (var obj in centerObjects)
            obj.SetActive(false);

        var skinsPanel = Panel("SkinsPanel", root, null);
        var fontsPanel = Panel("FontsPanel", root, null);
        var freeCoinPanel = Panel("FreeCoinPanel", root, null);
        var dailyBonusPanel = Panel("DailyBonusPanel", root, null);
        var earnCoinPanel = Panel("EarnCoinPanel", root, null);
        var rateUsPanel = Panel("RateUsPanel", root, "Do you like the game? Rate us!");
        var infoPanel = Panel("InfoPanel", root, "Eat food to grow, bump smaller spinners, keep away from bigger ones.");
        var tutorialPanel = Panel("TutorialPanel", root, "Drag the joystick to steer your spinner.");
        var connectionNotification = Panel("InternetConnectionNotification", root, "No internet connection!");
        Tap("TutorialButton", infoPanel.transform, "How to play", menu, "ClickTutorialButton");
        Tap("YesButton", rateUsPanel.transform, "Rate", menu, "ClickRateStarButton", "true");
        Tap("NoButton", rateUsPanel.transform, "Later", menu, "ClickRateStarButton", "false");
        // Each exit button's argument is its panel's position here, from "0" for the connection
        // notification to "6" for the tutorial. The wiring below picks exitButtons by
        // MenuUIManager.ExitType, so this order and that enum must agree.
        var exitPanels = new[] { connectionNotification, skinsPanel, freeCoinPanel, infoPanel, earnCoinPanel, fontsPanel, tutorialPanel };
        var exitButtons = exitPanels.Select((panel, i) => Tap("ExitButton", panel.transform, "X", menu, "ClickExitButton", i.ToString())).ToArray();
        var pagedPanels = new[]
        {
            (skinsPanel, "ClickSkinsPanelArrow"), (fontsPanel, "ClickFontsPanelArrow"), (freeCoinPanel, "ClickFreeCoinPanelArrow")
        };
        // Each paged panel gets two arrows that call the same method with "-1" and "1".
        foreach (var (panel, arrows) in pagedPanels)
        {
            Tap("LeftArrow", panel.transform, "<", menu, arrows, "-1");
            Tap("RightArrow", panel.transform, ">", menu, arrows, "1");
        }

        // Showing index, not array order, decides the first item: GameManager.Start gives away the
        // lowest, which is Classic here and Arial among the fonts.
        var spinners = new[]
        {
            SpinnerData("Classic", 0, 0), SpinnerData("Flame", 2, 250), SpinnerData("Star", 1, 100),
            SpinnerData("Gold", 4, 1000), SpinnerData("Ice", 3, 500)
        };
        var fonts = new[] { FontData("Arial", 0, 0), FontData("Mono", 2, 300), FontData("Comic", 1, 150), FontData("Serif", 3, 600) };

        // The Content nodes and labels created inside this call are made as its arguments are
        // evaluated, left to right, under the panels they name. localizationIcons holds one sprite
        // per Languages value below Max, named after the value with "Icon" added.
        Wire(menu,
            "skinsPanelItemCountOnView", 3,
            "fontsPanelItemCountOnView", 2,
            "spinnerItemTemplate", ShopItemTemplate("SpinnerItem", ItemInShop.ItemType.Spinner),
            "fontItemTemplate", ShopItemTemplate("FontItem", ItemInShop.ItemType.Font),
            "dailyBonusItemTemplate", DailyBonusItemTemplate(),
            "skinsPanelContent", Node("Content", skinsPanel.transform).transform,
            "fontsPanelContent", Node("Content", fontsPanel.transform).transform,
            "dailyBonusContent", Node("Content", dailyBonusPanel.transform).transform,
            "coinText", coinText,
            "earnCoinText", Label("Text", earnCoinPanel.transform, ""),
            "gameModeText", gameModeText,
            "skinsPanel", skinsPanel,
            "fontsPanel", fontsPanel,
            "infoPanel", infoPanel,
            "earnCoinPanel", earnCoinPanel,
            "tutorialPanel", tutorialPanel,
            "internetConnectionNotification", connectionNotification,
            "loadingText", loading,
            "connectionText", connection,
            "centerGameObjects", centerObjects,
            "dailyBonusPrices", new[] { 25, 50, 75, 100, 150, 200, 300 },
            "localizationIcons", Enumerable.Range(0, (int) MenuUIManager.Languages.Max)
                .Select(i => new Sprite { name = ((MenuUIManager.Languages) i) + "Icon" }).ToArray(),
            "languageButton", languageButton,
            "freeCoinPanelItemCountOnView", 2,
            "freeCoinPanelContent", Node("Content", freeCoinPanel.transform).transform,
            "freeCoinButtons", new[] { freeCoinButton },
            "videoAdsAvailableColor", Color.green,
            "videoAdsNotAvailableColor", new Color(0.5f, 0.5f, 0.5f),
            "videoAdsPrice", 50,
            "spinnerItemDatas", spinners,
            "fontItemDatas", fonts,
            "nameInputField", nameInput,
            "skinsPanelExitButton", exitButtons[(int) MenuUIManager.ExitType.SkinsPanel],
            "fontPanelExitButton", exitButtons[(int) MenuUIManager.ExitType.FontsPanel],
            "skinsButtonImage", skinsButton.image,
            "fontsButtonText", fontsButton.GetComponentInChildren<Text>(),
            "freeCoinItemTemplate", FreeCoinItemTemplate(),
            "videoAdsSprite", new Sprite { name = "VideoAdsIcon" },
            "freeCoinPanel", freeCoinPanel,
            "dailyBonusPanel", dailyBonusPanel,
            "rateUsPanel", rateUsPanel);
    }

    private static void BuildInGameUI(Transform canvas)
    {
        // The in-game interface sits beside the menu under the canvas, and GameManager switches
        // between the two.
        var inGame = Node("InGame", canvas).AddComponent<InGameUIManager>();
        var root = inGame.transform;

        var scoreBoard = Node("ScoreBoard", root).transform;
        // Four score bars, each an image with a Text child. scoreBarCount is taken from this
        // array, so the two stay equal.
        var bars = Enumerable.Range(1, 4).Select(i => Picture("ScoreBar" + i, scoreBoard)).ToArray();
        var barTexts = bars.Select(bar => Label("Text", bar.transform, "")).ToArray();

        Tap("PauseButton", root, "||", inGame, "ClickPauseButton");
        var exitPanel = Panel("ExitPanel", root, "Leave the game?");
        // Yes and No call the same method with "true" and "false", which Commands converts to a
        // bool.
        Tap("YesButton", exitPanel.transform, "Yes", inGame, "ClickExitPanelAnswer", "true");
        Tap("NoButton", exitPanel.transform, "No", inGame, "ClickExitPanelAnswer", "false");
        var statistics = Panel("PlayerStatisticPanel", root, null).transform;
        Tap("ExitButton", statistics, "Menu", inGame, "ClickPlayerStatisticPanelExitButton");
        // Hidden at start; its Text is added below, during the wiring.
        var videoAdsButton = Tap("VideoAdsButton", statistics, null, inGame, "ClickPlayerStatisticPanelVideoAdsButton").gameObject;
        videoAdsButton.SetActive(false);

        var notification = Picture("CustomNotification", root);
        notification.gameObject.SetActive(false);

        var joystick = Node("Joystick", root).AddComponent<VirtualJoystick>();
        // The joystick sits at (200, 200) with a 200-wide background and an 80-wide knob. The
        // background is half transparent, the knob opaque, and invisible means alpha 0.
        joystick.transform.position = new Vector3(200, 200);
        joystick.joystickBGImage = Picture("Background", joystick.transform);
        joystick.joystickBGImage.rectTransform.sizeDelta = new Vector2(200, 200);
        joystick.joystickImage = Picture("Knob", joystick.joystickBGImage.transform);
        joystick.joystickImage.rectTransform.sizeDelta = new Vector2(80, 80);
        joystick.bgVisible = new Color(1, 1, 1, 0.5f);
        joystick.joystickVisible = Color.white;
        joystick.invisible = new Color(1, 1, 1, 0);

        Wire(inGame,
            "scoreBoardTextFormat", "{0} : {1}",
            "playerStatisticPanelVideoAdsCoinTextFormat", "+{0}",
            "scoreBarCount", bars.Length,
            "scoreBarBackgrounds", bars,
            "scoreBarTexts", barTexts,
            "exitPanel", exitPanel,
            "playerStatisticPanel", statistics.gameObject,
            "playerStatisticPanelVideoAdsButton", videoAdsButton,
            "customNotification", notification,
            "customNotificationText", Label("Text", notification.transform, ""),
            "playerStatisticPanelScoreText", Label("MaxScoreText", statistics, ""),
            "playerStatisticPanelTotalKillsText", Label("TotalKillsText", statistics, ""),
            "playerStatisticPanelTimeAliveText", Label("TimeAliveText", statistics, ""),
            "playerStatisticPanelEarnedCoinText", Label("EarnedCoinText", statistics, ""),
            "playerStatisticPanelVideoAdsCoinText", Label("Text", videoAdsButton.transform, ""),
            "moveJoystick", joystick,
            "scoreBoardDefaultColor", new Color(0, 0, 0, 0.5f),
            "scoreBoardRedColor", new Color(1, 0.2f, 0.2f),
            "scoreBoardBlueColor", new Color(0.2f, 0.4f, 1),
            "scoreBoardGreenColor", new Color(0.2f, 0.9f, 0.3f),
            "scoreBoardPurpleColor", new Color(0.6f, 0.3f, 1));
    }

    #endregion

    #region Prefabs And Data

    private static ItemInShop ShopItemTemplate(string name, ItemInShop.ItemType type)
    {
        var item = ItemTemplate<ItemInShop>(name);
        var buyButton = Tap("BuyButton", item.transform, null, item, "ClickBuyButton");

        item.itemType = type;
        item.spinnerItemData = new SpinnerItemData();
        item.fontItemData = new FontItemData();
        // Only spinner items get an image and only font items a sample text; the other field stays
        // unset.
        if (type == ItemInShop.ItemType.Spinner)
            item.spinnerImage = Picture("SpinnerImage", item.transform);
        else
            item.fontText = Label("FontText", item.transform, "Abc");
        // The price label is a child of the buy button, not of the item.
        item.coinText = Label("CoinText", buyButton.transform, "");
        item.numberText = Label("NumberText", item.transform, "");
        item.lockImage = Picture("Lock", item.transform);
        item.buyButton = buyButton;
        // The item's own root button, the whole card, calls ClickItemButton.
        item.backgroundButton = Bind(item.GetComponent<Button>(), item, "ClickItemButton");
        item.buyDefaultColor = Color.white;
        item.buyErrorColor = new Color(1, 0, 0);
        return item;
    }

    private static DailyBonusItem DailyBonusItemTemplate()
    {
        var item = ItemTemplate<DailyBonusItem>("DailyBonusItem");
        item.dayHeaderText = Label("DayText", item.transform, "");
        item.coinText = Label("CoinText", item.transform, "");
        item.collectButton = Tap("CollectButton", item.transform, "Collect", item, "ClickCollectButton");
        return item;
    }

    private static FreeCoinItem FreeCoinItemTemplate()
    {
        var item = ItemTemplate<FreeCoinItem>("FreeCoinItem");
        item.itemImage = Picture("Icon", item.transform);
        item.itemNameText = Label("NameText", item.transform, "");
        item.priceButton = Tap("PriceButton", item.transform, null, item, "ClickPriceButton");
        item.coinText = Label("CoinText", item.priceButton.transform, "");
        // Same layout as the shop items: the root button is the background, and the price button
        // is a child holding the coin label.
        item.backgroundButton = Bind(item.GetComponent<Button>(), item, "ClickBackgroundButton");
        return item;
    }

    /// <summary>
    /// A prefab of the menu: an image with a button on it and the item's script.
    /// </summary>
    private static T ItemTemplate<T>(string name) where T : Component
    {
        var template = GameObject.CreatePrefab(name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(T));
        template.GetComponent<Button>().image = template.GetComponent<Image>();
        return template.GetComponent<T>();
    }

    private static SpinnerItemData SpinnerData(string name, int showingIndex, int price)
    {
        // Each skin's sprite and mesh are empty objects named after it, such as "FlameSprite" and
        // "FlameMesh". Show prints the mesh name for the human's spinner.
        return new SpinnerItemData
        {
            spinnerName = name, spinnerShowingIndex = showingIndex, spinnerPrice = price,
            spinnerSprite = new Sprite { name = name + "Sprite" }, spinnerMesh = new Mesh { name = name + "Mesh" }
        };
    }

    private static FontItemData FontData(string name, int showingIndex, int price)
    {
        // The font gets a name built the same way, such as "MonoFont", which Show prints after
        // each label.
        return new FontItemData
        {
            fontName = name, fontShowingIndex = showingIndex, fontPrice = price, fontValue = new Font(name + "Font")
        };
    }

    private static List<Material> Materials(string name, params Color[] colors)
    {
        // Names count from 0, so Materials("Food", three colours) gives Food0, Food1 and Food2.
        return colors.Select((color, i) => new Material { name = name + i, color = color }).ToList();
    }

    private static PlayerController Spinner(string name, bool ai)
    {
        // Tagged Player on layer 8, inside the player mask that GameManager gets.
        var spinner = new GameObject(name, typeof(Rigidbody), typeof(SphereCollider)) { tag = "Player", layer = PlayerLayer };
        var player = spinner.AddComponent<PlayerController>();
        if (ai)
            spinner.AddComponent<AiController>();

        // Spinners get a drag of 2; XP food uses 3.
        spinner.GetComponent<Rigidbody>().drag = 2;
        // Renderer, Score and NickName are plain child objects without a RectTransform, since they
        // live in the world and not on the canvas.
        var renderer = Node("Renderer", spinner.transform, false);

        Wire(player,
            "foodLayerMask", (LayerMask) ((1 << FoodLayer) | (1 << XpFoodLayer)),
            "defaultPlayerSize", Vector3.one,
            "rb", spinner.GetComponent<Rigidbody>(),
            "fallingXpFoodCount", 5,
            "thisCollider", spinner.GetComponent<SphereCollider>(),
            "scoreTextMesh", Node("Score", spinner.transform, false).AddComponent<TextMesh>(),
            "startMovementSpeed", 12f,
            "startRotationSpeed", 200f,
            "minMovementSpeed", 5f,
            "startMagnetRadius", 1.5f,
            "maxMagnetRadius", 4f,
            "playerRenderer", renderer.AddComponent<MeshRenderer>(),
            "playerMeshFilter", renderer.AddComponent<MeshFilter>(),
            "nickNameTextMesh", Node("NickName", spinner.transform, false).AddComponent<TextMesh>());
        // A new material named Spinner, set after Wire so the renderer exists.
        player.playerRenderer.material = new Material { name = "Spinner" };
        return player;
    }

    /// <summary>
    /// A prefab with a trigger sphere and a renderer child: food, XP food or a portal.
    /// </summary>
    private static SphereCollider Pickup(string name, string tag, int layer, float radius, params Type[] components)
    {
        // The sphere collider goes first in the component list, so every pickup has one whatever
        // extra components are asked for.
        var pickup = GameObject.CreatePrefab(name, components.Prepend(typeof(SphereCollider)).ToArray());
        pickup.tag = tag;
        pickup.layer = layer;
        var collider = pickup.GetComponent<SphereCollider>();
        // A trigger, so spinners pass through pickups instead of bouncing off them.
        collider.isTrigger = true;
        collider.radius = radius;
        var renderer = Node("Mesh", pickup.transform, false);
        renderer.AddComponent<MeshRenderer>();
        renderer.AddComponent<MeshFilter>();
        return collider;
    }

    private static XpFood XpFoodPrefab()
    {
        // XP food is the only pickup with a Rigidbody and a script; both of them, and the
        // collider, are wired by hand.
        var collider = Pickup("XpFood", "XpFood", XpFoodLayer, 0.3f, typeof(Rigidbody), typeof(XpFood));
        var xpFood = collider.GetComponent<XpFood>();
        xpFood.rb = collider.GetComponent<Rigidbody>();
        xpFood.rb.drag = 3;
        xpFood.thisCollider = collider;
        return xpFood;
    }

    private static void Wall(Vector3 position, Vector3 size)
    {
        // Tagged Block, with a box collider but no renderer.
        var wall = new GameObject("Wall") { tag = "Block" };
        wall.transform.position = position;
        wall.AddComponent<BoxCollider>().size = size;
    }

    #endregion

    #region Helpers

    private static GameObject Node(string name, Transform parent, bool ui = true)
    {
        // Interface nodes get a RectTransform; world nodes (ui false) get only the usual
        // Transform.
        var obj = new GameObject(name, ui ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
        // Passing false keeps the node's local position, rotation and scale instead of preserving
        // its world placement; a null parent leaves it at the root.
        obj.transform.SetParent(parent, false);
        return obj;
    }

    /// <summary>
    /// A panel, hidden until the scripts open it, with its text when it has one.
    /// </summary>
    private static GameObject Panel(string name, Transform parent, string text)
    {
        // Panels are images too, so Show lists their sprite when one is set; the text child is
        // always named Text.
        var panel = Picture(name, parent).gameObject;
        if (text != null)
            Label("Text", panel.transform, text);
        // Hidden last, after its children are added.
        panel.SetActive(false);
        return panel;
    }

    private static Image Picture(string name, Transform parent)
    {
        return Node(name, parent).AddComponent<Image>();
    }

    private static Text Label(string name, Transform parent, string text)
    {
        var label = Node(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button whose click calls the method of the target with the argument, as the scene's On
    /// Click list binds it.
    /// </summary>
    private static Button Tap(string name, Transform parent, string text, Component target, string methodName,
        string argument = null)
    {
        var image = Picture(name, parent);
        var button = image.gameObject.AddComponent<Button>();
        // The button's image is the image on the same object, and its label, when given, is a
        // child named Text.
        button.image = image;
        if (text != null)
            Label("Text", button.transform, text);
        return Bind(button, target, methodName, argument);
    }

    private static Button Bind(Button button, Component target, string methodName, string argument = null)
    {
        // Replaces whatever was bound before: a button holds one call, whose target, method name
        // and argument Commands.Tap reads to find and invoke the method.
        button.onClick = new PersistentCall { target = target, methodName = methodName, argument = argument };
        return button;
    }

    /// <summary>
    /// Sets serialized fields by name, private ones too, as the engine does when it loads a scene.
    /// </summary>
    private static void Wire(Component target, params object[] namesAndValues)
    {
        // Names sit at even positions with their values right after them, as in "foodCount", 60. A
        // name the target's type doesn't declare makes GetField return null, and SetValue then
        // throws, stopping the build.
        for (var i = 0; i < namesAndValues.Length; i += 2)
        {
            // Looked up on the runtime type, public and private instance fields alike.
            var field = target.GetType().GetField((string) namesAndValues[i],
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, namesAndValues[i + 1]);
        }
    }

    #endregion
}
