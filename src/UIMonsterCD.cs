/*
 * Every frame it sets the bar's fill to the skill charge rate of the first monster in the first
 * puzzle scene, leaving the bar unchanged while either is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMonsterCD : MonoBehaviour
{
    [SerializeField]
    private Image bar;

    protected int mMonsterId;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        PuzzleSceneInstance scene = GameMain.Instance.GetScene(0);
        if (scene != null)
        {
            PuzzleMonster monster = GameMain.Instance.GetScene(0).GetMonster(0);
            if (monster != null)
                bar.fillAmount = monster.GetSkillChargeRate();
        }
    }
}
