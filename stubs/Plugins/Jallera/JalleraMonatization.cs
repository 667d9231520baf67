// Stand-in for the monetisation settings (JalleraMonatization): the rate URL and the purchase prefs.
using UnityEngine;

/// <summary>
/// Monetisation settings placed by the scene: the store page to rate the game on, and the purchase
/// flags, kept in PlayerPrefs as "true"/"false" text (read by JalleraIAPManager).
/// </summary>
public class JalleraMonatization : MonoBehaviour
{
    internal const string RemoveAdsKey = "Jallera.RemoveAds";
    internal const string WeeklySubKey = "Jallera.WeeklySub";
    internal const string MonthlySubKey = "Jallera.MonthlySub";
    internal const string YearlySubKey = "Jallera.YearlySub";

    private static JalleraMonatization instance;

    public string rateURL = "https://play.google.com/store/apps/details?id=com.example.artcoloringbook";

    /// <summary>The one set in Awake, else the one in the scene, else null.</summary>
    public static JalleraMonatization Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<JalleraMonatization>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    // The two flags are kept for the calls' shape (the game passes subscription purchases as
    // (value, true, false)); they are only printed.
    public void SetRemoveAdsPlayerPref(string value, bool isSubscription, bool isRestore)
    {
        Store(RemoveAdsKey, value, isSubscription, isRestore);
    }

    public void SetWeeklySubPlayerPref(string value, bool isSubscription, bool isRestore)
    {
        Store(WeeklySubKey, value, isSubscription, isRestore);
    }

    public void SetMonthlySubPlayerPref(string value, bool isSubscription, bool isRestore)
    {
        Store(MonthlySubKey, value, isSubscription, isRestore);
    }

    public void SetYearlySubPlayerPref(string value, bool isSubscription, bool isRestore)
    {
        Store(YearlySubKey, value, isSubscription, isRestore);
    }

    /// <summary>The free weekly trial may be taken until a weekly subscription pref has been set.</summary>
    public bool CanAgainWeeklySubsucribe()
    {
        return !PlayerPrefs.HasKey(WeeklySubKey);
    }

    private static void Store(string key, string value, bool isSubscription, bool isRestore)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
        Debug.Log("JalleraMonatization: " + key + " = " + value + " (subscription " + isSubscription + ", restore " + isRestore + ")");
    }
}
