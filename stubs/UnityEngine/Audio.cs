// Stand-in for the Unity engine: AudioSource (no sound; state and a one-shot counter only).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        // Counted for hosts.
        public int OneShotCount;

        // Plays until Stop or Pause (kept simple: a non-looping clip also stays playing).
        public bool isPlaying { get { return playing && !paused; } }
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        public void PlayOneShot(AudioClip clip) { OneShotCount++; }
    }
}
