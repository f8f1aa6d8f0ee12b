namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Specifies data source for data fetch operations.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Fetch data from either the cache or the network. If fresh data is available in the cache then that
        /// should be returned. If not, fresh data will be sourced from the network if connectivity allows. If
        /// the device is offline, and a cached copy is available, then that will be returned (but
        /// ResponseStatus.VALID_BUT_STALE will be returned as resultCode.)
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Indicates that caller wants new data. Fetch data from the network. If the device
        /// is offline, then ResponseStatus.NETWORK_ERROR_STALE_DATA will be returned (assuming there is
        /// cached data available.)
        /// </summary>
        ReadNetworkOnly = 1,
    }
}
