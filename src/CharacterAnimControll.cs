/*
 * Drives a character's Animator and sounds in the puzzle game, following the first ally's skill
 * readiness and the admire value of scene 0. Awake caches the Animator and copies the ally's first
 * skill description into SkillInfoText. Update sets the Emotion parameter each frame, raises
 * ReadyCast with a sound when the ally can cast while idle, and now and then plays idle
 * flourishes. Taps go through TouchPet, which casts, cancels a pending skill or plays a touch
 * reaction. DoCast raises CastSkillDoneEvent after PuzzleFXDelay. The state names checked here
 * must match the controller's states.
 */
using System;
using UnityEngine;
using CitrusFramework;


[RequireComponent(typeof(Animator))]
public class CharacterAnimControll : MonoBehaviour
{
    /// <summary>
    /// Raised when a cast's delay ends, carrying the hit effect name and an optional sound for
    /// listeners to play.
    /// </summary>
    public class CastSkillDoneEvent : CitrusGameEvent
    {
        public string HitEffName;
        public AudioClip SFX;

        public CastSkillDoneEvent(string hitEff, AudioClip clip = null)
        {
            HitEffName = hitEff;
            SFX = clip;
        }
    }

    private Animator animator;
    [SerializeField]
    private GameObject AttackingPoint;
    [SerializeField]
    private string AttackingEff = String.Empty;
    [SerializeField]
    private AudioClip CastSFX;
    [SerializeField]
    private AudioClip HitSFX;

    //SkillCharged
    [SerializeField]
    private AudioClip ReadySFX;
    [SerializeField]
    private AudioClip ToCastReady;
    [SerializeField]
    private AudioClip CastReadyIdle;

    [SerializeField]
    private AudioClip[] IdleSFX;
    [SerializeField]
    private AudioClip[] IdleClickedSFX;
    [SerializeField]
    private AudioClip StartLevelSFX;


    public string CharingEff = string.Empty;
    public int AllyId = 1;
    [SerializeField]
    private UIGameTopInfo.UITopInfoEvent.Type TopUiInfo;
    [SerializeField]
    public string SkillInfoText;

    [SerializeField]
    private string SkillTitleText;
    [SerializeField]
    private Sprite Icon;

    [SerializeField]
    private float WeaponFXDelay = 0.1f;
    [SerializeField]
    private float PuzzleFXDelay = 0.5f;

    public Transform Item4Mouth;

    void Awake()
    {
        animator = GetComponent<Animator>();

        // Only the ally's first skill id is read; zero or below means no skill, so SkillInfoText
        // keeps its serialized text.
        int sid = GameSkillManager.Instance.LoadAlly(AllyId).SkillId[0];

        if (sid > 0)
        {
            SkillInfoText = GameSkillManager.Instance.LoadSkill(sid).Desc;
        }
    }

