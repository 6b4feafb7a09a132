using UnityEngine;

/// <summary>
/// The pet's admiration for the player's play, shown as its emotion (Animator "Emotion",
/// states emotion0 to emotion3).
/// </summary>
public class UIPlayerAdmire : MonoBehaviour
{
    public enum AdmireType
    {
        Normal = 0,
        Good,
        Great,
        Like,
    }

    // Combos made this level before each step up.
    public const int GoodCombo = 1;
    public const int GreatCombo = 3;
    public const int LikeCombo = 6;

    /// <summary>
    /// Grows with the combos the scene has made; Normal without a scene.
    /// </summary>
    public static AdmireType GetAdmire(PuzzleSceneInstance scene)
    {
        if (scene == null || scene.GamePuzzleInfo == null)
            return AdmireType.Normal;

        int combo = scene.GamePuzzleInfo.ComboCount;
        if (combo >= LikeCombo)
            return AdmireType.Like;
        if (combo >= GreatCombo)
            return AdmireType.Great;
        if (combo >= GoodCombo)
            return AdmireType.Good;
        return AdmireType.Normal;
    }
}
