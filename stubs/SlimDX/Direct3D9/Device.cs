// Stands in for SlimDX: a Direct3D 9 device that draws nothing but keeps what it is
// handed (render states, material, stream sources, declaration, indices, the last Clear colour).
using System;
using System.Collections.Generic;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// The render device. Its back buffer holds the colour of the last Clear of the target.
    /// </summary>
    public class Device : ComObject
    {
        private readonly Dictionary<RenderState, int> renderStates = new Dictionary<RenderState, int>();
        private readonly Dictionary<int, VertexBuffer> streamSources = new Dictionary<int, VertexBuffer>();

        internal Device(PresentParameters presentParameters)
        {
            Reset(presentParameters);
        }

        internal int BackBufferWidth { get; private set; }

        internal int BackBufferHeight { get; private set; }

        internal Color4 ClearColor { get; private set; }

        public Material Material { get; set; }

        public VertexDeclaration VertexDeclaration { get; set; }

        public IndexBuffer Indices { get; set; }

        /// <summary>
        /// Stores the value as Direct3D's 32-bit state value (enums by number).
        /// </summary>
        public Result SetRenderState<T>(RenderState state, T value) where T : struct
        {
            return SetRenderState(state, Convert.ToInt32(value));
        }

        public Result SetRenderState(RenderState state, int value)
        {
            renderStates[state] = value;
            return Result.Record(0);
        }

        public Result SetRenderState(RenderState state, bool value)
        {
            return SetRenderState(state, value ? 1 : 0);
        }

        /// <summary>
        /// Takes the back buffer's new size from the parameters.
        /// </summary>
        public Result Reset(PresentParameters presentParameters)
        {
            BackBufferWidth = presentParameters.BackBufferWidth;
            BackBufferHeight = presentParameters.BackBufferHeight;
            return Result.Record(0);
        }

        /// <summary>
        /// Clearing the target fills the back buffer with the colour; depth and stencil are not kept.
        /// </summary>
        public Result Clear(ClearFlags clearFlags, Color4 color, float zdepth, int stencil)
        {
            if ((clearFlags & ClearFlags.Target) != 0)
                ClearColor = color;
            return Result.Record(0);
        }

        public Result BeginScene()
        {
            return Result.Record(0);
        }

        public Result EndScene()
        {
            return Result.Record(0);
        }

        public Result Present()
        {
            return Result.Record(0);
        }

        public Result SetStreamSource(int stream, VertexBuffer streamData, int offsetInBytes, int stride)
        {
            streamSources[stream] = streamData;
            return Result.Record(0);
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public Result DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertexIndex, int minimumVertexIndex, int vertexCount, int startIndex, int primitiveCount)
        {
            return Result.Record(0);
        }

        public Surface GetBackBuffer(int swapChain, int backBuffer)
        {
            return new Surface(this);
        }
    }

    public class DeviceEx : Device
    {
        public DeviceEx(Direct3DEx direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, PresentParameters presentParameters)
            : base(presentParameters)
        {
        }
    }

    /// <summary>
    /// Fixed-function material.
    /// </summary>
    public struct Material
    {
        public Color4 Diffuse { get; set; }
        public Color4 Ambient { get; set; }
        public Color4 Specular { get; set; }
        public Color4 Emissive { get; set; }
        public float Power { get; set; }
    }
}
