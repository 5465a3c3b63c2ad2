// Stand-in for UnityEngine's Input and KeyCode (engine not available here): a keyboard the host and tests press.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        LeftCommand = 310,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
        JoystickButton10 = 340,
        JoystickButton11 = 341,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
        JoystickButton16 = 346,
        JoystickButton17 = 347,
        JoystickButton18 = 348,
        JoystickButton19 = 349
    }

    public static class Input
    {
        // Keys pressed by Press, waiting for the next frame.
        static readonly List<KeyCode> s_PressQueue = new List<KeyCode>();
        // Keys held by Hold until Release.
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        // This frame's state.
        static readonly HashSet<KeyCode> s_Current = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        // ---------------------------------------------------------------- host/tests (not Unity API)

        /// <summary>Not Unity API: the key is down during the next frame only, then released.
        /// A key that was down in the last frame is released for one frame first.</summary>
        public static void Press(KeyCode key)
        {
            if (!s_PressQueue.Contains(key))
            {
                s_PressQueue.Add(key);
            }
        }

        /// <summary>Not Unity API: the key is down from the next frame until Release.</summary>
        public static void Hold(KeyCode key)
        {
            s_Held.Add(key);
        }

        /// <summary>Not Unity API: ends a Hold (the key is up from the next frame).</summary>
        public static void Release(KeyCode key)
        {
            s_Held.Remove(key);
            s_PressQueue.Remove(key);
        }

        /// <summary>Not Unity API: releases every held and pressed key.</summary>
        public static void ReleaseAll()
        {
            s_Held.Clear();
            s_PressQueue.Clear();
        }

        internal static void ResetState()
        {
            s_PressQueue.Clear();
            s_Held.Clear();
            s_Current.Clear();
            s_Previous.Clear();
            s_Down.Clear();
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            s_Current.Clear();
            foreach (KeyCode k in s_Held)
            {
                s_Current.Add(k);
            }
            List<KeyCode> deferred = new List<KeyCode>();
            foreach (KeyCode k in s_PressQueue)
            {
                if (s_Previous.Contains(k) && !s_Held.Contains(k))
                {
                    // Still down from last frame: it must come up before it can go down again.
                    deferred.Add(k);
                }
                else
                {
                    s_Current.Add(k);
                }
            }
            s_PressQueue.Clear();
            s_PressQueue.AddRange(deferred);

            s_Down.Clear();
            foreach (KeyCode k in s_Current)
            {
                if (!s_Previous.Contains(k))
                {
                    s_Down.Add(k);
                }
            }
        }

        internal static void EndFrame()
        {
            s_Previous.Clear();
            foreach (KeyCode k in s_Current)
            {
                s_Previous.Add(k);
            }
        }

        // ---------------------------------------------------------------- Unity API

        public static bool GetKey(KeyCode key)
        {
            return s_Current.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool anyKey
        {
            get { return s_Current.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return s_Down.Count > 0; }
        }

        /// <summary>
        /// Never moves in this stub, since only ResetState writes it and always with zero, whereas
        /// Unity reports the pointer position in pixels.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        // Axes of the default input settings: arrows and WASD.
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
                // Mouse deltas and the wheel always read 0 here because no mouse movement is
                // simulated; in Unity they follow the real mouse.
                case "Mouse X":
                case "Mouse Y":
                case "Mouse ScrollWheel":
                    return 0f;
            }
            // A name not listed above falls through to the button table and reads 0 when unknown,
            // where Unity throws an ArgumentException for an axis that is not set up.
            KeyCode[] keys = ButtonKeys(axisName);
            foreach (KeyCode k in keys)
            {
                if (GetKey(k))
                {
                    return 1f;
                }
            }
            return 0f;
        }

        static float Axis(KeyCode pos1, KeyCode pos2, KeyCode neg1, KeyCode neg2)
        {
            float v = 0f;
            if (GetKey(pos1) || GetKey(pos2))
            {
                v += 1f;
            }
            if (GetKey(neg1) || GetKey(neg2))
            {
                v -= 1f;
            }
            return v;
        }

        // Buttons of the default input settings.
        static KeyCode[] ButtonKeys(string buttonName)
        {
            switch (buttonName)
            {
                case "Horizontal": return new[] { KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A };
                case "Vertical": return new[] { KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S };
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 };
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
                // The game's own axis (PlayerControl's debug text); its input settings are missing, J is the attack key.
                case "Attack1": return new[] { KeyCode.J };
            }
            // An axis the missing input settings would define: never pressed.
            return new KeyCode[0];
        }

        public static bool GetButton(string buttonName)
        {
            // An unknown button name returns false here; Unity throws an ArgumentException for a
            // button missing from its input settings.
            KeyCode[] keys = ButtonKeys(buttonName);
            foreach (KeyCode k in keys)
            {
                if (GetKey(k))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
