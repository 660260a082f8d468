// Stand-in for the publisher's ad layer, which shows a rewarded ad before some waves. No ad network
// is reachable here, so no ad is ever loaded: IsCanPlayAds() is false and the next wave starts at
// once; UpdateTimesEvent() shows no ad and pays the reward.
using System;

public class GameManagerCtrl
{
    public static GameManagerCtrl instance = new GameManagerCtrl();
    public int AdloadTimes;
    public Action onGetReward;

    public bool IsCanPlayAds()
    {
        return false;
    }

    public void UpdateTimesEvent()
    {
        onGetReward?.Invoke();
    }
}
