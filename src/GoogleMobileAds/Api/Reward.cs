namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Args passed in as part of a user earned reward event.
    /// </summary>
    public class Reward : EventArgs
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        public double Amount { get; set; }
    }
}
