// Stand-in for the Unity engine: AudioSource and AudioListener (no sound; state and counters only).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int priority { get; set; } = 128;
        // Counters for hosts.
        public int PlayCount, OneShotCount;
        public AudioClip LastOneShot;

        // Plays until Stop or Pause (kept simple: a non-looping clip also stays playing).
        public bool isPlaying { get { return playing && !paused; } }
        public void Play() { playing = true; paused = false; PlayCount++; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { OneShotCount++; LastOneShot = clip; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
