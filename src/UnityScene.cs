/*
 * Base scene component that records the most recently awakened instance as the current scene and
 * lifts objects above other UI in two ways. One way re-parents an object under the highlight
 * layer, remembering its old parent, sibling index and local z. The other forces a Canvas sort
 * order, adds a GraphicRaycaster and moves the object to the highlight layer's z. RemoveAllHilite
 * undoes both kinds in one call and clears the caches, so each highlight is undone at most once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UnityScene : MonoBehaviour
{
    /// <summary>
    /// Records where a re-parented object came from, so RemoveAllHilite can put it back under the
    /// same parent, at the same sibling index and local z.
    /// </summary>
    private struct HiliteObjCache
    {
        public Transform T;
        public int Idx;
        public float zOrder;
        public HiliteObjCache(Transform t, int i, float z) { T=t;Idx=i;zOrder=z; }
    }

    public enum SceneType
    {
        None,
        GameStarting,
        GameLoading,
        GameMainMenu,
        GamePuzzleMain,

        Count
    }

    //! Scene type
    public SceneType CurrentSceneType = SceneType.None;

    //! A layer to cover the whole screen
    public Transform FaderLayer;

    //! A layer to show popup and highlighted items
    [SerializeField]
    private Transform HiliteLayer;

    //! Background music 
    [SerializeField]
    protected AudioClip BGMClip;

    //! Popup pools
    [SerializeField]
    protected List<GameObject> Pools;

    //! Pool of objs requiring canvas overrides
    private List<Canvas> OverideCanvasPool = new List<Canvas>();
    //! Pool of objs requiring canvas overrides
    private List<GraphicRaycaster> OverideRaycasterPool = new List<GraphicRaycaster>();
    //! Cache the original z position of an overriden canvas obj
    private Dictionary<GameObject, float> OverrideZCache = new Dictionary<GameObject,float>();

    /// <summary>
    /// Base sort order for canvas overrides; HiliteObject adds priorityBias to it, so a bias of 5
    /// gives order 1105.
    /// </summary>
    private const int DefaultSortingOrder = 1100;

    // Dictionary to remember hilited objects
    private Dictionary<GameObject, HiliteObjCache> mHilitedObjDic = new Dictionary<GameObject, HiliteObjCache>();

    //! Get the background layer
    protected Transform GetFaderLayer()
    {
        return FaderLayer;
    }

    //! Get the dynamic current scene
    static protected UnityScene smCurrentScene;
    public static UnityScene GetCurrentScene()
    {
        return smCurrentScene;
    }		
    public static UnitySceneWithCommonPopups GetCurrentSceneWithCommonPopups()
    {
        return smCurrentScene as UnitySceneWithCommonPopups;
    }

    /// <summary>
    /// Reuses an existing Canvas and GraphicRaycaster or adds new ones; the raycaster lets the
    /// re-sorted canvas still take UI clicks.
    /// </summary>
    protected void AddComponentOveride(GameObject component, int sortingOrder = DefaultSortingOrder, string layerName = "PopUpMenu")
    {
        Canvas canvas = component.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = component.AddComponent<Canvas>();
        }
        OverideCanvasPool.Add(canvas);
        canvas.overrideSorting = true;
        canvas.sortingLayerName = layerName;
        canvas.sortingOrder = sortingOrder;

        GraphicRaycaster gr = component.GetComponent<GraphicRaycaster>();
        if(gr == null)
        {
            gr = component.AddComponent<GraphicRaycaster>();
        }
        OverideRaycasterPool.Add(gr);

        // Each object can be overridden only once until RemoveCanvasOverrides clears the cache,
        // because Dictionary.Add throws on a duplicate key.
        OverrideZCache.Add(component,component.transform.position.z);
        component.transform.position = new Vector3(component.transform.position.x,component.transform.position.y,HiliteLayer.position.z);
        component.SetActive(false);
        component.SetActive(true);
    }
    protected void RemoveCanvasOverrides()
    {
        // Only sorting is turned off; the Canvas and GraphicRaycaster components stay attached to
        // the objects.
        foreach(Canvas c in OverideCanvasPool)
        {
            c.overrideSorting = false;
        }
        OverideCanvasPool.Clear();

        foreach (KeyValuePair<GameObject, float> p in OverrideZCache)
        {
            p.Key.transform.position= new Vector3(p.Key.transform.position.x,p.Key.transform.position.y,p.Value);
        }
        OverrideZCache.Clear();
        
    }

    // Hilite an object
    public void HiliteObject(GameObject obj, bool useCanvasOverride = false, int priorityBias = 0)
    {
        if (useCanvasOverride == true)
        {
            AddComponentOveride(obj, UnityScene.DefaultSortingOrder + priorityBias, "PopUpMenu");
        }
        else
        {

            // If it aint belong to the hilite layer yet
            if (obj.transform.parent != HiliteLayer)
            {
                // Objects already under HiliteLayer get no cache entry, so RemoveAllHilite leaves
                // them where they are.
                mHilitedObjDic.Add(obj, new HiliteObjCache(obj.transform.parent, obj.transform.GetSiblingIndex(), obj.transform.localPosition.z));
                obj.transform.SetParent(HiliteLayer, true);
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 0f);
            }
        }
    }

    // Remove all hilites
    public void RemoveAllHilite()
    {
        RemoveCanvasOverrides();

        foreach (KeyValuePair<GameObject, HiliteObjCache> p in mHilitedObjDic)
        {
            // Objects moved off the highlight layer since being highlighted stay where they are,
            // though their entry is still dropped.
            if(p.Key.transform.parent == HiliteLayer)
            {
                p.Key.transform.SetParent(p.Value.T);
                p.Key.transform.SetSiblingIndex(p.Value.Idx);
                p.Key.transform.localPosition = new Vector3(p.Key.transform.localPosition.x, p.Key.transform.localPosition.y, p.Value.zOrder);
            }
        }
        mHilitedObjDic.Clear();
    }

    public bool IsHilited(GameObject obj)
    {
        // Reports only re-parented highlights; objects lifted with a canvas override are not
        // tracked in this dictionary.
        return mHilitedObjDic.ContainsKey(obj);
    }

    /// <summary> Notifies scene that awake function is called. </summary>
    protected virtual void Awake()
    {
        // The last scene to awake becomes the static current scene, so subclasses that override
        // Awake must call base.Awake to keep this.
        smCurrentScene = this;
    }

	public Transform GetHighlightLayer()
	{
		return HiliteLayer;
	}
}
