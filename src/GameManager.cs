/*
 * Runs the game's flow between the menu and rounds and keeps the values the other scripts read.
 * The first instance constructed becomes instance. Start then numbers the spinners, makes every
 * one but the human an AI, gives a first-run skin and font, hides the round and opens the menu.
 * StartGame sets up a round in a fixed order: interface, colours, the human's skin and font, food,
 * spinners, then the update manager. EndGame pays coins and stops the spinners, and the
 * GetMyGamesJSON coroutine fills the free-coin panel's pages from a downloaded list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The start of the game: joins the spinners, opens the menu, starts and ends rounds, and holds the
/// settings and rules that the other scripts share.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum GameMode
    {
        FFA,
        Teams,
        Tag,
        Last
    }

    public enum GameState
    {
        Menu,
        Game
    }

    #region Variables

    public static GameManager instance;

    /// <summary>
    /// Lets the first StartGame keep the portals where they are; every later round moves them.
    /// </summary>
    private bool isFirstGame = true;

    [Header("Game")] public GameMode currentGameMode;

    /// <summary>
    /// Last is no playable mode, so the first StartGame always counts as a change and deals
    /// colours.
    /// </summary>
    public GameMode lastGameMode = GameMode.Last;

    public GameState currentGameState;

    public LayerMask xpFoodLayerMask;

    public LayerMask playerLayerMask;

    /// <summary>
    /// Min and max of the arena's x, and of its z.
    /// </summary>
    public float[] areaRangeX;

    public float[] areaRangeY;

    [Header("Colors")] public List<Material> inGameFoodMaterials;

    public List<Material> inGamePlayerMaterials;

    public Color teamModeBlueColor;

    public Color teamModeRedColor;

    public Color tagModeBlueColor;

    public Color tagModeRedColor;

    public Color tagModeGreenColor;

    public Color tagModePurpleColor;

    [Header("Players")] public List<PlayerController> playerList;

    public PlayerController playerInGame;

    public int playerCount;

    public int tagModeColorCount;

    public string[] aiNames;

    [Header("Other")] public bool internetConnection;

    public string androidURL;

    public string myGamesURL;

    #endregion

    /// <summary>
    /// Set when the component is added, before any Start, and kept by the first instance: a later
    /// one doesn't replace it.
    /// </summary>
    public GameManager()
    {
        if (instance == null)
            instance = this;
    }

    private void Start()
    {
        // playerIndex is the list position. Every entry other than playerInGame becomes an AI and
        // must carry an AiController, which is pointed back at its spinner.
        for (var i = 0; i < playerList.Count; i++)
        {
            playerList[i].playerIndex = i;

            if (playerList[i] != playerInGame)
            {
                playerList[i].playerType = PlayerController.PlayerType.AI;
                playerList[i].aiController = playerList[i].GetComponent<AiController>();
                playerList[i].aiController.playerController = playerList[i];
            }
        }

        playerCount = playerList.Count;

        // On the first run the first spinner and font of the shops are given, so one is in use.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("UsedSpinner")))
        {
            // The lowest showing index wins, not the first in the array.
            var firstSpinner = MenuUIManager.instance.spinnerItemDatas.OrderBy(spinner => spinner.spinnerShowingIndex)
                .First();
            PlayerPrefs.SetInt(firstSpinner.spinnerName, 1);
            PlayerPrefs.SetString("UsedSpinner", firstSpinner.spinnerName);
        }

        if (string.IsNullOrEmpty(PlayerPrefs.GetString("UsedFont")))
        {
            var firstFont = MenuUIManager.instance.fontItemDatas.OrderBy(font => font.fontShowingIndex).First();
            PlayerPrefs.SetInt(firstFont.fontName, 1);
            PlayerPrefs.SetString("UsedFont", firstFont.fontName);
        }

        internetConnection = CheckInternetConnection();

        // The interface and spinners are hidden before the state becomes Menu, and the menu
        // initialises last.
        InGameUIManager.instance.gameObject.SetActive(false);

        for (var i = 0; i < playerList.Count; i++)
            playerList[i].gameObject.SetActive(false);

        currentGameState = GameState.Menu;

        MenuUIManager.instance.Initialize();
    }

    #region Call Functions

    public bool CheckInternetConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void StartGame()
    {
        currentGameState = GameState.Game;

        MenuUIManager.instance.gameObject.SetActive(false);

        InGameUIManager.instance.gameObject.SetActive(true);
        InGameUIManager.instance.Initialize();
        InGameUIManager.instance.InitScoreBoard();

        // Colours are dealt again only when the mode changed, or after a Tag round was won.
        if (currentGameMode != lastGameMode)
        {
            for (var i = 0; i < playerList.Count; i++)
            {
                switch (currentGameMode)
                {
                    case GameMode.Teams:
                        // Teams alternates by index, 0, 1, 0, 1, so six spinners make three a
                        // side.
                        playerList[i].currentTeamModeColor = (PlayerController.TeamModeColor) (i % 2);
                        break;

                    case GameMode.Tag:
                        // Tag deals colours in rotation: with 4 colours and six spinners, 0, 1, 2,
                        // 3, 0, 1.
                        playerList[i].temporaryTagModeColor =
                            (PlayerController.TagModeColor) (i % tagModeColorCount);
                        break;
                }
            }

            lastGameMode = currentGameMode;
        }

        var usedSpinnerName = PlayerPrefs.GetString("UsedSpinner");
        // First throws if the saved name is missing from the shop data; Start seeds both names on
        // the first run.
        playerInGame.playerMeshFilter.mesh = MenuUIManager.instance.spinnerItemDatas
            .First(spinner => spinner.spinnerName == usedSpinnerName).spinnerMesh;

        var usedFontName = PlayerPrefs.GetString("UsedFont");
        playerInGame.nickNameTextMesh.font = MenuUIManager.instance.fontItemDatas
            .First(font => font.fontName == usedFontName).fontValue;

        // Food is set up before the portals move and before the spinners start.
        FarmManager.instance.Initialize();

        if (isFirstGame)
            isFirstGame = false;
        else
            FarmManager.instance.ChangePortalPositions();

        // Each spinner is shown before Initialize runs on it.
        for (var i = 0; i < playerList.Count; i++)
        {
            playerList[i].gameObject.SetActive(true);
            playerList[i].Initialize();
        }

        // The update manager is initialised last, after every spinner.
        UpdateManager.instance.Initialize();
    }

    /// <summary>
    /// A spinner without a shield loses a tenth of the other's score before the hit. Each one that
    /// lost anything takes the damage, with its score before the hit.
    /// </summary>
    public void CollisionBetweenPlayers(PlayerController firstPlayer, PlayerController secondPlayer)
    {
        // Both scores are saved first. At 200 and 50 with no shields, the first loses 5 and the
        // second 20, ending at 195 and 30; the saved value keeps the second loss from using 195.
        var firstLastScore = firstPlayer.currentScore;
        var secondLastScore = secondPlayer.currentScore;

        if (!firstPlayer.isHaveShield)
            firstPlayer.currentScore -= Mathf.RoundToInt(secondLastScore * 0.1f);

        if (!secondPlayer.isHaveShield)
            secondPlayer.currentScore -= Mathf.RoundToInt(firstLastScore * 0.1f);

        // Damage is taken only on a real loss: against a score of 4 the tenth rounds to 0, and a
        // shielded spinner loses nothing.
        if (firstPlayer.currentScore < firstLastScore)
            firstPlayer.TakingDamage(firstLastScore, secondPlayer);

        if (secondPlayer.currentScore < secondLastScore)
            secondPlayer.TakingDamage(secondLastScore, firstPlayer);
    }

    public void SetRandomAiInfo(PlayerController aiPlayer, int score)
    {
        aiPlayer.name = aiNames[Random.Range(0, aiNames.Length)];
        // Unity's integer Random.Range excludes its maximum, so score + 1 makes score itself
        // possible. Names may repeat among AIs.
        aiPlayer.currentScore = Random.Range(0, score + 1);
        aiPlayer.CheckInfo();
    }

    public int GetFirstPlayerScore()
    {
        // Covers every spinner in the list, active or not.
        return playerList.Max(player => player.currentScore);
    }

    public void SetEmission(Material material)
    {
        // Turns on the emission keyword and makes the glow the material's own colour.
        material.EnableKeyword("_EMISSION");
        material.SetColor("_EmissionColor", material.color);
    }

    /// <summary>
    /// Called when the human's spinner has died: pays a tenth of the max score in coins, shows the
    /// statistics, and stops the round's spinners and food check so the next round starts clean.
    /// </summary>
    public void EndGame(int maxScore, int totalKill, float timeAlive)
    {
        // Integer division, so a max score of 257 pays 25 coins.
        var earnedCoin = maxScore / 10;

        ZPlayerPrefs.SetInt("Coin", ZPlayerPrefs.GetInt("Coin") + earnedCoin);

        InGameUIManager.instance.ShowPlayerStatisticPanel(maxScore, totalKill, timeAlive, earnedCoin);

        // Only the farm's CheckFoods call is cancelled, while every invoke on each spinner and its
        // AI stops.
        FarmManager.instance.CancelInvoke("CheckFoods");

        for (var i = 0; i < playerList.Count; i++)
        {
            playerList[i].CancelInvoke();

            if (playerList[i].aiController)
                playerList[i].aiController.CancelInvoke();

            playerList[i].gameObject.SetActive(false);
        }

        // An unset PopupRated reads as 0, so the rate panel shows until it is set.
        if (PlayerPrefs.GetInt("PopupRated") == 0)
            MenuUIManager.instance.rateUsPanel.SetActive(true);
    }

    /// <summary>
    /// Downloads the list of the maker's other games and their icons, and fills the free-coin panel
    /// with the video item and one item a visible game. A failed download leaves the panel
    /// uninitialised, and ClickFreeCoinPanel tries again.
    /// </summary>
    public IEnumerator GetMyGamesJSON()
    {
        var menu = MenuUIManager.instance;

        var listRequest = UnityWebRequest.Get(myGamesURL);
        yield return listRequest.SendWebRequest();

        // A failed list download ends the coroutine with nothing changed.
        if (listRequest.error != null)
            yield break;

        // Only games with Visible equal to 1 are kept, and their positions in this filtered list
        // become the items' indexNo.
        var myGames = JsonHelper.FromJson<MyGamesData>(listRequest.downloadHandler.text)
            .Where(game => game.Visible == 1).ToList();

        var icons = new List<Sprite>();

        for (var i = 0; i < myGames.Count; i++)
        {
            // Each icon address is resolved against the list's address, so a relative path points
            // beside the list file. One failed icon abandons the whole panel.
            var iconRequest = UnityWebRequest.Get(new System.Uri(new System.Uri(myGamesURL), myGames[i].IconUrl).AbsoluteUri);
            yield return iconRequest.SendWebRequest();

            if (iconRequest.error != null)
                yield break;

            // icons keeps the same order as myGames, so icons[i] belongs to game i.
            icons.Add(menu.LoadNewSprite(iconRequest.downloadHandler.data));
        }

        menu.spawnedMyGamesData = myGames;

        var freeCoinList = new List<FreeCoinItem>();

        // The video item always comes first, before the games.
        var videoAds = Instantiate(menu.freeCoinItemTemplate, Vector2.zero, Quaternion.identity,
            menu.freeCoinPanelContent);

        videoAds.gameObject.name = "VideoAds";
        videoAds.itemType = FreeCoinItem.FreeCoinItemType.VideoAds;
        videoAds.itemSprite = menu.videoAdsSprite;

        menu.videoAdsFreeCoinItem = videoAds;
        freeCoinList.Add(videoAds);

        for (var i = 0; i < myGames.Count; i++)
        {
            var myGame = Instantiate(menu.freeCoinItemTemplate, Vector2.zero, Quaternion.identity,
                menu.freeCoinPanelContent);

            myGame.gameObject.name = myGames[i].Name;
            myGame.itemType = FreeCoinItem.FreeCoinItemType.MyGame;
            myGame.indexNo = i;
            myGame.itemSprite = icons[i];

            freeCoinList.Add(myGame);
        }

        // Items are cut into pages of freeCoinPanelItemCountOnView. With 2 per page, the video
        // item and three games make pages of 2 and 2; with two games, the last page holds 1.
        for (var i = 0; i < freeCoinList.Count;)
        {
            var item = new FreeCoinPanelContentData();

            if (freeCoinList.Count - i >= menu.freeCoinPanelItemCountOnView)
                item.freeCoinItem = new FreeCoinItem[menu.freeCoinPanelItemCountOnView];
            else
                item.freeCoinItem = new FreeCoinItem[freeCoinList.Count - i];

            for (var k = 0; k < item.freeCoinItem.Length; k++)
                item.freeCoinItem[k] = freeCoinList[k + i];

            menu.spawnedFreeCoinItem.Add(item);

            i = i + menu.freeCoinPanelItemCountOnView;
        }

        // Set only after every page is stored.
        menu.isFreeCoinPanelInit = true;
    }

    #endregion
}
