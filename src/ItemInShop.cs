/*
 * Handles one shop entry, a spinner or a font, using PlayerPrefs for ownership (an int keyed by
 * the item name, where 0 or a missing key means locked) and for the current selection
 * ("UsedSpinner" or "UsedFont"), and ZPlayerPrefs for the "Coin" balance. Initialize draws the
 * locked or owned state. Buying or selecting writes prefs and then asks MenuUIManager to refresh,
 * which is expected to call Initialize again. FreeCoin entries do nothing in each method.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ItemInShop : MonoBehaviour
{
	public enum ItemType
	{
		Spinner,
		Font,
		FreeCoin
	}

	public ItemType itemType;

	public SpinnerItemData spinnerItemData;

	public FontItemData fontItemData;

	public Image spinnerImage;

	public Text fontText;

	public Text coinText;

	public Text numberText;

	public Image lockImage;

	public Button buyButton;

	public Button backgroundButton;

	public Color buyDefaultColor;

	public Color buyErrorColor;

	/// <summary>
	/// Flashes the buy button in the error color and locks both it and the matching panel's exit
	/// button for 1.25 s. Any type other than Font uses the skins panel exit button.
	/// </summary>
	IEnumerator BuyErrorAnimation ()
	{
		Button mExitButton;

		switch (itemType) {
		case ItemType.Spinner:
			mExitButton = MenuUIManager.instance.skinsPanelExitButton;
			break;
			
		case ItemType.Font:
			mExitButton = MenuUIManager.instance.fontPanelExitButton;
			break;
		default:
			mExitButton = MenuUIManager.instance.skinsPanelExitButton;
			break;
		}
		
		mExitButton.interactable = false;
		buyButton.image.color = buyErrorColor;
		buyButton.interactable = false;
		yield return new WaitForSeconds (1.25f);

		buyButton.image.color = buyDefaultColor;
		buyButton.interactable = true;
		mExitButton.interactable = true;
	}
	
	/// <summary>
	/// Both colors copy the background's current color and change only its alpha: 1 for the
	/// selected owned item, 0.3 otherwise.
	/// </summary>
	public void Initialize ()
	{
		Color visibleColor = backgroundButton.image.color;
		visibleColor.a = 1f;
		
		Color invisibleColor = backgroundButton.image.color;
		invisibleColor.a = 0.3f;
		
		switch (itemType) {
		case ItemType.Spinner:
			// GetInt returns 0 for a missing key, so an item that was never bought shows as
			// locked, with its price and a dimmed, unclickable background.
			if (PlayerPrefs.GetInt (spinnerItemData.spinnerName) == 0) {
				lockImage.gameObject.SetActive (true);
				
				buyButton.gameObject.SetActive (true);
				coinText.text = spinnerItemData.spinnerPrice.ToString ();
				
				backgroundButton.image.color = invisibleColor;
				backgroundButton.interactable = false;
				
				buyButton.image.color = buyDefaultColor;
				buyButton.interactable = true;
				
			} else {
				lockImage.gameObject.SetActive (false);
				
				buyButton.gameObject.SetActive (false);
				
				backgroundButton.interactable = true;
				
				if (PlayerPrefs.GetString ("UsedSpinner") == spinnerItemData.spinnerName) {
					backgroundButton.image.color = visibleColor;
				} else {
					backgroundButton.image.color = invisibleColor;
				}
			}
			// The showing index is zero-based; adding 1 makes index 0 display as "1".
			numberText.text = (spinnerItemData.spinnerShowingIndex + 1).ToString ();
			break;
			
		case ItemType.Font:
			if (PlayerPrefs.GetInt (fontItemData.fontName) == 0) {
				lockImage.gameObject.SetActive (true);
				
				buyButton.gameObject.SetActive (true);
				coinText.text = fontItemData.fontPrice.ToString ();
				
				backgroundButton.image.color = invisibleColor;
				backgroundButton.interactable = false;
				
				buyButton.image.color = buyDefaultColor;
				buyButton.interactable = true;
			} else {
				lockImage.gameObject.SetActive (false);
				
				buyButton.gameObject.SetActive (false);
				
				backgroundButton.interactable = true;
				
				if (PlayerPrefs.GetString ("UsedFont") == fontItemData.fontName) {
					backgroundButton.image.color = visibleColor;
				} else {
					backgroundButton.image.color = invisibleColor;
				}
			}
			numberText.text = (fontItemData.fontShowingIndex + 1).ToString ();
			break;
		
		case ItemType.FreeCoin:
						
			break;
			
		}	
	}
	
	/// <summary>
	/// Reads the balance, and buys only when it covers the price. For example, 500 coins and a
	/// price of 300 leave 200; an exact match is allowed. A purchase unlocks the item and also
	/// selects it.
	/// </summary>
	public void ClickBuyButton ()
	{
		int playerCoin = ZPlayerPrefs.GetInt ("Coin");
		switch (itemType) {
		case ItemType.Spinner:
			if (playerCoin >= spinnerItemData.spinnerPrice) {
				playerCoin -= spinnerItemData.spinnerPrice;
				ZPlayerPrefs.SetInt ("Coin", playerCoin);
				
				PlayerPrefs.SetInt (spinnerItemData.spinnerName, 1);
				PlayerPrefs.SetString ("UsedSpinner", spinnerItemData.spinnerName);
				
				// Refreshes the coin display, then the item list, so every entry redraws its
				// locked or selected state.
				MenuUIManager.instance.UpdateCoinText ();
				MenuUIManager.instance.CheckSkinItems ();
				
			} else {
				StartCoroutine (BuyErrorAnimation ());
			}
			
			break;
			
		case ItemType.Font:
			if (playerCoin >= fontItemData.fontPrice) {
				playerCoin -= fontItemData.fontPrice;
				ZPlayerPrefs.SetInt ("Coin", playerCoin);
				
				PlayerPrefs.SetInt (fontItemData.fontName, 1);
				PlayerPrefs.SetString ("UsedFont", fontItemData.fontName);
				
				MenuUIManager.instance.UpdateCoinText ();
				MenuUIManager.instance.CheckFontItems ();
			} else {
				StartCoroutine (BuyErrorAnimation ());
			}
			
			break;
		case ItemType.FreeCoin:
						
			break;

		}
	}

	/// <summary>
	/// Selects an owned item. Locked items cannot reach this because Initialize makes their
	/// background non-interactable.
	/// </summary>
	public void ClickItemButton ()
	{
		switch (itemType) {
		case ItemType.Spinner:
			PlayerPrefs.SetString ("UsedSpinner", spinnerItemData.spinnerName);
			MenuUIManager.instance.CheckSkinItems ();
			break;
		case ItemType.Font:	
			PlayerPrefs.SetString ("UsedFont", fontItemData.fontName);
			MenuUIManager.instance.CheckFontItems ();

			break;
		case ItemType.FreeCoin:
						
			break;
			
		}	
	}
}
