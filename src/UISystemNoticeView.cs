/*
 * Rebuilds the notice grid once, in Start. It destroys the existing children, then instantiates
 * one cell for each key from 1 to MaxCell that NoticeDic contains.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UISystemNoticeView : MonoBehaviour {

    public Image                largeImage;
    public GridLayoutGroup      grid;
    public GameObject           cellPrefab;

    const int MaxCell = 3;

	// Use this for initialization
	void Start () {
        int count = grid.transform.childCount;

        for(int i = count - 1; i >= 0; i--) 
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        
        System.Collections.Generic.Dictionary<int, GameDataManager.IDataWrapper> notices = GameNoticeManager.Instance.NoticeDic;

        for (int i = 0; i < MaxCell; i++)
        {
            // Keys are 1-based and sprite indices 0-based. Missing keys are skipped, so keys 1 and
            // 3 give two cells with sprites 0 and 2.
            if (notices.ContainsKey(i+1))
            {
                GameDataNotice data = notices[i+1] as GameDataNotice;
              
                GameObject cellObj = GameObject.Instantiate(cellPrefab);
                cellObj.transform.SetParent(grid.transform, false);

                UISystemNoticeCell cell = cellObj.GetComponent<UISystemNoticeCell>();
                cell.UpdateInformation(data, i);
            }
        }
        
	}
	
	// Update is called once per frame
	void Update () {
	}
}
