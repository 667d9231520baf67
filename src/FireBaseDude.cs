/*
 * Sends named analytics events to both Firebase Analytics and the Facebook SDK. Each public Log
 * method builds an event id and an optional parameter dictionary. It hands them to firebaseLog,
 * which sends at once, and to facebookLog, which queues the event. The queue is flushed in order
 * once FB.IsInitialized is true, either when an event is queued or when Update polls the FBWaiting
 * flag. Purchase events carry VALUE and, when known, the user's FBID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using Facebook.Unity;
using ArtColoringBook.Core;

public class FireBaseDude : MonoBehaviour
{
    public static FireBaseDude Instance { get; private set; }
    protected Queue<KeyValuePair<string, object>> fbEvents;

    /// <summary>
    /// A newer instance wins: the previous one's GameObject is destroyed, and any events still
    /// queued there are never sent.
    /// </summary>
    protected void Awake()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
        }

        fbEvents = new Queue<KeyValuePair<string, object>>();
        Instance = this;
    }

    private bool FBWaiting;
    protected void Update()
    {
        // Polled every frame, so held events go out on the first frame after the Facebook SDK
        // finishes initializing.
        if (FBWaiting && FB.IsInitialized)
        {
            Debug.Log("Releaseing FB Events");
            ReleaseFBEvents();
            FBWaiting = false;
        }
    }

    public void LogOpen()
    {
        string eventId = "App_Open";
        firebaseLog(eventId);
        facebookLog(eventId);
    }

    public void LogFirstOpen()
    {
        string eventId = "First_Open";
        firebaseLog(eventId);
        facebookLog(eventId);
    }

    public void LogInviteClick()
    {
        string eventId = "Invite_Click";
        firebaseLog(eventId);
        facebookLog(eventId);
    }

    public void LogImageOpened(string imageId)
    {
        string eventId = "Image_start";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Concatenating with string.Empty turns a null imageId into an empty string, so
        // ConvertToFirebaseParameters can safely call ToString on it.
        parameters.Add("ImageID", string.Empty + imageId);
        firebaseLog(eventId, parameters);
        facebookLog(eventId, parameters);
    }

    public void LogImageClosed(string imageId)
    {
        string eventId = "Images_finished";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("ImageID", string.Empty + imageId);
        firebaseLog(eventId, parameters);
        facebookLog(eventId, parameters);
    }

    public void LogShare(string imageId)
    {
        string eventId = "Image_shared";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("ImageID", string.Empty + imageId);
        firebaseLog(eventId, parameters);
        facebookLog(eventId, parameters);
    }

    /// <summary>
    /// The float widens to double in LogIAP, so VALUE reaches Firebase as a numeric parameter.
    /// </summary>
    public void LogWeeklySub(float value)
    {
        LogIAP("Weekly_sub_7Day_Free_Buy", value);
    }

    public void LogMonthlySub(float value)
    {
        LogIAP("Monthly_sub_Buy", value);
    }

    public void LogYearlySub(float value)
    {
        LogIAP("Yearly_sub_Buy", value);
    }

    public void LogRemoveAds(float value)
    {
        LogIAP("Remove_ads_Buy", value);
    }

    public void LogWeeklySubClick()
    {
        LogIAPClick("Weekly_sub_7Day_Free_Click");
    }

    public void LogMonthlySubClick()
    {
        LogIAPClick("Monthly_sub_Click");
    }

    public void LogYearlySubClick()
    {
        LogIAPClick("Yearly_sub_Click");
    }

    public void LogRemoveAdsClick()
    {
        LogIAPClick("Remove_ads_Click");
    }

    /// <summary>
    /// FBID is added only when the controller, its user and a non-empty fbId all exist. For
    /// example, LogRemoveAds(1.99f) with no user logs only VALUE, a double close to 1.99.
    /// </summary>
    protected void LogIAP(string id, double value)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        if (CController.Instance != null && CController.Instance.User != null && !string.IsNullOrEmpty(CController.Instance.User.fbId))
        {
            parameters.Add("FBID", CController.Instance.User.fbId);
        }

        parameters.Add("VALUE", value);

        firebaseLog(id, parameters);
        facebookLog(id, parameters);
    }

    protected void LogIAPClick(string id)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        if (CController.Instance != null && CController.Instance.User != null && !string.IsNullOrEmpty(CController.Instance.User.fbId))
        {
            parameters.Add("FBID", CController.Instance.User.fbId);
        }

        firebaseLog(id, parameters);
        facebookLog(id, parameters);
    }

    protected void facebookLog(string id, Dictionary<string, object> parameters = null)
    {
        // Every event passes through the queue, even when the SDK is ready, so it goes out after
        // any events still held and order is kept.
        fbEvents.Enqueue(new KeyValuePair<string, object>(id, parameters));

        if (FB.IsInitialized)
        {
            ReleaseFBEvents();
        }
        else
        {
            Debug.Log("Holding FB Events");
            FBWaiting = true;
        }
    }

    protected void ReleaseFBEvents()
    {
        // Drains the queue first in, first out. The object is cast back to the dictionary it was
        // queued as, and null stays null for events without parameters.
        while(fbEvents.Count > 0)
        {
            KeyValuePair<string, object> pair = fbEvents.Dequeue();
            string id = pair.Key;
            Dictionary<string, object> parameters = (Dictionary<string, object>)pair.Value;

            Debug.Log("FBLOGGING: " + id + " with " + ConvertToString(parameters));
            FB.LogAppEvent(id, parameters: parameters);
        }
    }

    protected void firebaseLog(string id, Dictionary<string, object> parameters = null)
    {       
        Debug.Log("FIREBASELOGGING: " + id + " with " + ConvertToString(parameters));
        FirebaseAnalytics.LogEvent(id, ConvertToFirebaseParameters(parameters));
    }

    /// <summary>
    /// Null gives an empty array, so parameterless events log with no parameters. Double values
    /// become numeric Parameters and anything else is sent as its ToString text. For example, FBID
    /// and VALUE give one string and one double parameter.
    /// </summary>
    protected Parameter[] ConvertToFirebaseParameters(Dictionary<string,object> parameters)
    {
        if (parameters == null)
        {
            return new Parameter[0];
        }

        Parameter[] returnValue = new Parameter[parameters.Count];

        int index = 0;
        foreach(KeyValuePair<string, object> pair in parameters)
        {
            if (pair.Value is double)
            {
                returnValue[index] = new Parameter(pair.Key, (double)pair.Value);
            }
            else
            {
                returnValue[index] = new Parameter(pair.Key, pair.Value.ToString());
            }

            index++;
        }

        return returnValue;
    }

    /// <summary>
    /// Builds debug text only. For example, an ImageID of abc gives "{ImageID: abc; }", and null
    /// gives "empty".
    /// </summary>
    protected string ConvertToString(Dictionary<string,object> parameters)
    {
        if(parameters == null)
        {
            return "empty";
        }

        string parameterString = "{";
        foreach(KeyValuePair<string,object> pair in parameters)
        {
            parameterString += string.Empty + pair.Key + ": " + pair.Value + "; ";
        }

        parameterString += "}";

        return parameterString;
    }

}
