using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pictures for the UI: target icons and players' portraits.
/// </summary>
public static class UIUtilityManager
{
	public const string TargetPicFolder = "Puzzle/Targets/";

	/// <summary>
	/// Resources path of a target's icon; collectibles have one per collection id.
	/// </summary>
	public static string GetPicPath(GameMain.TargetType type, int collectionId)
	{
		if (type == GameMain.TargetType.Spice)
			return TargetPicFolder + type.ToString() + collectionId;
		return TargetPicFolder + type.ToString();
	}

	/// <summary>
	/// Portrait sprite from the JPG bytes kept for a player; null when there are none.
	/// </summary>
	public static Sprite GetUserSprite(List<byte> icon)
	{
		if (icon == null || icon.Count == 0)
			return null;
		Texture2D tex = new Texture2D(2, 2);
		tex.LoadImage(icon.ToArray());
		return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);
	}

	public static bool IsSamePicture(Texture2D a, Texture2D b)
	{
		if (a == null || b == null)
			return false;
		if (a == b)
			return true;
		return a.width == b.width && a.height == b.height && a.EncodeToJPG().SequenceEqual(b.EncodeToJPG());
	}
}
