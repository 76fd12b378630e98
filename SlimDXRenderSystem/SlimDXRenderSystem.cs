/*
 * Declares the renderer's public option enums, most of which copy their numeric values from the
 * SlimDX Direct3D9 enums. A value can then be cast straight to the SlimDX type to set render state
 * or presentation parameters, with no lookup table.
 */
using SlimDX;
using SlimDX.Direct3D9;
using SlimDXRenderSystem.Core;

namespace SlimDXRenderSystem
{
	public enum DirectXStatus     // Refer to "Windows DirectX Graphics Documentation" for more information
	{
		/// <summary>
		/// As the first member it has value 0, so it is also the default for an uninitialised
		/// field.
		/// </summary>
		Available,
		Unavailable_RemoteSession,
		Unavailable_LowTier,
		Unavailable_MissingDirectX,
		Unavailable_Unknown
	}

	/// <summary>
	/// Only one member exists, so it is the only version this enum can select.
	/// </summary>
	public enum D3DVersion {
		Direct3D9,
	}

	public enum Cull {
		/// <summary>
		/// Values equal SlimDX's, so casting Cull.Clockwise to SlimDX.Direct3D9.Cull gives the
		/// matching native value.
		/// </summary>
		None = SlimDX.Direct3D9.Cull.None,
		Clockwise = SlimDX.Direct3D9.Cull.Clockwise,
		Counterclockwise = SlimDX.Direct3D9.Cull.Counterclockwise
	}

	public enum FillMode {
		Point = SlimDX.Direct3D9.FillMode.Point,
		Wireframe = SlimDX.Direct3D9.FillMode.Wireframe,
		Solid = SlimDX.Direct3D9.FillMode.Solid,
	}

	public enum ShadeMode {
		Flat = SlimDX.Direct3D9.ShadeMode.Flat,
		Gouraud = SlimDX.Direct3D9.ShadeMode.Gouraud,
		Phong = SlimDX.Direct3D9.ShadeMode.Phong
	}

	public enum MultisampleQuality {
		/// <summary>
		/// None and NonMaskable are followed by the explicit sample counts from 2 through 16, each
		/// bound to the SlimDX value of the same name.
		/// </summary>
		None = SlimDX.Direct3D9.MultisampleType.None,
		NonMaskable = SlimDX.Direct3D9.MultisampleType.NonMaskable,
		TwoSamples = SlimDX.Direct3D9.MultisampleType.TwoSamples,
		ThreeSamples = SlimDX.Direct3D9.MultisampleType.ThreeSamples,
		FourSamples = SlimDX.Direct3D9.MultisampleType.FourSamples,
		FiveSamples = SlimDX.Direct3D9.MultisampleType.FiveSamples,
		SixSamples = SlimDX.Direct3D9.MultisampleType.SixSamples,
		SevenSamples = SlimDX.Direct3D9.MultisampleType.SevenSamples,
		EightSamples = SlimDX.Direct3D9.MultisampleType.EightSamples,
		NineSamples = SlimDX.Direct3D9.MultisampleType.NineSamples,
		TenSamples = SlimDX.Direct3D9.MultisampleType.TenSamples,
		ElevenSamples = SlimDX.Direct3D9.MultisampleType.ElevenSamples,
		TwelveSamples = SlimDX.Direct3D9.MultisampleType.TwelveSamples,
		ThirteenSamples = SlimDX.Direct3D9.MultisampleType.ThirteenSamples,
		FourteenSamples = SlimDX.Direct3D9.MultisampleType.FourteenSamples,
		FifteenSamples = SlimDX.Direct3D9.MultisampleType.FifteenSamples,
		SixteenSamples = SlimDX.Direct3D9.MultisampleType.SixteenSamples
	}

	/// <summary>
	/// Unlike the others these members take the default values 0 and 1 and do not map to any SlimDX
	/// enum.
	/// </summary>
	public enum MeshType {
		TriangleMesh,
		LineMesh
	}
}
