// Stand-in for the Google Play Games plug-in: sign-in, leaderboards, achievements (answering the
// engine's Social calls once activated) and real-time multiplayer rooms. Nothing goes over a
// network: the other player is played by the host through the public Opponent* members of
// PlayGamesPlatform.Instance.RealTime.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// The one platform object of the process. It keeps the sign-in state, the latest
	/// configuration and the real-time client with its room.
	/// </summary>
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

		private readonly PlayGamesLocalUser user;
		private readonly RealTimeMultiplayerClient realTime;
		private PlayGamesClientConfiguration configuration;

		private PlayGamesPlatform()
		{
			user = new PlayGamesLocalUser();
			realTime = new RealTimeMultiplayerClient(this);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				return instance;
			}
		}

		public static bool DebugLogEnabled;

		/// <summary>
		/// Keeps the given configuration; a later call replaces it.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance.configuration = configuration;
		}

		/// <summary>
		/// Makes this platform the one the engine's Social calls go to.
		/// </summary>
		public static void Activate()
		{
			UnityEngine.Social.Active = instance;
		}

		public PlayGamesClientConfiguration Configuration
		{
			get
			{
				return configuration;
			}
		}

		public RealTimeMultiplayerClient RealTime
		{
			get
			{
				return realTime;
			}
		}

		public ILocalUser localUser
		{
			get
			{
				return user;
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool success = user.authenticated;
			if (success)
			{
				Debug.Log("Play Games: score " + score.ToString(CultureInfo.InvariantCulture) + " reported to " + board);
			}
			else
			{
				Debug.Log("Play Games: not signed in, score " + score.ToString(CultureInfo.InvariantCulture) + " not reported to " + board);
			}
			if (callback != null)
			{
				callback(success);
			}
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool success = user.authenticated;
			string amount = progress.ToString(CultureInfo.InvariantCulture);
			if (success)
			{
				Debug.Log("Play Games: achievement " + achievementID + " progress " + amount + " reported");
			}
			else
			{
				Debug.Log("Play Games: not signed in, achievement " + achievementID + " progress " + amount + " not reported");
			}
			if (callback != null)
			{
				callback(success);
			}
		}

		public void ShowLeaderboardUI()
		{
			if (user.authenticated)
			{
				Debug.Log("Play Games: leaderboards shown");
			}
			else
			{
				Debug.Log("Play Games: not signed in, leaderboards not shown");
			}
		}

		public void ShowAchievementsUI()
		{
			if (user.authenticated)
			{
				Debug.Log("Play Games: achievements shown");
			}
			else
			{
				Debug.Log("Play Games: not signed in, achievements not shown");
			}
		}
	}

	/// <summary>
	/// The player on this device. Signing in always succeeds and lasts for the process.
	/// </summary>
	public class PlayGamesLocalUser : ILocalUser
	{
		private bool signedIn;

		public bool authenticated
		{
			get
			{
				return signedIn;
			}
		}

		public void Authenticate(Action<bool> callback)
		{
			if (signedIn)
			{
				Debug.Log("Play Games: already signed in");
			}
			else
			{
				signedIn = true;
				Debug.Log("Play Games: signed in");
			}
			if (callback != null)
			{
				callback(true);
			}
		}
	}

	/// <summary>
	/// Real-time multiplayer: at most one room at a time, and the invitations not yet answered.
	/// The room's creator is participant "p1", the other player "p2".
	/// </summary>
	public class RealTimeMultiplayerClient
	{
		private const string CreatorId = "p1";
		private const string JoinerId = "p2";
		private const string LocalPlayerName = "Player";
		private const string UnknownOpponentName = "Opponent";

		private class Room
		{
			public Participant Self;
			public Participant Opponent;
			public bool Connected;
			public RealTimeMultiplayerListener Listener;
		}

		private readonly PlayGamesPlatform platform;
		private readonly Dictionary<string, Invitation> invitations = new Dictionary<string, Invitation>();
		private Room room;
		private int invitationCount;

		public RealTimeMultiplayerClient(PlayGamesPlatform platform)
		{
			this.platform = platform;
		}

		public void CreateQuickGame(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener)
		{
			OpenOwnRoom(listener);
		}

		public void CreateWithInvitationScreen(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener)
		{
			OpenOwnRoom(listener);
		}

		/// <summary>
		/// Joins the inviter's room as its second participant; it waits until the inviter joins.
		/// </summary>
		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
		{
			Invitation invitation;
			if (invitationId == null || !invitations.TryGetValue(invitationId, out invitation))
			{
				Debug.Log("Play Games: no invitation " + invitationId + " to accept");
				return;
			}
			invitations.Remove(invitationId);
			OpenRoom(JoinerId, invitation.Inviter, listener);
			Debug.Log("Play Games: invitation " + invitationId + " accepted, joined " + invitation.Inviter.DisplayName + "'s room, waiting for it to connect");
		}

		public void DeclineInvitation(string invitationId)
		{
			if (invitationId != null && invitations.Remove(invitationId))
			{
				Debug.Log("Play Games: invitation " + invitationId + " declined");
			}
			else
			{
				Debug.Log("Play Games: no invitation " + invitationId + " to decline");
			}
		}

		/// <summary>
		/// Both participants of the connected room in order of id (the creator first); empty
		/// while no room is connected.
		/// </summary>
		public List<Participant> GetConnectedParticipants()
		{
			List<Participant> participants = new List<Participant>();
			if (room != null && room.Connected)
			{
				participants.Add(room.Self);
				participants.Add(room.Opponent);
				participants.Sort(delegate(Participant a, Participant b)
				{
					return string.CompareOrdinal(a.ParticipantId, b.ParticipantId);
				});
			}
			return participants;
		}

		/// <summary>
		/// The local player in the current room, or null when there is no room.
		/// </summary>
		public Participant GetSelf()
		{
			if (room == null)
			{
				return null;
			}
			return room.Self;
		}

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			Debug.Log("Play Games: sent" + HexWithLeadingSpace(data));
		}

		public void LeaveRoom()
		{
			if (room == null)
			{
				Debug.Log("Play Games: no room to leave");
				return;
			}
			RealTimeMultiplayerListener listener = room.Listener;
			room = null;
			Debug.Log("Play Games: left the room");
			if (listener != null)
			{
				listener.OnLeftRoom();
			}
		}

		// ---- The host's side: the other player's actions ----

		/// <summary>
		/// The other player enters the waiting room, which connects.
		/// </summary>
		public void OpponentJoin()
		{
			if (room == null)
			{
				Debug.Log("Play Games: no room to join");
				return;
			}
			if (room.Connected)
			{
				Debug.Log("Play Games: the room is already connected");
				return;
			}
			room.Connected = true;
			Debug.Log("Play Games: room connected with " + room.Opponent.DisplayName);
			if (room.Listener != null)
			{
				room.Listener.OnRoomConnected(true);
			}
		}

		/// <summary>
		/// The other player leaves the connected room, which is then gone.
		/// </summary>
		public void OpponentLeave()
		{
			if (room == null || !room.Connected)
			{
				Debug.Log("Play Games: no opponent to leave");
				return;
			}
			Room left = room;
			room = null;
			Debug.Log("Play Games: " + left.Opponent.DisplayName + " left the room");
			if (left.Listener != null)
			{
				left.Listener.OnParticipantLeft(left.Opponent);
			}
		}

		/// <summary>
		/// A player named name invites the local player; the invitation goes to the delegate of
		/// the latest configuration.
		/// </summary>
		public void OpponentInvite(string name, bool autoAccept)
		{
			invitationCount++;
			string id = "inv" + invitationCount.ToString(CultureInfo.InvariantCulture);
			Invitation invitation = new Invitation(id, new Participant(CreatorId, name));
			PlayGamesClientConfiguration configuration = platform.Configuration;
			InvitationReceivedDelegate receiver = configuration == null ? null : configuration.InvitationDelegate;
			if (receiver == null)
			{
				Debug.Log("Play Games: invitation " + id + " from " + name + " dropped, nobody receives invitations");
				return;
			}
			invitations[id] = invitation;
			Debug.Log("Play Games: invitation " + id + " from " + name + " received" + (autoAccept ? " (auto-accept)" : ""));
			receiver(invitation, autoAccept);
		}

		/// <summary>
		/// The other player sends data to the connected room.
		/// </summary>
		public void OpponentSend(byte[] data)
		{
			if (room == null || !room.Connected)
			{
				Debug.Log("Play Games: no connected room, message dropped");
				return;
			}
			Debug.Log("Play Games: received" + HexWithLeadingSpace(data) + " from " + room.Opponent.DisplayName);
			if (room.Listener != null)
			{
				room.Listener.OnRealTimeMessageReceived(true, room.Opponent.ParticipantId, data);
			}
		}

		private void OpenOwnRoom(RealTimeMultiplayerListener listener)
		{
			OpenRoom(CreatorId, new Participant(JoinerId, UnknownOpponentName), listener);
			Debug.Log("Play Games: room created, waiting for an opponent");
		}

		/// <summary>
		/// Leaves the room there is, then enters a new one as participant selfId.
		/// </summary>
		private void OpenRoom(string selfId, Participant opponent, RealTimeMultiplayerListener listener)
		{
			if (room != null)
			{
				LeaveRoom();
			}
			room = new Room();
			room.Self = new Participant(selfId, LocalPlayerName);
			room.Opponent = opponent;
			room.Listener = listener;
		}

		private static string HexWithLeadingSpace(byte[] data)
		{
			StringBuilder text = new StringBuilder();
			if (data != null)
			{
				foreach (byte b in data)
				{
					text.Append(' ');
					text.Append(b.ToString("X2", CultureInfo.InvariantCulture));
				}
			}
			return text.ToString();
		}
	}
}
