// Stand-in for the ad network's controller, which cannot be had here: it shows no ads, it prints them.
using UnityEngine;

public class adController : MonoBehaviour
{
    public static adController current;
    /// <summary>Whether a rewarded ad is ready; the scene sets it.</summary>
    public bool rewardedAdReady;

    void Awake()
    {
        current = this;
    }

    public bool isIncentivizedAvailable()
    {
        return rewardedAdReady;
    }

    public void showAd()
    {
        Debug.Log("Interstitial ad shown");
    }
}
