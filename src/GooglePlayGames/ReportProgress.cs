/*
 * Callback shape for reporting progress by id, answering success through a bool.
 */
namespace GooglePlayGames
{
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
