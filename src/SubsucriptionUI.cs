/*
 * Drives a subscription and remove-ads popup. Setup stores the preview item and sketch and picks
 * which plan buttons show. Open refreshes the price text and button visibility and plays the open
 * animation. The buy handlers raise a click event and hand the purchase to the billing controller.
 * Results come back through OnSuccess or OnFail, which record the outcome and call Close, and
 * Close invokes either onSuccessPurchase or onFailPurchase with the stored preview and sketch.
 */
using ArtColoringBook.Core;
using ArtColoringBook.Menu;
using ArtColoringBook.Menu.Popups;
using ArtColoringBook.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SubsucriptionUI : MonoBehaviour
{
    public delegate void SuccessPurchase(CPopup sender, PreviewItem preview, Sketch image);
    public delegate void FailPurchase(CPopup sender, PreviewItem preview, Sketch image);

    /// <summary>
    /// Invoked from OnClose when OnSuccess came before the close; the CPopup argument passed is
    /// always null.
    /// </summary>
    public SubsucriptionUI.SuccessPurchase onSuccessPurchase;
    /// <summary>
    /// Invoked from OnClose on any close not preceded by OnSuccess, including a close from the
    /// close button.
    /// </summary>
    public SubsucriptionUI.FailPurchase onFailPurchase;

    public Button closeButton;
    public Button RemoveAdsButton;
    public Button freeWeeklySupsctictionButton;
    public Button weeklySupsctictionButton;
    public Button monthlySupsctictionButton;
    public Button yearSupsctictionButton;
    public Text RemoveAdsPrice;
    public Text WeeklySubsPrice;
    public Text MonthlySubsPrice;
    public Text YearlySubsPrice;
    public Text autoDescriptionText;
    public Button restorePurchasesButton;

    /// <summary>
    /// Outcome read by OnClose; Open resets it to false each time.
    /// </summary>
    private bool _success;
    /// <summary>
    /// Starts true, so Close does nothing until Open has run; it also stops a second Close from
    /// firing the callbacks twice.
    /// </summary>
    protected bool closed = true;
    private PreviewItem _sender;
    private Sketch _image;

    private void Start()
    {
        // Closing this way leaves _success false, so onFailPurchase fires.
        closeButton.onClick.AddListener(this.Close);
    }

    public void OpenURL(string URL)
    {
        Application.OpenURL(URL);
    }

    protected string GetFixedPrice(string id)
    {
        // Places a space after every character, including a trailing one: a price "$1" becomes "$
        // 1 ", and an empty price gives an empty string.
        char[] chars = JalleraIAPManager.Instance.GetPrice(id).ToCharArray();
        string spaced = string.Empty;
        for (int i = 0; i < chars.Length; ++i)
        {
            spaced += chars[i] + " ";
        }

        return spaced;
    }

    protected void UpdateButtons()
    {
        // If MonthlySubsPrice is null, the concatenation yields "3-days free trial, then , auto
        // renewing".
        autoDescriptionText.text = "3-days free trial, then " + (MonthlySubsPrice != null ? MonthlySubsPrice.text : null) + ", auto renewing";

        // When Setup runs before Open, this step overrides the FreeWeek and Week flags that Setup
        // set; the Month and Year buttons keep Setup's choice.
        if (!JalleraMonatization.Instance.CanAgainWeeklySubsucribe())
        {
            freeWeeklySupsctictionButton.gameObject.SetActive(false);
            weeklySupsctictionButton.gameObject.SetActive(false);
        }
        else
        {
            freeWeeklySupsctictionButton.gameObject.SetActive(true);
            weeklySupsctictionButton.gameObject.SetActive(true);
        }


        // The remove-ads button hides once the billing controller reports ads as off.
        if (!CController.Instance.billing.IsAdsOn)
        {
            RemoveAdsButton.gameObject.SetActive(false);
        }
        else
        {
            RemoveAdsButton.gameObject.SetActive(true);
        }
    }

    protected void HandlerRemoveAds()
    {
        // The event is raised before the purchase starts, so it fires even when the purchase later
        // fails.
        CEventCrier.Cry(this, CCryEvents.AdsRemovedClick);
        CController.Instance.billing.BuyRemoveAds();
    }

    protected void HandleBuyWeekSubscription()
    {
        CEventCrier.Cry(this, CCryEvents.SubscriptionWeekClick);
        CController.Instance.billing.BuyWeeklySubscription();
    }

    protected void HandleBuyMonthSubscription()
    {
        CEventCrier.Cry(this, CCryEvents.SubscriptionMonthClick);
        CController.Instance.billing.BuyMonthlySubscription();
    }

    protected void HandleBuyYearSubscription()
    {
        CEventCrier.Cry(this, CCryEvents.SubscriptionYearClick);
        CController.Instance.billing.BuyYearSubscription();
    }

    protected void HandleRestorePurchases()
    {
        CController.Instance.billing.RestorePurchases();
    }
    #region Lect
    public void SuccessRemoveAds(Product e)
    {
        // When JalleraMonatization has no instance, nothing is stored or logged.
        if (JalleraMonatization.Instance != null)
        {
            JalleraMonatization.Instance.SetRemoveAdsPlayerPref("true", false, false);
            Debug.Log("JalleraIAPManager: Remove Ads purchased with id => " + e.definition.storeSpecificId);
        }
    }

    public void SuccessWeeklySubscription(Product e)
    {
        if (JalleraMonatization.Instance != null)
        {
            JalleraMonatization.Instance.SetWeeklySubPlayerPref("true", true, false);
            Debug.Log("JalleraIAPManager: Weekly subsucription purchased with id => " + e.definition.storeSpecificId);
        }
    }

    public void SuccessMonthlySubscription(Product e)
    {
        if (JalleraMonatization.Instance != null)
        {
            JalleraMonatization.Instance.SetMonthlySubPlayerPref("true", true, false);
            Debug.Log("JalleraIAPManager: Monthly subsucription purchased with id => " + e.definition.storeSpecificId);
        }
    }

    public void SuccessYearlySubscription(Product e)
    {
        if (JalleraMonatization.Instance != null)
        {
            JalleraMonatization.Instance.SetYearlySubPlayerPref("true", true, false);
            Debug.Log("JalleraIAPManager: Yearly subsucription purchased with id => " + e.definition.storeSpecificId);
        }
    }



    public void OnFail(Product i, PurchaseFailureReason p)
    {
        // The failure reason is ignored; a failed purchase takes the same path as closing without
        // buying.
        _success = false;

        this.Close();
    }

    public void OnSuccess(Product eventArgs)
    {
        _success = true;

        this.Close();
    }
    #endregion
    public void Close()
    {
        // This guard limits OnClose, the close animation and the PopupClosed event to one run per
        // Open.
        if (closed)
        {
            return;
        }

        closed = true;

        // Callbacks fire before the close animation starts and before the PopupClosed event is
        // raised.
        this.OnClose();
        base.GetComponent<Animator>().Play("Close");
        CEventCrier.Cry(this, CCryEvents.PopupClosed);
    }

    public void Open()
    {
        Debug.Log("SubsucriptionUI: Open");

        // Clearing _success here keeps a success from an earlier opening from reaching this
        // opening's close callback.
        closed = false;
        _success = false;

        this.UpdateButtons();

        base.GetComponent<Animator>().Play("Open");
        CEventCrier.Cry(this, CCryEvents.PopupOpen);
    }

    public void Setup(PreviewItem sender, Sketch image, Visible visible = Visible.FreeWeek | Visible.Week | Visible.Month | Visible.Year)
    {
        _sender = sender;
        _image = image;
        // Each button shows only when its flag is set in visible; the default value shows all
        // four.
        this.freeWeeklySupsctictionButton.gameObject.SetActive((visible & Visible.FreeWeek) == Visible.FreeWeek);
        this.weeklySupsctictionButton.gameObject.SetActive((visible & Visible.Week) == Visible.Week);
        this.monthlySupsctictionButton.gameObject.SetActive((visible & Visible.Month) == Visible.Month);
        this.yearSupsctictionButton.gameObject.SetActive((visible & Visible.Year) == Visible.Year);
    }

    private void OnClose()
    {
        if (!_success)
        {
            if (this.onFailPurchase != null)
            {
                // The PreviewItem and Sketch passed are those from the last Setup call, or null if
                // Setup was never called.
                this.onFailPurchase(null, _sender, _image);
            }
        }

        else if (this.onSuccessPurchase != null)
        {
            this.onSuccessPurchase(null, _sender, _image);
        }
    }
}
