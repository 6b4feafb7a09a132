/// <summary>
/// A friend request between two players: the other player's id and where the request stands.
/// </summary>
public class MessageData {
	public enum MState {
		Request,	// sent by this player, waiting for the other side
		Confirm,	// accepted: the two are friends
	}

	public string UDID = string.Empty;
	public MState State = MState.Request;

	public MessageData() {
	}

	public MessageData( string udid, MState state ) {
		UDID = udid;
		State = state;
	}
}
