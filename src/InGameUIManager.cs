/*
 * Runs the in-game HUD: a scoreboard rebuilt every two seconds, a two-second pop-up notification,
 * the end-of-round statistics panel with an optional rewarded-video coin bonus, the pause prompt
 * and the floating move joystick. Initialize starts the repeating CheckScoreBoard and loads the
 * localized formats. EndGame stops it, and so does a Tag-mode win. InitScoreBoard shows and tints
 * the bars for the current game mode, while CheckScoreBoard fills their text.
 * ShowPlayerStatisticPanel stores the coin figures that SuccessVideoAds later adds up, and the
 * panel's exit button hands control back to MenuUIManager and deactivates this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using Lean.Localization;
using System.Collections.Generic;

public class InGameUIManager : MonoBehaviour
{
	public enum NotificationType
	{
		KillNotification,
		TagModeEndNotification,
		CustomNotification
	}

	/// <summary>
	/// Static access point, filled by the first instance constructed.
	/// </summary>
	public static InGameUIManager instance;

	[Header("Text Formats")]

	[SerializeField]
	string killNotificationTextFormat;

	[SerializeField]
	string TagModeEndNotificationTextFormat;

	[SerializeField]
	string playerStatisticPanelScoreTextFormat;

	[SerializeField]
	string playerStatisticPanelTotalKillsTextFormat;

	[SerializeField]
	string playerStatisticPanelTimeAliveTextFormat;

	[SerializeField]
	string playerStatisticPanelEarnedCoinTextFormat;

	[SerializeField]
	string playerStatisticPanelVideoAdsCoinTextFormat;

	[SerializeField]
	string scoreBoardTextFormat;

	[SerializeField]
	string scoreBoardTagModeTextFormat;
	
	[Header("Other")]

	[SerializeField]
	int scoreBarCount;

	[SerializeField]
	Image[] scoreBarBackgrounds;

	[SerializeField]
	Text[] scoreBarTexts;

	[SerializeField]
	GameObject exitPanel;

	[SerializeField]
	GameObject playerStatisticPanel;

	[SerializeField]
	GameObject playerStatisticPanelVideoAdsButton;

	[SerializeField]
	Image customNotification;
	
	[SerializeField]
	Text customNotificationText;

	[SerializeField]
	Text playerStatisticPanelScoreText;

	[SerializeField]
	Text playerStatisticPanelTotalKillsText;

	[SerializeField]
	Text playerStatisticPanelTimeAliveText;

	[SerializeField]
	Text playerStatisticPanelEarnedCoinText;

	[SerializeField]
	Text playerStatisticPanelVideoAdsCoinText;

	/// <summary>
	/// Bonus offered for watching a rewarded video; set only when the video button is shown, and
	/// read by the ad request and by SuccessVideoAds.
	/// </summary>
	int currentVideoAdsCoin;

	/// <summary>
	/// Base coin amount from the last statistics panel that offered the video, kept so
	/// SuccessVideoAds can show base plus bonus.
	/// </summary>
	int currentEarnedCoin;

	[HideInInspector]
	public bool isClickedMoveJoystick;

	[HideInInspector]
	public Vector2? moveJoystickLastPos;
	
	public VirtualJoystick moveJoystick;

	public Color scoreBoardDefaultColor;

	public Color scoreBoardRedColor;

	public Color scoreBoardBlueColor;

	public Color scoreBoardGreenColor;

	public Color scoreBoardPurpleColor;
	
	/// <summary>
	/// Assigns the static slot in the constructor rather than in Awake; a second instance leaves
	/// the first in place.
	/// </summary>
	public InGameUIManager ()
	{
		if (instance == null) {
			instance = this;
		}
	}
	
	/// <summary>
	/// Shows the notification, waits two seconds, then hides it. For a Tag-mode end notification it
	/// also calls TakingDamage(0, null) on the local player if that player is still active, and
	/// sets lastGameMode to Last.
	/// </summary>
	IEnumerator ShowCustomNotificationAnim (NotificationType type, string name = null, PlayerController.TagModeColor winColor = PlayerController.TagModeColor.Red)
	{
		customNotification.gameObject.SetActive (true);
		
		string notificationText = null;
		
		// Only the Tag-mode end branch sets this; a kill notification just hides itself after the
		// delay.
		bool endGame = false;
		
		switch (type) {
		case NotificationType.KillNotification:
			customNotification.color = scoreBoardDefaultColor;
			notificationText = string.Format (killNotificationTextFormat, name);
			endGame = false;		
			break;
	
		case NotificationType.TagModeEndNotification:
			switch (winColor) {
			case PlayerController.TagModeColor.Blue:
				customNotification.color = scoreBoardBlueColor;
				break;
				
			case PlayerController.TagModeColor.Red:
				customNotification.color = scoreBoardRedColor;
				break;
				
			case PlayerController.TagModeColor.Green:
				customNotification.color = scoreBoardGreenColor;
				break;
				
			case PlayerController.TagModeColor.Purple:
				customNotification.color = scoreBoardPurpleColor;
				break;
			}
			
			// The enum name of the winning color fills the {0} slot of the localized "Has Won The
			// Game" format.
			notificationText = string.Format (TagModeEndNotificationTextFormat, winColor.ToString ());
			endGame = true;
			break;
		}
		
		customNotificationText.text = notificationText;

		// The notification stays up for two seconds. Deactivating this GameObject in the meantime
		// stops the coroutine, so the hide and end-game steps would not run.
		yield return new WaitForSeconds (2f);
		
		customNotification.gameObject.SetActive (false);

		// Runs only after the notification has been shown in full, so the win message is visible
		// before the end-game steps happen.
		if (endGame) {
			if (GameManager.instance.playerInGame.gameObject.activeInHierarchy) {
				GameManager.instance.playerInGame.TakingDamage (0, null);
			}
			
			GameManager.instance.lastGameMode = GameManager.GameMode.Last;
		}
	}

	/// <summary>
	/// Called every two seconds by InvokeRepeating from Initialize. In FFA and Teams it shows the
	/// ranked top entries and an extra bar; in Tag it counts players per color and ends the round
	/// when one color holds them all.
	/// </summary>
	void CheckScoreBoard ()
	{
		switch (GameManager.instance.currentGameMode) {
		case GameManager.GameMode.FFA:
			// Players ranked by score, highest first. Bars 0..scoreBarCount-2 show the top
			// entries; the last bar is reserved for the local player or, if the local player
			// already shows above, the next-ranked entry. The list must hold at least
			// scoreBarCount players, or the index scoreBarCount - 1 is out of range.
			List<PlayerController> sortedPlayerList = GameManager.instance.playerList.OrderByDescending (player => player.currentScore).ToList ();
			
			bool includedPlayer = false;
			for (int i = 0; i < scoreBarCount - 1; i++) {
				scoreBarTexts [i].text = string.Format (scoreBoardTextFormat, sortedPlayerList [i].name, sortedPlayerList [i].currentScore);
				if (sortedPlayerList [i].playerType == PlayerController.PlayerType.Player) {
					includedPlayer = true;
					scoreBarTexts [i].color = Color.green;
				} else {
					scoreBarTexts [i].color = Color.white;
				}
			}
			
			if (includedPlayer) {
				// The local player is already visible, so the last bar shows rank scoreBarCount - 1
				// (zero-based), the one just below those already shown.
				scoreBarTexts [scoreBarCount - 1].text = string.Format (scoreBoardTextFormat, sortedPlayerList [scoreBarCount - 1].name, sortedPlayerList [scoreBarCount - 1].currentScore);
				scoreBarTexts [scoreBarCount - 1].color = Color.white;
			} else {
				scoreBarTexts [scoreBarCount - 1].text = string.Format (scoreBoardTextFormat, GameManager.instance.playerInGame.name, GameManager.instance.playerInGame.currentScore);
				scoreBarTexts [scoreBarCount - 1].color = Color.green;
			}
			break;
			
		// Same ranking as FFA, with each bar's background also tinted by that player's team: blue
		// for Blue, red for any other team.
		case GameManager.GameMode.Teams:
			List<PlayerController> sortedPlayerList2 = GameManager.instance.playerList.OrderByDescending (player => player.currentScore).ToList ();
			
			
			bool includedPlayer2 = false;
			for (int i = 0; i < scoreBarCount - 1; i++) {
				scoreBarTexts [i].text = string.Format (scoreBoardTextFormat, sortedPlayerList2 [i].name, sortedPlayerList2 [i].currentScore);
				if (sortedPlayerList2 [i].playerType == PlayerController.PlayerType.Player) {
					includedPlayer2 = true;
					scoreBarTexts [i].color = Color.green;
				} else {
					scoreBarTexts [i].color = Color.white;
				}
				
				if (sortedPlayerList2 [i].currentTeamModeColor == PlayerController.TeamModeColor.Blue) {
					scoreBarBackgrounds [i].color = scoreBoardBlueColor;
				} else {
					scoreBarBackgrounds [i].color = scoreBoardRedColor;
				}
			}
			
			if (includedPlayer2) {
				scoreBarTexts [scoreBarCount - 1].text = string.Format (scoreBoardTextFormat, sortedPlayerList2 [scoreBarCount - 1].name, sortedPlayerList2 [scoreBarCount - 1].currentScore);
				scoreBarTexts [scoreBarCount - 1].color = Color.white;
				
				if (sortedPlayerList2 [scoreBarCount - 1].currentTeamModeColor == PlayerController.TeamModeColor.Blue) {
					scoreBarBackgrounds [scoreBarCount - 1].color = scoreBoardBlueColor;
				} else {
					scoreBarBackgrounds [scoreBarCount - 1].color = scoreBoardRedColor;
				}
			} else {
				scoreBarTexts [scoreBarCount - 1].text = string.Format (scoreBoardTextFormat, GameManager.instance.playerInGame.name, GameManager.instance.playerInGame.currentScore);
				scoreBarTexts [scoreBarCount - 1].color = Color.green;
				
				if (GameManager.instance.playerInGame.currentTeamModeColor == PlayerController.TeamModeColor.Blue) {
					scoreBarBackgrounds [scoreBarCount - 1].color = scoreBoardBlueColor;
				} else {
					scoreBarBackgrounds [scoreBarCount - 1].color = scoreBoardRedColor;
				}
			}
			break;
			
		case GameManager.GameMode.Tag:
			// Starts every TagModeColor enum value at zero, so colors no one holds still get a bar
			// with a count of 0.
			Dictionary<PlayerController.TagModeColor, int> tempTagModeDict = System.Enum.GetValues (typeof(PlayerController.TagModeColor)).Cast<PlayerController.TagModeColor> ().ToDictionary (t => t, t => 0);
			
			for (int i = 0; i < GameManager.instance.playerList.Count; i++) {
				// Example: four players, three Red and one Blue, give Red=3 and Blue=1.
				tempTagModeDict [GameManager.instance.playerList [i].currentTagModeColor] += 1;
			}
			
			// Bar i shows the i-th key in the dictionary's enumeration order, with its localized
			// color name and player count.
			for (int i = 0; i < tempTagModeDict.Count; i++) {
				switch (tempTagModeDict.Keys.ElementAt (i)) {
				case PlayerController.TagModeColor.Blue:
					scoreBarBackgrounds [i].color = scoreBoardBlueColor;
					scoreBarTexts [i].text = string.Format (scoreBoardTagModeTextFormat, LeanLocalization.GetTranslationText ("BLUE"), tempTagModeDict.Values.ElementAt (i));
					scoreBarTexts [i].color = Color.white;
					break;
					
				case PlayerController.TagModeColor.Red:
					scoreBarBackgrounds [i].color = scoreBoardRedColor;
					scoreBarTexts [i].text = string.Format (scoreBoardTagModeTextFormat, LeanLocalization.GetTranslationText ("RED"), tempTagModeDict.Values.ElementAt (i));
					scoreBarTexts [i].color = Color.white;
					break;
					
				case PlayerController.TagModeColor.Green:
					scoreBarBackgrounds [i].color = scoreBoardGreenColor;
					scoreBarTexts [i].text = string.Format (scoreBoardTagModeTextFormat, LeanLocalization.GetTranslationText ("GREEN"), tempTagModeDict.Values.ElementAt (i));
					scoreBarTexts [i].color = Color.white;
					break;
					
				case PlayerController.TagModeColor.Purple:
					scoreBarBackgrounds [i].color = scoreBoardPurpleColor;
					scoreBarTexts [i].text = string.Format (scoreBoardTagModeTextFormat, LeanLocalization.GetTranslationText ("PURPLE"), tempTagModeDict.Values.ElementAt (i));
					scoreBarTexts [i].color = Color.white;
					break;
				}
				
				// Ends the round once a single color holds at least playerCount players. For
				// example, with playerCount 4 and Red=4, the notification announces Red.
				if (tempTagModeDict.Values.ElementAt (i) >= GameManager.instance.playerCount) {
					ShowCustomNotification (NotificationType.TagModeEndNotification, null, tempTagModeDict.Keys.ElementAt (i));
					// Stops further refreshes so the end notification starts only once.
					CancelInvoke ("CheckScoreBoard");
				}
			}
			break;
		}
	}

	/// <summary>
	/// Replaces the serialized formats with localized ones. The score-board FFA format and the
	/// video-ads coin format are not reloaded here, so they keep their inspector values.
	/// </summary>
	void CheckLocalizationTextFormat ()
	{
		killNotificationTextFormat = LeanLocalization.GetTranslationText ("Killed : {0}");
		
		playerStatisticPanelEarnedCoinTextFormat = LeanLocalization.GetTranslationText ("Earned Coin : {0}");
		
		playerStatisticPanelScoreTextFormat = LeanLocalization.GetTranslationText ("Max Score : {0}");
		
		playerStatisticPanelTimeAliveTextFormat = LeanLocalization.GetTranslationText ("Time Alive : {0}:{1}:{2}");
		
		playerStatisticPanelTotalKillsTextFormat = LeanLocalization.GetTranslationText ("Total Kills : {0}");
		
		scoreBoardTagModeTextFormat = LeanLocalization.GetTranslationText ("{0} - {1} Player");

		TagModeEndNotificationTextFormat = LeanLocalization.GetTranslationText ("{0} Has Won The Game !");
	}

	public void Initialize ()
	{
		// The first refresh comes 0.2 s later, after CheckLocalizationTextFormat below has already
		// loaded the Tag-mode format in this same call.
		InvokeRepeating ("CheckScoreBoard", 0.2f, 2f);
		
		CheckLocalizationTextFormat ();
	}

	public void EndGame ()
	{
		CancelInvoke ("CheckScoreBoard");
		// Also tells the joystick the player is out, so it stops taking movement.
		moveJoystick.OnDeath ();
	}

	public void ShowCustomNotification (NotificationType type, string name = null, PlayerController.TagModeColor winColor = PlayerController.TagModeColor.Red)
	{
		StartCoroutine (ShowCustomNotificationAnim (type, name, winColor));
	}

	public void ShowPlayerStatisticPanel (int score, int totalKills, float timeAlive, int earnedCoin)
	{
		playerStatisticPanel.SetActive (true);

		playerStatisticPanelScoreText.text = string.Format (playerStatisticPanelScoreTextFormat, score);
		
		playerStatisticPanelTotalKillsText.text = string.Format (playerStatisticPanelTotalKillsTextFormat, totalKills);

		playerStatisticPanelEarnedCoinText.text = string.Format (playerStatisticPanelEarnedCoinTextFormat, earnedCoin);
		
		// Splits seconds into two-digit parts. For example, 3725.4 s gives hours 1, minutes 62 %
		// 60 = 2 and seconds 5, so "01", "02", "05". Hours wrap at 24.
		string aliveHour = ((int)(timeAlive / 3600) % 24).ToString ("00");

		string aliveMinute = ((int)(timeAlive / 60) % 60).ToString ("00");
		
		string aliveSecond = ((int)(timeAlive % 60)).ToString ("00");
		playerStatisticPanelTimeAliveText.text = string.Format (playerStatisticPanelTimeAliveTextFormat, aliveHour, aliveMinute, aliveSecond);

		// The bonus is 30% of the earned coins, rounded. 100 coins give 30, which meets the 25
		// minimum; 80 coins give 24, and the button stays hidden.
		int earnedVideoAdsCoin = Mathf.RoundToInt (earnedCoin * 0.3f);
		if (earnedVideoAdsCoin >= 25) {
			// The button also needs a rewarded video to be available right now; otherwise it is
			// hidden even when the bonus qualifies.
			if (AdsManager.instance.CheckAdmobRewardedVideo ()) {
				playerStatisticPanelVideoAdsButton.SetActive (true);

				playerStatisticPanelVideoAdsCoinText.text = string.Format (playerStatisticPanelVideoAdsCoinTextFormat, earnedVideoAdsCoin);
			
				// Stored only when the button is shown, so values from an earlier panel stay if
				// this one offers no video.
				currentEarnedCoin = earnedCoin;
				currentVideoAdsCoin = earnedVideoAdsCoin;
			} else {
				playerStatisticPanelVideoAdsButton.SetActive (false);
			}
		} else {
			playerStatisticPanelVideoAdsButton.SetActive (false);
		}
		
	}

	/// <summary>
	/// FFA and Teams show every bar with the default color. Tag shows only the first
	/// tagModeColorCount bars and hides the rest.
	/// </summary>
	public void InitScoreBoard ()
	{
		switch (GameManager.instance.currentGameMode) {
		case GameManager.GameMode.FFA:
			for (int i = 0; i < scoreBarBackgrounds.Length; i++) {
				scoreBarBackgrounds [i].gameObject.SetActive (true);
				scoreBarBackgrounds [i].color = scoreBoardDefaultColor;
			}
			break;
			
		case GameManager.GameMode.Teams:
			for (int i = 0; i < scoreBarBackgrounds.Length; i++) {
				scoreBarBackgrounds [i].gameObject.SetActive (true);
				scoreBarBackgrounds [i].color = scoreBoardDefaultColor;
			}
			break;
			
		case GameManager.GameMode.Tag:
			for (int i = 0; i < scoreBarBackgrounds.Length; i++) {
				if (i < GameManager.instance.tagModeColorCount) {
					scoreBarBackgrounds [i].gameObject.SetActive (true);
					scoreBarBackgrounds [i].color = scoreBoardDefaultColor;
				} else {
					scoreBarBackgrounds [i].gameObject.SetActive (false);
				}
			}
			break;
		}
	}

	public void SuccessVideoAds ()
	{
		playerStatisticPanelVideoAdsButton.SetActive (false);
		
		// For example, 100 earned plus a 30 bonus shows 130. This updates only the displayed text.
		int sumOfEarned = (currentEarnedCoin + currentVideoAdsCoin);
				
		playerStatisticPanelEarnedCoinText.text = string.Format (playerStatisticPanelEarnedCoinTextFormat, sumOfEarned);
	}

	public void ClickMoveJoystick (UnityEngine.EventSystems.BaseEventData data)
	{
		// A direct cast, so this handler expects pointer events; any other BaseEventData would
		// throw InvalidCastException.
		UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)data;
		
		// Makes the joystick images visible and lets them take raycasts so the drag continues on
		// them.
		moveJoystick.joystickBGImage.color = moveJoystick.bgVisible;
		moveJoystick.joystickImage.color = moveJoystick.joystickVisible;

		moveJoystick.joystickBGImage.raycastTarget = true;
		moveJoystick.joystickImage.raycastTarget = true;

		moveJoystick.isClicked = true;
		
		if (moveJoystickLastPos != null) {
			moveJoystick.transform.position = (Vector2)moveJoystickLastPos;
		} else {
			moveJoystick.transform.position = eventData.position;
		}

		isClickedMoveJoystick = true;
	}

	public void ClickPauseButton ()
	{
		exitPanel.SetActive (true);
	}

	public void ClickExitPanelAnswer (bool answer)
	{
		if (answer) {
			// Confirming exit calls TakingDamage(0, null) on the local player, the same call a
			// Tag-mode win makes, instead of leaving the scene directly.
			GameManager.instance.playerInGame.TakingDamage (0, null);
		}
		exitPanel.SetActive (false);
	}

	public void ClickPlayerStatisticPanelVideoAdsButton ()
	{
		AdsManager.instance.ShowAdmobRewardedVideoAds (AdsManager.VideoAdType.EndGame, currentVideoAdsCoin);
	}

	public void ClickPlayerStatisticPanelExitButton ()
	{
		playerStatisticPanel.SetActive (false);
		
		// Switches the state to Menu before EndGame and before MenuUIManager is initialized.
		GameManager.instance.currentGameState = GameManager.GameState.Menu;
		
		EndGame ();
		
		MenuUIManager.instance.gameObject.SetActive (true);
		MenuUIManager.instance.Initialize ();
		
		// Deactivating this object last also stops any running notification coroutine on it.
		gameObject.SetActive (false);
	}
}
