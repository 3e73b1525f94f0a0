namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>Client API for events.</summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Retrieves all events.
        /// Result will contain a nullable list of <see cref="IEvent"/> or value null if there are
        /// no results.
        /// </summary>
        /// <param name="source">from cache or network</param>
        /// <param name="callback">return value on the main thread.</param>
        void FetchAllEvents(
            DataSource source,
            Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Asynchronously retrieves the named event.
        /// </summary>
        /// <param name="eventId">The event ID to retrieve.</param>
        /// <param name="source">from cache or network</param>
        /// <param name="callback">return value on the main thread.</param>
        void FetchEvent(DataSource source, string eventId,
            Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event with the specified event ID.
        /// </summary>
        /// <param name="eventId">the event ID to increment.</param>
        /// <param name="stepsToIncrement">The number of steps to increment an event.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
