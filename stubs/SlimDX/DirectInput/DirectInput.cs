// Stands in for SlimDX: the DirectInput object and device enumeration. No game
// controller is attached here.
using System;
using System.Collections.Generic;

namespace SlimDX.DirectInput
{
    public class DirectInput : ComObject
    {
        /// <summary>
        /// The attached devices of the class: none, as this machine has no controller.
        /// </summary>
        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags enumerationFlags)
        {
            return new List<DeviceInstance>();
        }
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; private set; }
    }

    public enum DeviceClass
    {
        GameController = 4
    }

    public enum DeviceEnumerationFlags
    {
        AttachedOnly = 1
    }

    [Flags]
    public enum CooperativeLevel
    {
        Exclusive = 0x1,
        Nonexclusive = 0x2,
        Foreground = 0x4,
        Background = 0x8
    }

    /// <summary>
    /// Mouse buttons, numbered as MouseState.IsPressed takes them.
    /// </summary>
    public enum MouseObject
    {
        Left = 0,
        Right = 1,
        Middle = 2
    }
}
