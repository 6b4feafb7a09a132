using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CitrusFramework;

/// <summary>
/// Handled by fading the music to Volume over Duration seconds. With the music toggle off, the
/// target is forced to 0.
/// </summary>
public class MusicVolumeEvent : CitrusGameEvent
{
	public float Duration = 0.5f;
	public float Volume = 1f;

	public MusicVolumeEvent(float vol, float duration = 0.5f)
	{
		Duration = duration;
		Volume = vol;
	}
}

public class ResumeBGMEvent : CitrusGameEvent
{
	public ResumeBGMEvent()
	{
	}
}

/// <summary>
/// Awake takes BGMSource from this required AudioSource, replacing any serialized value.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GameSoundManager : Singleton<GameSoundManager>
{
	public enum SFXPriority
	{
		Force,
		Kickable,
		OnlyEmpty,

		Count
	}

	public enum SFXSourceType
	{
		Basic,

		Count
	}

    //! Default Button Sound
    #region Buttons 
    public AudioClip defaultButtonSound;

    public AudioClip defaultButtonInvalidSound;

    public AudioClip defaultButtonCloseSound;
    #endregion

    //! Gold Gain
    #region Gold
    public AudioClip earnGoldSound;
    #endregion

    //! Diamond
    #region Diamond
    public AudioClip earnDiamondSound;

    public AudioClip buyDiamondSound;
    #endregion

	//! Life
	#region Life
	public AudioClip earnLifeSound;

	public AudioClip fillLifeSound;
	#endregion

    //! Skin
    #region Skin
    public AudioClip getStuffSound;

    public AudioClip openSound;

    public AudioClip unlockSound;
    #endregion

    //! Lottory
    #region Lottory
    public AudioClip lottoryBGM;

    public AudioClip lottoryPackageSmall;

    public AudioClip lottoryPackageLarge;
    #endregion

	//!Single music player
	[SerializeField]
	private AudioSource BGMSource;

	//==Kickable AudioSource Pool
	protected List<int> KickableSequence = new List<int>();

	[SerializeField]
	protected AudioSource[] KickableBasicSources;

    // Unified FX player
    [SerializeField]
    private AudioSource FXSource;
	
	//==Force AudioSource Pool 
	[SerializeField]
	protected AudioSource[] ForceBasicSources;

    // One Loop Sound Source (just use ForceBasicSources[0]) 
    private AudioSource LoopedFXSource;
	
	//Dictionary to save sfx CD time
	private Dictionary<string, float> mSFXCDDic = new Dictionary<string, float>();


	/* ------------------------------------------------------
		Functions
	------------------------------------------------------ */
	void Awake()
	{
		//Donnot destroy on load 
		DontDestroyOnLoad(this);

		//Add music volume event listener
		CitrusEventManager.instance.AddListener<MusicVolumeEvent>(this.OnMusicVolumeEvent);
		CitrusEventManager.instance.AddListener<ResumeBGMEvent>(this.OnResumeBGMEvent);

		CitrusEventManager.instance.AddListener<GameMain.GameStartEvent>(this.OnGameReset);
		
		BGMSource = this.GetComponent<AudioSource>();

        // Looped FX sound player
        if (ForceBasicSources!=null && ForceBasicSources.Length > 0)
        {
            // Loops play on the first Force source. With no Force sources, looped Play and Stop do
            // nothing.
            LoopedFXSource = ForceBasicSources[0];
        }
	}
	
	void OnGameReset(GameMain.GameStartEvent e)
	{
		// With the cooldowns cleared, every effect counts as ready again, since unknown clips are
		// always allowed.
		mSFXCDDic.Clear();
	}

	void OnDestroy()
	{
		//Remove music volume event listener
		CitrusEventManager.instance.RemoveListener<MusicVolumeEvent>(this.OnMusicVolumeEvent);
		CitrusEventManager.instance.RemoveListener<ResumeBGMEvent>(this.OnResumeBGMEvent);

		CitrusEventManager.instance.RemoveListener<GameMain.GameStartEvent>(this.OnGameReset);
	}
	
	// Use this for initialization
	void Start ()
	{}
	
	/// <summary>
	/// Cooldown timers count up from 0 each frame as elapsed seconds. Play compares them with its
	/// cd.
	/// </summary>
	void Update()
	{
		//Keep same position with camera
		transform.position = Camera.main.transform.position;

		List<string> keys = new List<string>();
		//For each of the sfx, update CD time
		keys.AddRange(mSFXCDDic.Keys);	//To avoid [Collection was modified; enumeration operation may not execute.]
		foreach(string key in keys)
		{
			float time;
			mSFXCDDic.TryGetValue(key, out time);
			mSFXCDDic[key] = time + Time.deltaTime;
		}
	}

	//Event Listener
	void OnResumeBGMEvent(ResumeBGMEvent e)
	{
		ResumeBGM();
    }

	public void PauseBGM()
	{
		if(BGMSource != null)
		{
			if(BGMSource.isPlaying == true)
				BGMSource.Pause();
		}
	}

	public void ResumeBGM()
	{
		if(BGMSource != null)
		{
			if(BGMSource.isPlaying == false)
                BGMSource.UnPause();
		}
	}

	//Start Play BGM
	Coroutine MusicCoroutine;

	/// <summary>
	/// A running fade is stopped first and its callback never runs. A PlayBGM clip swap interrupted
	/// this way never happens.
	/// </summary>
	void BGMFadeTo(float duration, float volTo, Callback cb=null)
	{
		if(!UserStatusManager.Instance.GetMusicToggle())
			{
				volTo = 0;		//Always make sure that if it is FadeOut, volume is still 0 if music is disabled.
			}
		
			if(MusicCoroutine != null)
			{
				StopCoroutine(MusicCoroutine);
				MusicCoroutine = null;
			}
			
			MusicCoroutine = StartCoroutine(FadeBGM(duration, volTo, cb));
	}

	IEnumerator FadeBGM(float duration, float volTo, Callback cb)
	{
		// A fade up starts a stopped source; a fade to 0 never starts it.
		if(BGMSource.isPlaying == false && volTo != 0)
		{
			BGMSource.Play();
		}

		// Volume change per second. For example, 0 to 1 over 0.5 s gives 2 per second, reaching
		// full in about 0.5 s.
		float speed = (volTo - BGMSource.volume) / duration;

		while(true)
		{
			float newVol = BGMSource.volume + speed * Time.deltaTime;

			// Ends once the next step would reach or pass the target, so the volume lands exactly
			// on volTo.
			if(( BGMSource.volume <= volTo && volTo <= newVol) ||
			   ( BGMSource.volume >= volTo && volTo >= newVol))
			{
				BGMSource.volume = volTo;
				break;
			}
			else
			{
				BGMSource.volume = newVol;
			}
			
			yield return new WaitForSeconds(0.0f);
		}

		// A fade that ends at silence also stops the source.
		if(BGMSource.volume == 0)
		{
			BGMSource.Stop();
		}

		// Cleared before the callback, so a fade the callback starts keeps its handle.
		MusicCoroutine = null;
		if(cb != null)
		{
			cb();
		}
    }

	public void StopBGM()
	{
		if(BGMSource != null)
		{
			BGMSource.Stop();
		}
	}

	public void PlayBGM(AudioClip clip)
	{		
		if(clip == null)
		{
			return;
		}
		if(BGMSource == null)
		{
			return;
		}
		
		// A playing track fades out over 0.5 s before the clip is swapped, then the new one fades
		// in. A stopped source starts the new clip at volume 0 and fades it up.
		if(BGMSource.isPlaying == true)
		{
			BGMFadeTo(0.5f, 0, delegate() {
				BGMSource.Stop();
				BGMSource.clip = clip;
				BGMSource.volume = 0;
				BGMSource.Play();
				
				BGMFadeTo(0.5f, 1);
			});
		}
		else
		{
			BGMSource.clip = clip;
			BGMSource.volume = 0;
			BGMSource.Play();

			BGMFadeTo(0.5f, 1);
		}
	}
	
	//Start Responding to Music Volume Event
	void OnMusicVolumeEvent (MusicVolumeEvent e)
	{
		BGMFadeTo(e.Duration, e.Volume);
	}

	//Single sfx or looped
	public void Play(AudioClip clip, float cd=0.1f, bool singleMode=true, 
		SFXPriority priority=SFXPriority.Kickable, 
		SFXSourceType sourceType=SFXSourceType.Basic)
	{
		if(clip == null)
		{
			return;
		}
		if(!UserStatusManager.Instance.GetSoundToggle())
		{
			return;
		}
		if(singleMode)
		{
			//Check SFX CD
			
			//Default time (Always allow playing this sfx)
			float sfxTime = float.MaxValue;
			
			//If exist sfx cd time
			if(mSFXCDDic.ContainsKey(clip.name))
			{
				//Get sfx cd time
				mSFXCDDic.TryGetValue(clip.name, out sfxTime);
			}
			//If inexist sfx cd time
			else
			{
				//Add sfx cd time to dictionary
				mSFXCDDic.Add(clip.name, sfxTime);
			}
			
			//If the sfx time is larger than cd OR cd == 0
			if(sfxTime > cd || cd == 0)
			{
				//reset the cd time
				mSFXCDDic[clip.name]=0;
				
				// Unified FX player
				if (FXSource != null)
				{
					FXSource.PlayOneShot(clip);
				}
			}
		}
		else
		{
			// Replaces whatever the loop source was playing; only one loop runs at a time.
			if (LoopedFXSource != null)
			{
				LoopedFXSource.loop = true;
				LoopedFXSource.clip = clip;
				LoopedFXSource.Play();
			}
		}
		
	}

	/// <summary>
	/// With no clip, any loop stops. With a clip, the loop stops only when the names match or
	/// nothing is assigned.
	/// </summary>
	public void Stop(AudioClip clip = null) 
	{
		if ( LoopedFXSource == null )
			return;

		if (clip != null && LoopedFXSource.clip!= null && clip.name!=LoopedFXSource.clip.name)
			return;

		LoopedFXSource.Stop();
	}

	// Find the empty AudioSource in the array
	protected int FindEmptySource(AudioSource[] sources)
	{
		for(int i = 0; i < sources.Length; i++)
		{
			if(sources[i].isPlaying == false)
			{
				return i;
			}
		}
		return -1;
	}
}
