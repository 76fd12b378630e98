// Stands in for SlimDX: the states read from the input devices.
using System.Collections.Generic;

namespace SlimDX.DirectInput
{
    public class KeyboardState
    {
        private readonly HashSet<Key> pressedKeys = new HashSet<Key>();

        public bool IsPressed(Key key)
        {
            return pressedKeys.Contains(key);
        }

        public bool IsReleased(Key key)
        {
            return !pressedKeys.Contains(key);
        }
    }

    /// <summary>
    /// Relative motion since the last read (X, Y, wheel Z) and the buttons, numbered from 0.
    /// </summary>
    public class MouseState
    {
        private readonly bool[] buttons = new bool[8];

        public int X { get; }
        public int Y { get; }
        public int Z { get; }

        public bool IsPressed(int button)
        {
            return buttons[button];
        }

        public bool IsReleased(int button)
        {
            return !buttons[button];
        }
    }

    /// <summary>
    /// Absolute axis positions, 0 to 65535 by default.
    /// </summary>
    public class JoystickState
    {
        public int X { get; internal set; }
        public int Y { get; internal set; }
        public int Z { get; internal set; }
        public int RotationZ { get; internal set; }
    }
}
