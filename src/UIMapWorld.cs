/*
 * One world section of the level map. It spawns pooled GameLevel markers at the serialized
 * LevelList positions once the world is close enough to the unlocked range. InitUIMapWorldEvent
 * triggers Init on every listening world. UnlockMapWorldEvent lets the world whose index is one
 * above the event's index unlock and move the player icon. Level ids come from GameLevelManager's
 * per-world maximum plus the local position index.
 */
using UnityEngine;
using System.Collections.Generic;

public class InitUIMapWorldEvent : CitrusFramework.CitrusGameEvent
{
	public InitUIMapWorldEvent()
	{
    }
}

public class UnlockMapWorldEvent : CitrusFramework.CitrusGameEvent
{
    public int worldIndex;
    public UnlockMapWorldEvent(int index)
    {
        this.worldIndex = index;
    }
}

public class UIMapWorld : MonoBehaviour
{
    [SerializeField]
    private int worldNum = 0;

    [SerializeField]
    private List<Vector3> LevelList;
    [SerializeField]
    private RectTransform LevelLayer;

    public BezierCurve curve;

    private const float rotationSpeed = 40.0f;

    bool bInited = false;

    /// <summary>
    /// worldNum is one-based in the inspector. A worldNum of 0 gives -1, which InitLevels treats as
    /// a world numbered from level 1.
    /// </summary>
    private int worldIndex
    {
        get { return this.worldNum - 1; }
    }

    void Awake()
    {
        CitrusFramework.CitrusEventManager.instance.AddListener<InitUIMapWorldEvent>(this.OnInitUIMapWorldEvent);
        CitrusFramework.CitrusEventManager.instance.AddListener<UnlockMapWorldEvent>(this.OnUnlockMapWorldEvent);
    }

    void OnDestroy()
    {
        CitrusFramework.CitrusEventManager.instance.RemoveListener<InitUIMapWorldEvent>(this.OnInitUIMapWorldEvent);
        CitrusFramework.CitrusEventManager.instance.RemoveListener<UnlockMapWorldEvent>(this.OnUnlockMapWorldEvent);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init()
    {
        // A world is locked when its index exceeds the unlocked world plus one. Example: with
        // unlocked world 2, indices up to 3 still initialize.
        bool isLocked = (worldIndex > UserStatusManager.Instance.GetUnlockWorld() + 1);
        if (isLocked)
        {
            return;
        }

        InitLevels();
    }

    void InitLevels()
    {
        if (LevelLayer != null)
        {
            bInited = true;

            // Positions are spawned last to first, so under LevelLayer the first spawned child is
            // the last position. GetGameLevel relies on this reversed order.
            for (int i = LevelList.Count - 1; i >= 0; i--)
            {
                int LevelId = 0;
                if (worldIndex < 0)
                    LevelId = i + 1;
                else
                    LevelId = GameLevelManager.Instance.MaxLevelOnWorld(worldIndex) + i + 1;

                // Positions past the game's total level count are left empty.
                if (LevelId <= GameLevelManager.Instance.GetLevelCount())
                {
                    Vector3 pos = LevelList[i];
                    Transform t = PoolManager.Spawn("GameLevel", Vector3.zero, Quaternion.identity);

                    GameObject go = t.gameObject;
                    // SetParent with false keeps the spawned marker's local values, and the
                    // anchored position and 0.8 scale are applied in parent space.
                    t.SetParent(LevelLayer, false);
                    (t as RectTransform).anchoredPosition = pos;
                    t.localScale = Vector3.one * 0.8f;

                    go.GetComponent<GameLevel>().Refresh(LevelId);
                }
            }
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnInitUIMapWorldEvent(InitUIMapWorldEvent e)
    {
        Init();
    }

    void RefreshGameLevel()
    {
    }

    void OnUnlockMapWorldEvent(UnlockMapWorldEvent e)
    {
        // The handler reacts when the event's index equals this world's index minus one, and
        // UnlockWorld receives that same lower index.
        if (e.worldIndex == this.worldIndex - 1)
        {
            GameMenuMain.Instance.UnlockWorld(this.worldIndex - 1);

            GameLevelManager.Instance.ShowPopup = true;
            GameLevelManager.Instance.ForcePopup = true;
            GameMenuMain.Instance.MoveIconToLevel(UserStatusManager.Instance.GetClearedLevel());
        }
    }

    public void ShowUnLockUI()
    {
        GameMenuMain.Instance.ShowUnlockWorldView(worldIndex - 1);
    }

    public Vector3 GetLevelPosition(int localId, bool isTutorLevel)
    {
        // Tutorial positions are used as stored, while other positions are raised by half of
        // WorldCellLength before conversion to world space.
        if (isTutorLevel)
            return LevelLayer.TransformPoint(LevelList[localId]);
        else
            return LevelLayer.TransformPoint(LevelList[localId] + new Vector3(0, GameMenuMain.Instance.WorldCellLength * 0.5f, 0));
    }

    public GameLevel GetGameLevel(int index)
    {
        var levels = LevelLayer.GetComponentsInChildren<GameLevel>();
        // With every position spawned in reverse, index 1 maps to the last child, i.e. local
        // position 0. Example: 10 positions, index 1 gives levels[9].
        return levels[LevelList.Count - index];
    }
}
