using CitrusFramework;

/// <summary>
/// Shows the puzzle overlay, or hides its top, bottom and grid.
/// </summary>
public class PuzzleOverlayShowEvent : CitrusGameEvent
{
	public bool Show;
	public bool HideTop;
	public bool HideBottom;
	public bool HideGrid;

	public PuzzleOverlayShowEvent(bool show, bool hideTop, bool hideBottom, bool hideGrid)
	{
		Show = show;
		HideTop = hideTop;
		HideBottom = hideBottom;
		HideGrid = hideGrid;
	}
}
