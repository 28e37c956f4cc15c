namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Args passed in a failed to load ad event.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the error message of failure.
        /// </summary>
        public string Message { get; set; }
    }
}
