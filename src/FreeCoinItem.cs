/*
 * One entry of the free coin panel, of two kinds. A MyGame entry shows a game from
 * spawnedMyGamesData[indexNo]. Its reward button stays until a PlayerPrefs flag named after the
 * game is set, and after that the background button only opens the game's store link. A VideoAds
 * entry offers a rewarded ad and polls every 0.5 s to enable or grey out its button, stopping once
 * the free coin panel is hidden. A MyGame click adds the coins at once, a VideoAds click hands the
 * reward amount to AdsManager, and both then call Initialize again to refresh the entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FreeCoinItem : MonoBehaviour
{
    public FreeCoinItemType itemType;
    public enum FreeCoinItemType
    {
        VideoAds,
        MyGame,
    }

    public int indexNo;
    public Sprite itemSprite;
    public Image itemImage;
    public Text coinText;
    public Text itemNameText;

    public Button priceButton, backgroundButton;


    private void CheckVideoAds()
    {
        if (AdsManager.instance.CheckAdmobRewardedVideo())
        {
            priceButton.interactable = true;
            priceButton.image.color = MenuUIManager.instance.videoAdsAvailableColor;
        }
        else
        {
            priceButton.interactable = false;
            priceButton.image.color = MenuUIManager.instance.videoAdsNotAvailableColor;
        }

        // Polling ends on its own once the panel closes, and Initialize starts it again.
        if (!MenuUIManager.instance.freeCoinPanel.activeInHierarchy)
        {
            CancelInvoke("CheckVideoAds");
        }
    }

    public void Initialize()
    {
        itemImage.sprite = itemSprite;

        if (itemType == FreeCoinItemType.MyGame)
        {
            itemNameText.text = MenuUIManager.instance.spawnedMyGamesData[indexNo].Name;
            //if has not downloaded yet
            if (PlayerPrefs.GetInt(MenuUIManager.instance.spawnedMyGamesData[indexNo].Name) == 0)
            {
                priceButton.gameObject.SetActive(true);
                backgroundButton.interactable = false;
                coinText.text = "+" + MenuUIManager.instance.spawnedMyGamesData[indexNo].Price.ToString();
            }
            //if has downloaded already
            else
            {
                priceButton.gameObject.SetActive(false);
                backgroundButton.interactable = true;
            }
        }
        else if (itemType == FreeCoinItemType.VideoAds)
        {
            itemNameText.gameObject.SetActive(false);
            backgroundButton.interactable = false;
            coinText.text = "+" + MenuUIManager.instance.videoAdsPrice;
            priceButton.gameObject.SetActive(true);

            // Cancelling first keeps a single polling schedule when Initialize runs again after a
            // click.
            CancelInvoke("CheckVideoAds");
            InvokeRepeating("CheckVideoAds", 0.5f, 0.5f);
        }
    }

    public void ClickPriceButton()
    {
        if (itemType == FreeCoinItemType.MyGame)
        {
            // The flag is set before Initialize is called again, so the refresh hides the price
            // button and switches the entry to its store-link form.
            PlayerPrefs.SetInt(MenuUIManager.instance.spawnedMyGamesData[indexNo].Name, 1);
            Application.OpenURL(MenuUIManager.instance.spawnedMyGamesData[indexNo].AndroidMarketUrl);

            int coinAmount = ZPlayerPrefs.GetInt("Coin");
            coinAmount += MenuUIManager.instance.spawnedMyGamesData[indexNo].Price;
            ZPlayerPrefs.SetInt("Coin", coinAmount);

            MenuUIManager.instance.UpdateCoinText();
            MenuUIManager.instance.ShowEarnCoinPanel(MenuUIManager.instance.spawnedMyGamesData[indexNo].Price);
            Initialize();
        }
        else if (itemType == FreeCoinItemType.VideoAds)
        {
            AdsManager.instance.ShowAdmobRewardedVideoAds(AdsManager.VideoAdType.FreeCoin, MenuUIManager.instance.videoAdsPrice);
            Initialize();
        }
    }

    public void ClickBackgroundButton()
    {
        Application.OpenURL(MenuUIManager.instance.spawnedMyGamesData[indexNo].AndroidMarketUrl);
    }
}
