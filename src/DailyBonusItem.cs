/*
 * One day tile of the daily bonus panel. Initialize shows the day number and coin price and fades
 * out tiles that are not active. The collect button pays the price and records progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusItem : MonoBehaviour
{
    public int index;
    public int price;
    public bool active;

    public Button collectButton;
    public Text dayHeaderText;
    public Text coinText;

    public void Initialize()
    {
        dayHeaderText.text = string.Format(MenuUIManager.instance.dailyBonusDayTextFormat, index);
        coinText.text = price.ToString();
        Image img = GetComponent<Image>();
        Color col = img.color;
        // Inactive tiles are drawn at 30% opacity with the button hidden, so only an active tile
        // can be collected.
        if (active)
        {
            col.a = 1;
            collectButton.gameObject.SetActive(true);
        }
        else
        {
            col.a = 0.3f;
            collectButton.gameObject.SetActive(false);
        }
        img.color = col;
    }

    public void ClickCollectButton()
    {
        // Saves the current local time as text and the next day number, index + 1. It then adds
        // price to the stored coin total and closes the panel.
        string time = System.Convert.ToString(System.DateTime.Now);
        PlayerPrefs.SetString("LastPlayedTime", time);
        PlayerPrefs.SetInt("CurrentDayValue", index + 1);
        int bonus = ZPlayerPrefs.GetInt("Coin");
        bonus += price;
        ZPlayerPrefs.SetInt("Coin", bonus);
        MenuUIManager.instance.UpdateCoinText();
        MenuUIManager.instance.dailyBonusPanel.SetActive(false);
    }
}