    void Update()
    {
        // Emotion and ready-cast checks run only in the main puzzle scene before the game ends;
        // anywhere else Emotion is set to -1.
        if ((UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain)
          && GameMain.Instance.State != GameMain.GameState.Ending)
        {
            UIPlayerAdmire.AdmireType iconIndex = UIPlayerAdmire.GetAdmire(GameMain.Instance.GetScene(0));
            // During both last-bonus states the emotion is forced to Like, whatever the admire
            // value.
            if (GameMain.Instance.State == GameMain.GameState.InLastBouns || GameMain.Instance.State == GameMain.GameState.LastBonusStart)
            {
                iconIndex = UIPlayerAdmire.AdmireType.Like;
            }
            animator.SetInteger("Emotion", (int)iconIndex);

            // The trigger and ReadySFX repeat on every frame where all three conditions hold,
            // unless ReadyCast moves the Animator out of the states IsInIdle checks.
            bool ready = GameMain.Instance.GetScene(0).GetAlly(0) != null && GameMain.Instance.GetScene(0).GetAlly(0).CanCastSkill();
            if (ready && IsInIdle() && GameMain.Instance.IsGameRunning())
            {
                animator.SetTrigger("ReadyCast");
                GameSoundManager.Instance.Play(ReadySFX);
            }
        }
        else
        {
            GetComponent<Animator>().SetInteger("Emotion", -1);
        }

        // Each of the three rolls has a 1 in 3000 chance per frame, so about 1 in 1000 frames
        // starts a flourish, roughly every 17 seconds at 60 frames per second.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            if (UnityEngine.Random.Range(0, 3000) == 0)
            {
                animator.SetTrigger("IdleShow0");
            }

            if (UnityEngine.Random.Range(0, 3000) == 1)
            {
                animator.SetTrigger("IdleShow1");
            }

            if (UnityEngine.Random.Range(0, 3000) == 2)
            {
                animator.SetTrigger("IdleShow2");
            }
        }
    }

    /// <summary>
    /// Taps count only in idle, skill-ready, item-preparing or emotion states.
    /// </summary>
    public bool CanPlayerClick()
    {
        return IsInIdle() || IsInReadySkillIdle()
            || animator.GetCurrentAnimatorStateInfo(0).IsName("ReadySkill2")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("SkillCharged")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("PreparePuzzleItem")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("emotion0")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("emotion1")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("emotion2")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("emotion3");
    }

    public void StartLevel()
    {
        animator.SetTrigger("Start");
    }

    public void PreparePuzzleItem()
    {
        animator.SetTrigger("PreparePuzzleItem");
		GameSoundManager.Instance.Play (GameMain.Instance.SFXCharaSkillClicked);
    }

    public void CancelPuzzleItem()
    {
        animator.SetTrigger("CancelPuzzleItem");
		GameSoundManager.Instance.Play (GameMain.Instance.SFXCharaSkillCancel);
    }

    /// <summary>
    /// id is appended to the trigger name, so "3" sets UsePuzzleItem3; only x and y move, and z is
    /// kept.
    /// </summary>
    public void DoPuzzleItem(string id, Vector2 position, bool doPosChange = true)
    {
        if (doPosChange)
        {
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }
        animator.SetTrigger("UsePuzzleItem" + id);
    }

    public void QuitToStamp()
    {
        animator.SetTrigger("JumpToStamp");
    }

    public void DoEntry()
    {
        animator.SetTrigger("SceneEntry");

        // StartLevelSFX plays 1.1 seconds after the entry trigger, on a timer run on
        // GameMain.Instance.
        UnityTimer.Start(GameMain.Instance, 1.1f, () =>
        {
            GameSoundManager.Instance.Play(StartLevelSFX);
        });
    }

    public void DoSelected()
    {
        animator.SetTrigger("Selected");
    }

    public void DoLastBonus()
    {
        // The parent object moves under the menu pop-up layer and keeps its world position; the
        // trigger is skipped while LastBonus already plays, so repeated calls don't restart it.
        transform.parent.SetParent(GameMain.Instance.MenuPopUpLayer, true);

        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("LastBonus"))
        {
            animator.SetTrigger("LastBonus");
        }
    }

    public bool IsInIdle()
    {
        // False during any layer 0 transition, even from one idle state to another.
        return !animator.IsInTransition(0)
            && (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("IdleShow0")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("IdleShow1")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("IdleShow2")
            || animator.GetCurrentAnimatorStateInfo(0).IsName("IdleShow3"));
    }

    public bool IsInReadySkillIdle()
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName("SkillChargedIdle");
    }

    public void TouchPet()
    {
        // In SkillChargedIdle a tap casts; in ReadySkill2 it cancels, but not while a tutorial
        // runs. The idle touch reaction below is checked on its own.
        PuzzleMonster monster = GameMain.Instance.GetScene(0).GetAlly(0);
        if (monster != null && monster.CanCastSkill())
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("SkillChargedIdle"))
            {
                monster.CastSkill();
                CastSkill1();

                //do have tutorial, send to control button.
                GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);

                // Shows the top info panel with this skill's text, icon and title; CancelSkill and
                // DoCast hide it again with a false event.
                CitrusEventManager.instance.Raise(new UIGameTopInfo.UITopInfoEvent(true, TopUiInfo, SkillInfoText, Icon, SkillTitleText));
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ReadySkill2"))
            {
                if (!GameTutorialManager.Instance.RunTutorial)
                {
                    monster.CancelSkill();
                    CancelSkill();
                }
            }
        }

        if (IsInIdle())
        {
            animator.SetTrigger("TouchPet");
            // A random clip from IdleClickedSFX plays; an empty array means the touch is silent.
            if (IdleClickedSFX.Length > 0)
            {
                GameSoundManager.Instance.Play(
                  IdleClickedSFX[UnityEngine.Random.Range(0, IdleClickedSFX.Length)]);
            }
        }
    }

    public void CancelSkill()
    {
        CitrusEventManager.instance.Raise(new UIGameTopInfo.UITopInfoEvent(false, UIGameTopInfo.UITopInfoEvent.Type.None, null, null, null));
        animator.SetTrigger("SkillCancel");
        GameSoundManager.Instance.Stop(CastReadyIdle);
    }

    public void OnCastReadyIdle()
    {
        // Started by OnSkillReadyIdle when its state is entered, and stopped by CancelSkill or
        // DoCast.
        GameSoundManager.Instance.Play(CastReadyIdle, 0f, false);
    }

    public void CastSkill1()
    {
        GameSoundManager.Instance.Play(ToCastReady);
        animator.SetTrigger("CastSkill1");
    }

    public void Cry()
    {
        animator.SetTrigger("Cry");
    }

    public void ForceIdle()
    {
        animator.SetTrigger("ForceIdle");
    }

    public void GetAllSkin()
    {
        animator.SetTrigger("GetPet");
    }

    public void DoCast(float x, float y)
    {
        GameSoundManager.Instance.Stop(CastReadyIdle);
        CitrusEventManager.instance.Raise(new UIGameTopInfo.UITopInfoEvent(false, UIGameTopInfo.UITopInfoEvent.Type.None, null, null, null));
        animator.SetFloat("ShotX", x);
        animator.SetFloat("ShotY", y);
        animator.SetTrigger("DoCast");
        GameSoundManager.Instance.Play(CastSFX);

        // HitSFX is sent only when CastSFX is unset, so it stands in for a missing cast sound
        // rather than adding to it.
        var callback = new Callback(() =>
        {
            CitrusEventManager.instance.Raise(
                new CastSkillDoneEvent(AttackingEff, CastSFX == null ? HitSFX : null));
        });

        UnityTimer.Start(GameMain.Instance, PuzzleFXDelay, callback);
    }

    public void StartMove()
    {
        animator.SetTrigger("Move");
    }

    public void EndMove()
    {
        animator.SetTrigger("MoveEnd");
    }
}
