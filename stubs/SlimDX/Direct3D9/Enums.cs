// Stands in for SlimDX: the Direct3D 9 enumerations the project names, with
// Direct3D's numeric values.
using System;

namespace SlimDX.Direct3D9
{
    public enum Cull
    {
        None = 1,
        Clockwise = 2,
        Counterclockwise = 3
    }

    public enum FillMode
    {
        Point = 1,
        Wireframe = 2,
        Solid = 3
    }

    public enum ShadeMode
    {
        Flat = 1,
        Gouraud = 2,
        Phong = 3
    }

    public enum MultisampleType
    {
        None = 0,
        NonMaskable = 1,
        TwoSamples = 2,
        ThreeSamples = 3,
        FourSamples = 4,
        FiveSamples = 5,
        SixSamples = 6,
        SevenSamples = 7,
        EightSamples = 8,
        NineSamples = 9,
        TenSamples = 10,
        ElevenSamples = 11,
        TwelveSamples = 12,
        ThirteenSamples = 13,
        FourteenSamples = 14,
        FifteenSamples = 15,
        SixteenSamples = 16
    }

    public enum LightType
    {
        Point = 1,
        Spot = 2,
        Directional = 3
    }

    /// <summary>
    /// Only six states are defined here; the SlimDX enumeration has many more, each with Direct3D's
    /// number.
    /// </summary>
    public enum RenderState
    {
        ZEnable = 7,
        FillMode = 8,
        ShadeMode = 9,
        CullMode = 22,
        Lighting = 137,
        Ambient = 139
    }

    /// <summary>
    /// Only Hardware is defined here; SlimDX also has Reference, Software and NullReference.
    /// </summary>
    public enum DeviceType
    {
        Hardware = 1
    }

    public enum Format
    {
        X8R8G8B8 = 22,
        D16 = 80
    }

    [Flags]
    public enum CreateFlags
    {
        HardwareVertexProcessing = 0x40
    }

    public enum SwapEffect
    {
        Discard = 1
    }

    [Flags]
    public enum ClearFlags
    {
        Target = 1,
        ZBuffer = 2
    }

    public enum PrimitiveType
    {
        LineList = 2,
        TriangleList = 4
    }

    [Flags]
    public enum Usage
    {
        WriteOnly = 0x8
    }

    [Flags]
    public enum VertexFormat
    {
        None = 0
    }

    public enum Pool
    {
        Default = 0
    }

    [Flags]
    public enum LockFlags
    {
        Discard = 0x2000
    }

    public enum DeclarationType
    {
        Float4 = 3,
        Color = 4,
        Unused = 17
    }

    public enum DeclarationMethod
    {
        Default = 0
    }

    public enum DeclarationUsage
    {
        Position = 0,
        Normal = 3,
        Color = 10
    }

    [Flags]
    public enum ShaderFlags
    {
        Debug = 0x1
    }

    [Flags]
    public enum SpriteFlags
    {
        AlphaBlend = 0x10,
        SortTexture = 0x80
    }

    public enum ImageFileFormat
    {
        Bmp = 0
    }
}
