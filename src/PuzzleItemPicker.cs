using UnityEngine;
using CitrusFramework;
/// <summary>
/// Base for item buttons on the puzzle screen, where a tap toggles picking. If this item is the one
/// being picked, the tap cancels it. If no item is picked and the pet is idle or in ready-skill
/// idle, the tap checks usability and stock, then calls StartPick, which raises the top info,
/// highlights the button and calls the virtual DoPick. The static smCurrentItem is shared by all
/// pickers, so only one item is in picking mode at a time; PickEnd after a use or CancelPick ends
/// it.
/// </summary>
public class PuzzleItemPicker : MonoBehaviour, GameMain.ScreenPicker
{    
    //members
    protected static PuzzleItemPicker smCurrentItem;

    [SerializeField]
    UIGameTopInfo.UITopInfoEvent.Type TopUIInfo;
    [SerializeField]
    protected string ItemInfoText;    //map from item id to item information
    [SerializeField]
    protected string ItemTitleText;
    [SerializeField]
    protected Sprite Icon;

    protected ParticleSystem mParticle = null;
    protected int mUsedCount = 0;    
    [SerializeField]
    protected int UseLimit = 1;

    protected virtual void Awake()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(()=>{
            if (GameMain.Instance.CanPlayerClick())
            {
                // While a tutorial is running, a second tap on the active item is ignored instead
                // of cancelling.
                if (GameMain.Instance.IsPicking() && smCurrentItem == this)
                {
//两阶段拾取
                    if (GameTutorialManager.Instance.RunTutorial)
                    {
                        return;
                    }
                    CancelPick();
                    smCurrentItem = null;
                }
                else if(smCurrentItem == null)
//允许道具间搭载
                {
                   if (GameMain.Instance.PetInstance.IsInIdle() || GameMain.Instance.PetInstance.IsInReadySkillIdle())
                     {
                        if (!ItemCanUse())
                        {
                            GameSoundManager.Instance.Play(GameSoundManager.Instance.defaultButtonInvalidSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
                            return;
                        }
                        if (!ItemAmountEnough())
                        {
                            ShowOutOfStock();
                            return;
                        }
                        // smCurrentItem is set after StartPick, so DoPick overrides still see it
                        // as null.
                        StartPick();
                        smCurrentItem = this;
                     }
                }
            }
        });
        // StartPick, CancelPick and PickEnd call Play or Stop on this without a null check, so a
        // ParticleSystem must exist under the button.
        mParticle = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Runs on GameResetEvent while enabled, re-enabling the button and clearing the use count.
    /// </summary>
    public void Reset(GameMain.GameResetEvent e)
    {
        GetComponent<UnityEngine.UI.Button>().enabled = true;
        mUsedCount = 0;
    }

    public virtual bool ItemAmountEnough()
    {
        return true;
    }

    public virtual void ShowOutOfStock()
    {
    }

    public virtual bool ItemCanUse()
    {
        return true;
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<GameMain.GameResetEvent>(Reset);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<GameMain.GameResetEvent>(Reset);
    }

    public virtual bool OnPickNode(PuzzleNodeInstance node)
    {
        PickEnd();
        return true;
    }


    public virtual bool DarkOnPanOrNode()
    {
        return true;
    }

    protected void PickEnd()
    {
        UnityScene.GetCurrentScene().RemoveAllHilite();
        CitrusEventManager.instance.Raise(new UIGameTopInfo.UITopInfoEvent(false, UIGameTopInfo.UITopInfoEvent.Type.None, null, null, null));
        GameMain.Instance.EndPicking(this);
        mParticle.Stop();
        // PickEnd clears smCurrentItem itself, while CancelPick leaves that to its caller.
        smCurrentItem = null;
    }

    public void StartPick()
    {
        if (GameMain.Instance.CanPlayerClick())
        {
            GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.SKILLSELECT_2);
            CitrusEventManager.instance.Raise(new UIGameTopInfo.UITopInfoEvent(true, TopUIInfo, ItemInfoText, Icon, ItemTitleText));
            UnityScene.GetCurrentScene().HiliteObject(gameObject, true, 0);            
            GameMain.Instance.PetInstance.PreparePuzzleItem();
            DoPick();
            mParticle.Play();
        }
    }

    public void CancelPick()
    {
        CitrusEventManager.instance.Raise(new UIGameTopInfo.UITopInfoEvent(false, UIGameTopInfo.UITopInfoEvent.Type.None, null, null, null));
        UnityScene.GetCurrentScene().RemoveAllHilite();
        GameMain.Instance.EndPicking(this);
        GameMain.Instance.PetInstance.CancelPuzzleItem();
        mParticle.Stop();
    }

    /// <summary>
    /// The default enters picking mode; subclasses may instead act at once and never pick.
    /// </summary>
    public virtual void DoPick()
    {
        GameMain.Instance.StartPicking(this);
    }
}
