// Stand-in for the rewarded-video ad network behind AdsManager: there is no ad service here. A video
// loads when asked, playing it prints that it played, and the reward is reported to the caller.
using System;

namespace AdNetwork
{
    public class RewardedVideo
    {
        public bool isLoaded { get; private set; }

        public void Load()
        {
            isLoaded = true;
        }

        public void Show(Action onRewarded)
        {
            if (!isLoaded)
                return;

            isLoaded = false;
            Console.WriteLine("Ad: rewarded video played");
            onRewarded();
        }
    }
}
