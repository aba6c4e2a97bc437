// Stand-in for the Google Play Games plug-in's basic API: the client configuration (with the
// delegate that receives incoming invitations) and the real-time multiplayer types the scripts
// use (Participant, Invitation, RealTimeMultiplayerListener).
using System;

namespace GooglePlayGames.BasicApi
{
	using GooglePlayGames.BasicApi.Multiplayer;

	/// <summary>
	/// Called when an invitation arrives; shouldAutoAccept is true when the player already chose
	/// to accept it.
	/// </summary>
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

	/// <summary>
	/// The settings given to PlayGamesPlatform.InitializeInstance.
	/// </summary>
	public class PlayGamesClientConfiguration
	{
		private readonly InvitationReceivedDelegate invitationDelegate;

		private PlayGamesClientConfiguration(Builder builder)
		{
			invitationDelegate = builder.InvitationDelegate;
		}

		public InvitationReceivedDelegate InvitationDelegate
		{
			get
			{
				return invitationDelegate;
			}
		}

		public class Builder
		{
			private InvitationReceivedDelegate invitationDelegate;

			public Builder()
			{
			}

			public InvitationReceivedDelegate InvitationDelegate
			{
				get
				{
					return invitationDelegate;
				}
			}

			public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
			{
				this.invitationDelegate = invitationDelegate;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(this);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>
	/// A player in a real-time room.
	/// </summary>
	public class Participant
	{
		private readonly string participantId;
		private readonly string displayName;

		public Participant(string participantId, string displayName)
		{
			this.participantId = participantId;
			this.displayName = displayName;
		}

		public string ParticipantId
		{
			get
			{
				return participantId;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}
	}

	/// <summary>
	/// An invitation to join another player's room.
	/// </summary>
	public class Invitation
	{
		private readonly string invitationId;
		private readonly Participant inviter;

		public Invitation(string invitationId, Participant inviter)
		{
			this.invitationId = invitationId;
			this.inviter = inviter;
		}

		public string InvitationId
		{
			get
			{
				return invitationId;
			}
		}

		public Participant Inviter
		{
			get
			{
				return inviter;
			}
		}
	}

	/// <summary>
	/// Receives the events of a real-time room.
	/// </summary>
	public interface RealTimeMultiplayerListener
	{
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnParticipantLeft(Participant participant);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}
}
