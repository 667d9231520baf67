/*
 * Names the events sent through CEventCrier; CController passes the image, share, subscription and
 * remove-ads events to analytics, and the scene and leaving events to ads.
 */
namespace ArtColoringBook.Core
{
    /// <summary>
    /// Every event the game cries through CEventCrier.
    /// </summary>
    public enum CCryEvents
    {
        Login,
        /// <summary>
        /// CController shows the banner on SceneOpen and hides it on SceneClosed, but only when the
        /// argument is the Coloring or Share scene.
        /// </summary>
        SceneOpen,
        SceneClosed,
        ImageOpen,
        ImageClose,
        LeavingToMenuFromColoring,
        ResultShared,
        CategoryChange,
        MoreGamesClicked,
        PopupOpen,
        PopupClosed,
        AdsRemovedClick,
        SubscriptionWeekClick,
        SubscriptionMonthClick,
        SubscriptionYearClick
    }
}
