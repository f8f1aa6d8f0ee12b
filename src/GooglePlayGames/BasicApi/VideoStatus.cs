namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Video Capture Mode describes which type of capture should be used when initiating a capture
    /// session.
    /// </summary>
    public enum VideoCaptureMode
    {
        /// <summary>
        /// -1 lies outside the valid range, so Unknown cannot be confused with File.
        /// </summary>
        Unknown = -1,

        // Capture session will write to a file
        File = 0,

        // Capture session will stream captured video to YouTube.
        Stream = 1,
    };

    /// <summary>
    /// Video Capture Overlay state. This state is used both in the callback for overlay state
    /// changes as well as in the return structure for querying the current overlay state.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// No member takes 0, so an unset value matches no named state.
        /// </summary>
        Unknown = -1,

        // Capture Overlay is shown. This indicates that the user has the option to start capturing.
        Shown = 1,

        // Capture session has started.
        Started = 2,

        // Capture session has stopped.
        Stopped = 3,

        // The capture overlay was dismissed by the user.
        Dismissed = 4,
    };

    /// <summary>
    /// Video Quality Levels represent the different quantized recording options available when
    /// configuring a capture session.
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// Members rise with quality, so SD &lt; HD &lt; XHD &lt; FullHD holds when they are
        /// compared as ints.
        /// </summary>
        Unknown = -1,

        // Standard definition.
        SD = 0,

        // High Definition.
        HD = 1,

        // Extra High Definition.
        XHD = 2,

        // Full HD.
        FullHD = 3,
    };
}
