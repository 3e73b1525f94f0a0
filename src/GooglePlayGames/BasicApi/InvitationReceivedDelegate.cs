using GooglePlayGames.BasicApi.Multiplayer;
using System;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Delegate to be called when an invitation is received. If the
    /// <paramref name="shouldAutoAccept"/> parameter is false, your
    /// game should display a notification to the user according to
    /// the Google Play Games guidelines on notifications. If the
    /// invitation is clicked, you should accept the invitation using
    /// <see cref="IRealtimeMultiplayerClient.AcceptInvitation"/>.
    /// If <paramref name="shouldAutoAccept"/> is true, you should
    /// immediately call <see cref="IRealtimeMultiplayerClient.AcceptInvitation"/>
    /// and show a waiting room using
    /// <see cref="IRealtimeMultiplayerClient.ShowWaitingRoomUI"/>
    /// to allow the user to wait for their friends to accept the invitations
    /// as well. Failure to do so will result in the player timing out of
    /// the match.
    /// </summary>
    public delegate void InvitationReceivedDelegate(Invitation invitation,
        bool shouldAutoAccept);
}
