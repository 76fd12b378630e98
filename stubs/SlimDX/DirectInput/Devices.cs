// Stands in for SlimDX: keyboard, mouse and joystick. No input reaches them here,
// so their states show no key pressed and no motion.
using System;

namespace SlimDX.DirectInput
{
    /// <summary>
    /// An input device: it must be acquired before it can be polled or read.
    /// </summary>
    public abstract class Device<TState> : ComObject where TState : class
    {
        /// <summary>DIERR_NOTACQUIRED.</summary>
        private const int NotAcquired = unchecked((int)0x8007000C);

        private bool acquired;

        public Result SetCooperativeLevel(IntPtr handle, CooperativeLevel flags)
        {
            return Result.Record(0);
        }

        public Result Acquire()
        {
            acquired = true;
            return Result.Record(0);
        }

        public Result Poll()
        {
            return Result.Record(acquired ? 0 : NotAcquired);
        }

        /// <summary>
        /// The device's idle state; Result.Last tells whether the device was acquired.
        /// </summary>
        public TState GetCurrentState()
        {
            Result.Record(acquired ? 0 : NotAcquired);
            return IdleState();
        }

        protected abstract TState IdleState();
    }

    public class Keyboard : Device<KeyboardState>
    {
        public Keyboard(DirectInput directInput)
        {
        }

        protected override KeyboardState IdleState()
        {
            return new KeyboardState();
        }
    }

    public class Mouse : Device<MouseState>
    {
        public Mouse(DirectInput directInput)
        {
        }

        protected override MouseState IdleState()
        {
            return new MouseState();
        }
    }

    public class Joystick : Device<JoystickState>
    {
        /// <summary>DirectInput's default axis range is 0 to 65535; an idle axis rests in the middle.</summary>
        private const int AxisCentre = 65535 / 2;

        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
        }

        protected override JoystickState IdleState()
        {
            return new JoystickState { X = AxisCentre, Y = AxisCentre, Z = AxisCentre, RotationZ = AxisCentre };
        }
    }
}
