using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// Hands progress, currency and reset events to the analytics plug-in.
/// </summary>
public class PluginsController : MonoBehaviour
{
    private static PluginsController _instance;
    public static PluginsController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<PluginsController>();
            return _instance;
        }
    }

    /// <summary>
    /// Where the player is buying from: the shop or a slide-out offer.
    /// </summary>
    public CartType CartType = CartType.Shop;

    public void LogProgress(string progress)
    {
        GameAnalytics.NewDesignEvent(progress);
    }

    public void RegisterCurrencyEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
    }

    public void RegisterReset()
    {
        LogProgress("GAME_RESET_" + GameController.Instance.noOfResets);
    }
}
