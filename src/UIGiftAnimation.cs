/*
 * Keeps a playing flag that StartPlaying sets, EndPlaying clears and IsAnimationPlaying reports.
 * It plays its clip through GameSoundManager as a kickable basic sound effect.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIGiftAnimation : MonoBehaviour
{
    public AudioClip clip;

    bool IsPlaying = false;

    void Start()
    {

    }

    void Update()
    {

    }

    public void StartPlaying()
    {
        IsPlaying = true;
    }

    public void EndPlaying()
    {
        IsPlaying = false;
    }

    public bool IsAnimationPlaying()
    { 
        return IsPlaying; 
    }

    public void PlaySound()
    {
        Singleton<GameSoundManager>.Instance.Play(clip, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
    }
}
