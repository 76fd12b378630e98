// Stands in for SlimDX: the Direct3D 9Ex object and the presentation parameters.
using System;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// The entry object; its stand-in device draws nothing, so every multisample type is available.
    /// </summary>
    public class Direct3DEx : ComObject
    {
        public bool CheckDeviceMultisampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultisampleType multisampleType)
        {
            return Enum.IsDefined(typeof(MultisampleType), multisampleType);
        }
    }

    public class PresentParameters
    {
        public SwapEffect SwapEffect { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public Format AutoDepthStencilFormat { get; set; }
        public Format BackBufferFormat { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public MultisampleType Multisample { get; set; }
    }
}
