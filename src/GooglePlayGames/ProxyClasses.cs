/*
 * Declares internal contracts the platform client builds on: platform configuration from client
 * settings, a token client created with a reset flag, player stats fetched through a native API
 * client pointer, and popup gravity. ReportProgress types a progress report for an ID that answers
 * through a bool callback.
 */
namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.Multiplayer;

    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration(
            PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        /// <summary>
        /// Gets the player stats.
        /// </summary>
        void GetPlayerStats (IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);

        /// <summary>
        /// Sets the gravity for popups.
        /// </summary>
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
