// A stand-in for the XNA Framework's input: keyboard, mouse and pads are read from Console.In,
// one line a frame (InputScript).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Input here comes from a text script, not devices: InputScript.NextFrame reads the next
    /// frame's line into static fields, and Keyboard, Mouse and GamePad hand those fields out.
    /// Keys, mouse buttons, pad buttons, sticks and triggers last one frame. Mouse position, wheel
    /// value and a pad's connection stay until the script sets them again.
    /// </summary>
    public enum ButtonState { Released, Pressed }

    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Pause = 19, CapsLock = 20, Escape = 27, Space = 32,
        PageUp = 33, PageDown = 34, End = 35, Home = 36, Left = 37, Up = 38, Right = 39, Down = 40,
        PrintScreen = 44, Insert = 45, Delete = 46,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply = 106, Add = 107, Subtract = 109, Decimal = 110, Divide = 111,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163, LeftAlt = 164, RightAlt = 165,
        OemSemicolon = 186, OemPlus = 187, OemComma = 188, OemMinus = 189, OemPeriod = 190, OemQuestion = 191,
        OemTilde = 192, OemOpenBrackets = 219, OemPipe = 220, OemCloseBrackets = 221, OemQuotes = 222
    }

    public struct KeyboardState
    {
        private readonly HashSet<Keys> down;
        /// <summary>
        /// The state keeps the live set, which NextFrame clears and refills, so a state kept from
        /// an earlier frame reports the current keys; XNA's KeyboardState is a copy taken when
        /// GetState is called.
        /// </summary>
        internal KeyboardState(HashSet<Keys> down) { this.down = down; }
        public bool IsKeyDown(Keys key) { return down != null && down.Contains(key); }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public struct MouseState
    {
        public int X { get; internal set; }
        public int Y { get; internal set; }
        public ButtonState LeftButton { get; internal set; }
        public ButtonState RightButton { get; internal set; }
        public int ScrollWheelValue { get; internal set; }
    }

    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Back, Start, LeftShoulder, RightShoulder, RightStick;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class Keyboard
    {
        public static KeyboardState GetState() { return new KeyboardState(InputScript.keys); }
    }

    public static class Mouse
    {
        public static MouseState GetState() { return InputScript.mouse; }

        public static void SetPosition(int x, int y)
        {
            InputScript.mouse.X = x;
            InputScript.mouse.Y = y;
        }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) { return InputScript.pads[(int)playerIndex]; }
        /// <summary>
        /// Returns nothing and ignores its arguments, so no motor ever runs; XNA's SetVibration
        /// sets the pad's motor speeds and returns a bool.
        /// </summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { }
    }

    /// <summary>
    /// Reads one line of Console.In a frame: "*N" first stands for N frames in a row; then the
    /// names of Keys held, MouseLeft, MouseRight, Mouse=X,Y, Wheel=N, PadN (connected from then
    /// on), PadN.Button, PadN.LeftStick=X,Y, PadN.RightStick=X,Y, PadN.LeftTrigger=V and
    /// PadN.RightTrigger=V. An empty line holds nothing.
    /// </summary>
    internal static class InputScript
    {
        internal static HashSet<Keys> keys = new HashSet<Keys>();
        internal static MouseState mouse;
        internal static GamePadState[] pads = new GamePadState[4];
        private static string[] tokens = new string[0];
        private static int framesLeft;

        /// <summary>
        /// Sets the state of the next frame; false when the input has ended or held a word it
        /// does not know.
        /// </summary>
        internal static bool NextFrame()
        {
            if (framesLeft == 0)
            {
                string line = Console.In.ReadLine();
                if (line == null) return false;
                tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                framesLeft = 1;
                if (tokens.Length > 0 && tokens[0].StartsWith("*"))
                {
                    framesLeft = int.Parse(tokens[0].Substring(1), CultureInfo.InvariantCulture);
                    tokens = tokens[1..];
                    if (framesLeft == 0) return NextFrame();
                }
            }
            framesLeft--;
            keys.Clear();
            mouse.LeftButton = mouse.RightButton = ButtonState.Released;
            for (int i = 0; i < 4; i++)
            {
                pads[i] = new GamePadState { IsConnected = pads[i].IsConnected };
            }
            foreach (string token in tokens)
            {
                if (!Apply(token))
                {
                    Console.Error.WriteLine("Unknown input: " + token);
                    framesLeft = 0;
                    return false;
                }
            }
            return true;
        }

        private static bool Apply(string token)
        {
            string name = token, value = null;
            int equals = token.IndexOf('=');
            if (equals >= 0)
            {
                name = token.Substring(0, equals);
                value = token.Substring(equals + 1);
            }
            Keys key;
            if (value == null && Enum.TryParse(name, false, out key) && !char.IsDigit(name[0])) keys.Add(key);
            else if (value == null && name == "MouseLeft") mouse.LeftButton = ButtonState.Pressed;
            else if (value == null && name == "MouseRight") mouse.RightButton = ButtonState.Pressed;
            else if (value != null && name == "Mouse")
            {
                float[] xy = Numbers(value, 2);
                if (xy == null) return false;
                mouse.X = (int)xy[0];
                mouse.Y = (int)xy[1];
            }
            else if (value != null && name == "Wheel")
            {
                float[] wheel = Numbers(value, 1);
                if (wheel == null) return false;
                mouse.ScrollWheelValue = (int)wheel[0];
            }
            else if (name.Length >= 4 && name.StartsWith("Pad") && name[3] >= '1' && name[3] <= '4')
            {
                return ApplyPad(ref pads[name[3] - '1'], name.Substring(4), value);
            }
            else return false;
            return true;
        }

        private static bool ApplyPad(ref GamePadState pad, string part, string value)
        {
            pad.IsConnected = true;
            if (part == "" && value == null) return true;
            if (!part.StartsWith(".")) return false;
            part = part.Substring(1);
            if (value == null)
            {
                switch (part)
                {
                    case "A": pad.Buttons.A = ButtonState.Pressed; break;
                    case "B": pad.Buttons.B = ButtonState.Pressed; break;
                    case "X": pad.Buttons.X = ButtonState.Pressed; break;
                    case "Y": pad.Buttons.Y = ButtonState.Pressed; break;
                    case "Back": pad.Buttons.Back = ButtonState.Pressed; break;
                    case "Start": pad.Buttons.Start = ButtonState.Pressed; break;
                    case "LeftShoulder": pad.Buttons.LeftShoulder = ButtonState.Pressed; break;
                    case "RightShoulder": pad.Buttons.RightShoulder = ButtonState.Pressed; break;
                    case "RightStick": pad.Buttons.RightStick = ButtonState.Pressed; break;
                    case "DPadUp": pad.DPad.Up = ButtonState.Pressed; break;
                    case "DPadDown": pad.DPad.Down = ButtonState.Pressed; break;
                    case "DPadLeft": pad.DPad.Left = ButtonState.Pressed; break;
                    case "DPadRight": pad.DPad.Right = ButtonState.Pressed; break;
                    default: return false;
                }
                return true;
            }
            bool stick = part == "LeftStick" || part == "RightStick";
            float[] numbers = Numbers(value, stick ? 2 : 1);
            if (numbers == null) return false;
            switch (part)
            {
                case "LeftStick": pad.ThumbSticks.Left = new Vector2(numbers[0], numbers[1]); break;
                case "RightStick": pad.ThumbSticks.Right = new Vector2(numbers[0], numbers[1]); break;
                case "LeftTrigger": pad.Triggers.Left = numbers[0]; break;
                case "RightTrigger": pad.Triggers.Right = numbers[0]; break;
                default: return false;
            }
            return true;
        }

        private static float[] Numbers(string text, int count)
        {
            string[] parts = text.Split(',');
            if (parts.Length != count) return null;
            float[] numbers = new float[count];
            for (int i = 0; i < count; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])) return null;
            }
            return numbers;
        }
    }
}
