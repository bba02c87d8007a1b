// Stands in for the Unity engine: Input (keys and mouse button 0, set by the host) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        static readonly Queue<bool> pendingMouse = new Queue<bool>();
        static bool mouseHeld, mouseDown, mouseUp, lastRequested;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return frameKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return frameKeys.Contains(key); }

        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>Host: the key reads as down (and held) during the next frame only.</summary>
        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        /// <summary>Host: moves the pointer and sets button 0. Down is seen the first frame it is held,
        /// Up the first frame after release; a press and release between two frames still show both.</summary>
        public static void SetMouse(Vector3 screenPos, bool held)
        {
            mousePosition = screenPos;
            if (held != lastRequested) pendingMouse.Enqueue(held);
            lastRequested = held;
        }

        internal static void BeginFrame()
        {
            frameKeys.Clear();
            frameKeys.UnionWith(pendingKeys);
            pendingKeys.Clear();
            bool was = mouseHeld;
            if (pendingMouse.Count > 0) mouseHeld = pendingMouse.Dequeue();
            mouseDown = mouseHeld && !was;
            mouseUp = !mouseHeld && was;
        }

        internal static void Clear()
        {
            pendingKeys.Clear();
            frameKeys.Clear();
            pendingMouse.Clear();
            mouseHeld = mouseDown = mouseUp = lastRequested = false;
            mousePosition = Vector3.zero;
        }
    }
}
