// Stand-in for the Unity engine: ParticleSystem, Rigidbody, Canvas, CanvasGroup.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    // Play makes it playing for Duration seconds of game time, then isPlaying turns false.
    public class ParticleSystem : Component
    {
        public float Duration = 0.5f;
        float playUntil = -1f;
        bool paused;
        public int PlayCount;
        public bool isPlaying { get { return !paused && playUntil >= 0 && Time.time < playUntil; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            paused = false; playUntil = Time.time + Duration; PlayCount++;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) { p.paused = false; p.playUntil = Time.time + p.Duration; }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            paused = false; playUntil = -1f;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) { p.paused = false; p.playUntil = -1f; }
        }
        public void Pause() { paused = true; }
        /// <summary>
        /// Only this system pauses in this stub; Unity also pauses the children when withChildren
        /// is true.
        /// </summary>
        public void Pause(bool withChildren) { paused = true; }
        /// <summary>
        /// Clear does nothing in this stub, while Unity removes the live particles.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
    }

    public class Rigidbody : Component
    {
        public Vector3 LastForce;
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// The force is only recorded in this stub, and the mode is ignored; nothing moves, unlike
        /// Unity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { LastForce = force; }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { LastForce = force; }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { LastForce = force; }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
