// Stand-in for the Unity engine: Application, SystemInfo, Screen, Input, Camera and their enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Home = 278, Mouse0 = 323, Mouse1 = 324 }

    public static class Application
    {
        public static RuntimePlatform platform { get { return Host.Platform; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get; set; } = "1.0";
        public static string LastOpenedURL;
        public static bool QuitRequested;

        // GAME_DATA_DIR, or a folder under the temp directory; created on demand.
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath { get { return Host.DataRoot; } }

        /// <summary>
        /// Only records the URL; nothing is opened, unlike Unity, which hands the URL to the system
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url) { LastOpenedURL = url; }
        /// <summary>
        /// Only raises QuitRequested and the process keeps running, unlike Unity, where Quit closes
        /// the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; }
        internal static void ResetState() { LastOpenedURL = null; QuitRequested = false; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Host.DeviceUniqueIdentifier; } }
        public static int systemMemorySize { get { return Host.SystemMemorySize; } }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    // Host-settable input state; the Down/Up sets are cleared after each frame step.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static readonly HashSet<int> ButtonsDown = new HashSet<int>(), ButtonsHeld = new HashSet<int>(), ButtonsUp = new HashSet<int>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static bool GetMouseButtonDown(int b) { return ButtonsDown.Contains(b); }
        public static bool GetMouseButton(int b) { return ButtonsHeld.Contains(b); }
        public static bool GetMouseButtonUp(int b) { return ButtonsUp.Contains(b); }
        public static bool GetKeyDown(KeyCode k) { return KeysDown.Contains(k); }
        // Down/Up states last one frame.
        internal static void EndFrame()
        {
            ButtonsDown.Clear(); ButtonsUp.Clear(); KeysDown.Clear();
        }
        internal static void ResetInput()
        {
            mousePosition = Vector3.zero;
            ButtonsDown.Clear(); ButtonsHeld.Clear(); ButtonsUp.Clear();
            KeysDown.Clear();
        }
    }

    public sealed class Camera : Behaviour
    {
        internal static Camera mainCamera;
        // Created lazily by the stand-in (scenes are not loaded).
        public static Camera main
        {
            get
            {
                if (mainCamera == null) mainCamera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                return mainCamera;
            }
        }
        /// <summary>
        /// Both conversions return the point unchanged in this stub, unlike Unity, which maps it
        /// through the camera's view and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
    }
}
