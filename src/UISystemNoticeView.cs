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
        // Clears the cells left over in the grid in reverse order before building new ones.
        int count = grid.transform.childCount;

        for(int i = count - 1; i >= 0; i--) 
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        
        System.Collections.Generic.Dictionary<int, GameDataManager.IDataWrapper> dic = GameNoticeManager.Instance.NoticeDic;

        // Notices are keyed from 1, so slot i shows notice i+1; missing ids are skipped and leave
        // no gap in the grid.
        for (int i = 0; i < MaxCell; i++)
        {
            if (dic.ContainsKey(i+1))
            {
                GameDataNotice data = dic[i+1] as GameDataNotice;
              
                GameObject obj = GameObject.Instantiate(cellPrefab);
                obj.transform.SetParent(grid.transform, false);

                UISystemNoticeCell cell = obj.GetComponent<UISystemNoticeCell>();
                cell.UpdateInformation(data, i);
            }
        }
        
	}
	
	// Update is called once per frame
	void Update () {
	}
}
