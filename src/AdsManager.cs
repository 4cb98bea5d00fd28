using AdNetwork;
using UnityEngine;

/// <summary>
/// Plays rewarded videos and pays their coins: for the free-coin panel in the menu, or as the bonus
/// of the end-of-round statistics.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public enum VideoAdType
    {
        FreeCoin,
        EndGame
    }

    #region Variables

    public static AdsManager instance;

    private readonly RewardedVideo rewardedVideo = new RewardedVideo();

    #endregion

    public AdsManager()
    {
        if (instance == null)
            instance = this;
    }

    private void Start()
    {
        rewardedVideo.Load();
    }

    private void RewardVideo(VideoAdType type, int coin)
    {
        ZPlayerPrefs.SetInt("Coin", ZPlayerPrefs.GetInt("Coin") + coin);

        switch (type)
        {
            case VideoAdType.FreeCoin:
                MenuUIManager.instance.UpdateCoinText();
                MenuUIManager.instance.ShowEarnCoinPanel(coin);
                break;

            case VideoAdType.EndGame:
                InGameUIManager.instance.SuccessVideoAds();
                break;
        }
    }

    #region Call Functions

    public bool CheckAdmobRewardedVideo()
    {
        return rewardedVideo.isLoaded;
    }

    public void ShowAdmobRewardedVideoAds(VideoAdType type, int coin)
    {
        rewardedVideo.Show(() => RewardVideo(type, coin));

        // The next video loads right away, so one is ready for the next request.
        rewardedVideo.Load();
    }

    #endregion
}
