/*
 * Wraps Google Play Games real-time multiplayer for the game: it starts quick or invitation
 * matches, accepts or declines the last received invitation, broadcasts messages, and receives the
 * platform's room callbacks. The callbacks the game cares about (connection result, a participant
 * or peers leaving, incoming data) are passed on to whichever MultiplayerListener is set in
 * Listener, and are dropped when none is. An invitation must arrive through InvitationReceived and
 * be held in LastInvitation before AcceptInvitation or DeclineInvitation is called. Room creation
 * and acceptance register GameManager.MultiplayerController as the callback target, so that shared
 * instance is the one that receives everything.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using System.Collections.Generic;

public class MultiplayerController:
	MonoBehaviour,
	RealTimeMultiplayerListener
{
	/// <summary>
	/// Read elsewhere to switch between single-player and multiplayer behaviour; nothing in this
	/// class assigns it.
	/// </summary>
	public bool GameInProgress;
	private Invitation	_LastInvitation;		// Needed to accept/delcine the last received invitation
	private MultiplayerListener _Listener;

	/// <summary>
	/// Assignments through this property are logged, including the clears done by
	/// NullLastInvitation and DeclineInvitation.
	/// </summary>
	public Invitation LastInvitation
	{
		get
		{
			return	_LastInvitation;
		}
		set
		{
			GameManager.DebugLog( "**** LastInvitation changed" );
			_LastInvitation = value;
		}
	}
	/// <summary>
	/// The single receiver for forwarded callbacks; assigning a new one replaces the old, and
	/// MultiplayerIngameController sets itself here when a multiplayer race starts.
	/// </summary>
	public MultiplayerListener Listener
	{
		get
		{
			return	_Listener;
		}
		set
		{
			GameManager.DebugLog( "**** Listener changed" );
			_Listener = value;
		}
	}
	/// <summary>
	/// Gets the invitors player display name [for the last received invitation].
	/// </summary>
	/// <returns>The invitors player display name.</returns>
	public string	GetInvitorsPlayerDisplayName()
	{
        // With no held invitation, for example after DeclineInvitation, an empty name is returned
        // instead of reading Inviter.
        if (_LastInvitation == null)
        {
            return string.Empty;
        }
		return	_LastInvitation.Inviter.DisplayName;
	}
	public void NullLastInvitation()
	{
		LastInvitation = null;
	}
	public void Init()
	{
	}
    public void OnRoomSetupProgress(float percent)
    {
        GameManager.DebugLog("====================================================");
        GameManager.DebugLog("OnRoomSetupProgress: " + percent);
        GameManager.DebugLog("====================================================");
    }

    public void OnRoomConnected( bool success )
    {
        GameManager.DebugLog( "====================================================" );
        GameManager.DebugLog( "OnRoomConnected: " + success );
        GameManager.DebugLog( "====================================================" );
        // A failed connection is handled like a peer leaving: the room is left and the listener
        // hears a disconnect.
        if ( !success )
        {
            LeaveRoom();
            if ( _Listener != null )
            {
                _Listener.GameDisconnected();
            }
        }
        else
        {
			GameManager.DebugLog( "******** _Listener is" );
			GameManager.DebugLog( _Listener != null ? _Listener.ToString() : "null" );
            if ( _Listener != null )
            {
                // PlayersReady receives true only when the first entry of the connected
                // participant list has the local player's ParticipantId.
                List<Participant> participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
				_Listener.PlayersReady( participants[0].ParticipantId ==PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId );
            }
        }
    }

    public void OnLeftRoom()
    {
        GameManager.DebugLog("====================================================");
        GameManager.DebugLog("OnLeftRoom");
        GameManager.DebugLog("====================================================");
    }

    public void OnParticipantLeft( Participant participant )
    {
        GameManager.DebugLog("====================================================");
        GameManager.DebugLog("OnParticipantLeft");
        GameManager.DebugLog("====================================================");
		if ( _Listener != null )
		{
			_Listener.GameDisconnected();
		}
    }

    public void OnPeersConnected( string[] participantIds )
    {
        GameManager.DebugLog("====================================================");
        GameManager.DebugLog("OnPeersConnected");
        GameManager.DebugLog("====================================================");
    }

    public void OnPeersDisconnected(string[] participantIds)
    {
        GameManager.DebugLog("====================================================");
        GameManager.DebugLog("OnPeersDisconnected");
        GameManager.DebugLog("====================================================");
		if ( _Listener != null )
		{
			_Listener.GameDisconnected();
		}
    }

    /// <summary>
    /// Every message, reliable or not, goes to the listener with its sender id and raw bytes
    /// unchanged.
    /// </summary>
    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
	{
		if ( _Listener != null )
		{
			_Listener.MessageReceived( isReliable, senderId, data );
		}
    }

	public void	LeaveRoom()
	{
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}

	public void	CreateQuickGame()
	{
		// Both creation calls ask for exactly one opponent (minimum and maximum 1) with variant 0.
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 0, (RealTimeMultiplayerListener)GameManager.MultiplayerController);
	}
	public void	CreateInvitationGame()
	{
	    PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, GameManager.MultiplayerController);
	}
	public void	SendMessage( bool reliable, byte[] message )
	{
		// Goes to every other participant in the room; reliable selects guaranteed delivery rather
		// than the unreliable channel.
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll( reliable, message );
	}
	public void AcceptInvitation()
	{
		// Reads the invitation from the shared controller instance, so that instance's
		// LastInvitation must be set.
		PlayGamesPlatform.Instance.RealTime.AcceptInvitation( GameManager.MultiplayerController.LastInvitation.InvitationId, GameManager.MultiplayerController );
	}
	public void DeclineInvitation()
	{
		// Needs a held invitation; clearing it afterwards makes GetInvitorsPlayerDisplayName
		// return empty.
		PlayGamesPlatform.Instance.RealTime.DeclineInvitation( LastInvitation.InvitationId );
		LastInvitation = null;
	}
	/// <summary>
	/// Stored before the listener is notified so the listener can read the inviter's name or accept
	/// straight away; a newer invitation replaces an older one.
	/// </summary>
	public void InvitationReceived( Invitation invitation, bool shouldAutoAccept )
	{
		LastInvitation = invitation;

		if ( _Listener != null )
		{
			_Listener.InvitationReceived( shouldAutoAccept );
		}
    }
}
