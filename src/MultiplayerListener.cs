/// <summary>
/// Receives the race events that MultiplayerController passes on: the main menu before a race, the
/// level's controller during it.
/// </summary>
public interface MultiplayerListener
{
	void PlayersReady(bool show_level_select);
	void GameDisconnected();
	void MessageReceived(bool isReliable, string senderId, byte[] data);
	void InvitationReceived(bool shouldAutoAccept);
}
