using SlimDX;
using SlimDX.Direct3D9;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Tool;

namespace SlimDXRenderSystem
{
	public enum DirectXStatus     // Refer to "Windows DirectX Graphics Documentation" for more information
	{
		Available,
		Unavailable_RemoteSession,
		Unavailable_LowTier,
		Unavailable_MissingDirectX,
		Unavailable_Unknown
	}

	public enum D3DVersion {
		Direct3D9,
	}

	public enum Cull {
		None = SlimDX.Direct3D9.Cull.None,
		Clockwise = SlimDX.Direct3D9.Cull.Clockwise,
		Counterclockwise = SlimDX.Direct3D9.Cull.Counterclockwise
	}

	public enum FillMode {
		Point = SlimDX.Direct3D9.FillMode.Point,
		Wireframe = SlimDX.Direct3D9.FillMode.Wireframe,
		Solid = SlimDX.Direct3D9.FillMode.Solid,
	}
}
