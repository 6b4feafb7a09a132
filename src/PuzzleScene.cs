/// <summary>
/// Shared board definitions. The direction order is serialised in level data and block settings.
/// </summary>
public class PuzzleScene
{
	public enum PuzzleDir
	{
		None,
		Up,
		Down,
		Left,
		Right,
	}

	/// <summary>
	/// Cell offset of a direction; rows grow downward, so Up is y - 1.
	/// </summary>
	public static void DirOffset(PuzzleDir dir, out int dx, out int dy)
	{
		dx = 0;
		dy = 0;
		switch (dir)
		{
			case PuzzleDir.Up: dy = -1; break;
			case PuzzleDir.Down: dy = 1; break;
			case PuzzleDir.Left: dx = -1; break;
			case PuzzleDir.Right: dx = 1; break;
		}
	}
}
