using CitrusFramework;

/// <summary>
/// Shows or hides the input shield; bImage shows its children.
/// </summary>
public class BlockUserInput : CitrusGameEvent
{
	public bool bBlockInput;
	public bool bImage;

	public BlockUserInput(bool block, bool image = true)
	{
		bBlockInput = block;
		bImage = image;
	}
}
