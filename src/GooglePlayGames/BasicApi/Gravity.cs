namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// This enum is used to indicate to Android where to show the Google UI popups, currently used for
    /// achievement unlock animations and Quests completed animations.
    /// 
    /// Note that Native Code will attempt to use the top gravity to display these popups first regardless
    /// of where they tell it to go.  If the top is not available (because there exists another view there
    /// which does not have z-order of above media overlay), then native code will proceed through the
    /// list in order until it finds an open spot.
    ///
    /// If there is no available location, then the popups will not be shown.
    /// 
    /// Values chosen from Android's Gravity flags (android.view.Gravity)
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// These are Android bit values, so they can be OR'd: TOP | CENTER_HORIZONTAL gives 0x31
        /// (49), which has no named member.
        /// </summary>
        TOP = 0x30,     // 48
        BOTTOM = 0x50,  // 80
        LEFT = 0x03,    // 3
        RIGHT = 0x05,   // 5
        CENTER_HORIZONTAL = 1,
    };
}
