/// <summary>
/// Base of every command sent to the game server. Its public fields are the command's body.
/// </summary>
public class ProtocolMessage
{
	public CmdType Type { get; private set; }

	public ProtocolMessage(CmdType type)
	{
		Type = type;
	}
}
