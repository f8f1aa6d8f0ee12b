namespace GooglePlayGames.BasicApi.Events
{
    using System.Collections.Generic;

    /// <summary>
    /// Event Visibility.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// The event is hidden, and is not shown to the user in any player-facing UI.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// The event is revealed, and is visible to the user in player-facing UI.
        /// </summary>
        Revealed = 2,
    }

    /// <summary>
    /// The interface for clients wishing to interact with the Events Service.  Events are integers
    /// which accumulate over time, and can be fetched or incremented using this client.  Events are
    /// defined in the developer console, and can be incremented in the context of an achievement.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all of the events.
        /// </summary>
        /// <param name="source">Data Source .</param>
        /// <param name="callback">Callback to be called when the data is loaded.</param>
        void FetchAllEvents(DataSource source, System.Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches the event with the specified ident.
        /// </summary>
        /// <param name="source">Data Source.</param>
        /// <param name="eventId">Event ident.</param>
        /// <param name="callback">Callback to be called when the data is loaded.</param>
        void FetchEvent(
            DataSource source,
            string eventId,
            System.Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event with the specified ident.
        /// </summary>
        /// <param name="eventId">Event ident.</param>
        /// <param name="stepsToIncrement">Steps to increment.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
