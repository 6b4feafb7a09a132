/*
 * Map marker for the player's own position, showing the level number and the player's picture from
 * NetworkHost. If no picture texture exists yet and Facebook is logged in, SetupWithLevel asks
 * NetworkHost for self information. Any UpdateSelfImageEvent re-reads the texture. GoToLevel jumps
 * the main menu to the stored level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateSelfImageEvent : CitrusFramework.CitrusGameEvent
{
    public UpdateSelfImageEvent()
    {
    }
}

public class UIMapSelfCell : MonoBehaviour
{
    public Text levelText;
    public Image charImage;

    private int LevelId = 0;

    // Use this for initialization
    void Start()
    {
        // Registered in Start and removed in OnDestroy, so a destroyed cell gets no further image
        // updates.
        CitrusFramework.CitrusEventManager.instance.AddListener<UpdateSelfImageEvent>(this.OnUpdateSelfImageEvent);
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
        CitrusFramework.CitrusEventManager.instance.RemoveListener<UpdateSelfImageEvent>(this.OnUpdateSelfImageEvent);
    }

    void OnUpdateSelfImageEvent(UpdateSelfImageEvent e)
    {
        var tex = CitrusFramework.Singleton<NetworkHost>.Instance.GetSelfImageTexture();
        if (tex != null)
        {
            // The sprite covers the whole texture with its pivot at the bottom-left corner (0, 0).
            charImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
        }
    }

    public void SetupWithLevel(int levelId)
    {
        LevelId = levelId;
        levelText.text = I2.Loc.ScriptLocalization.Get("Level") + " " + levelId;

        var tex = CitrusFramework.Singleton<NetworkHost>.Instance.GetSelfImageTexture();
        if (tex != null)
        {
            charImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
        }
        else if (Facebook.Unity.FB.IsLoggedIn)
        {
            // When the player is not logged in to Facebook, nothing is requested and the image
            // keeps its current sprite.
            CitrusFramework.Singleton<NetworkHost>.Instance.GetSelfInformation();
        }
    }

    public void GoToLevel()
    {
        CitrusFramework.CitrusEventManager.instance.Raise(new RightColumnHideEvent());

        // JumpToLevel gets the level id minus one, e.g. level 5 jumps with 4. The jump is skipped
        // while in the tutorial planet, but the right column is still hidden.
        if (!GameLevelManager.Instance.IsInTutorPlanet())
            GameMenuMain.Instance.JumpToLevel(LevelId - 1);
    }
}
