/*
 * Fills one notice cell with the notice's name and description and the sprite at index in
 * spriteArray, so index must be within that list.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UISystemNoticeCell : MonoBehaviour {

    public Text  title;
    public Text  desc;
    public Image image;
    public System.Collections.Generic.List<Sprite> spriteArray;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void UpdateInformation(GameDataNotice notice, int index)
    {
        title.text = notice.Name;
        desc.text = notice.Desc;
        image.sprite = spriteArray[index];
    }
}
