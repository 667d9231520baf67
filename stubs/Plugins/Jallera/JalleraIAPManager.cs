// Stand-in for the store (JalleraIAPManager): prices from its own list, every purchase refused.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store, placed by the scene (also CController.billing). Prices come from its own product
/// list; purchases and restores are refused (printed). Ads are on and nothing is subscribed unless
/// a purchase pref written through JalleraMonatization says "true".
/// </summary>
public class JalleraIAPManager : MonoBehaviour
{
    public const string RemoveAdsId = "remove_ads";
    public const string WeeklySubscriptionId = "weekly_subscription";
    public const string MonthlySubscriptionId = "monthly_subscription";
    public const string YearlySubscriptionId = "yearly_subscription";

    private static readonly Dictionary<string, string> prices = new Dictionary<string, string>
    {
        { RemoveAdsId, "$2.99" },
        { WeeklySubscriptionId, "$1.99" },
        { MonthlySubscriptionId, "$4.99" },
        { YearlySubscriptionId, "$29.99" },
    };

    private static JalleraIAPManager instance;

    /// <summary>The one set in Awake, else the one in the scene, else null.</summary>
    public static JalleraIAPManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<JalleraIAPManager>();
            }
            return instance;
        }
    }

    /// <summary>True unless remove-ads or a subscription pref is "true".</summary>
    public bool IsAdsOn
    {
        get { return !IsTrue(JalleraMonatization.RemoveAdsKey) && !IsSubscribed; }
    }

    /// <summary>True when a weekly, monthly or yearly subscription pref is "true".</summary>
    public bool IsSubscribed
    {
        get
        {
            return IsTrue(JalleraMonatization.WeeklySubKey) || IsTrue(JalleraMonatization.MonthlySubKey)
                || IsTrue(JalleraMonatization.YearlySubKey);
        }
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>The product's price text; empty for an unknown id.</summary>
    public string GetPrice(string id)
    {
        string price;
        return id != null && prices.TryGetValue(id, out price) ? price : string.Empty;
    }

    public void BuyRemoveAds()
    {
        Refuse(RemoveAdsId);
    }

    public void BuyWeeklySubscription()
    {
        Refuse(WeeklySubscriptionId);
    }

    public void BuyMonthlySubscription()
    {
        Refuse(MonthlySubscriptionId);
    }

    public void BuyYearSubscription()
    {
        Refuse(YearlySubscriptionId);
    }

    public void RestorePurchases()
    {
        Debug.Log("JalleraIAPManager: restore purchases refused (no store here)");
    }

    private static void Refuse(string id)
    {
        Debug.Log("JalleraIAPManager: purchase of " + id + " refused (no store here)");
    }

    private static bool IsTrue(string key)
    {
        return PlayerPrefs.GetString(key, "false") == "true";
    }
}
