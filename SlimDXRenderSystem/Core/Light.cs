/*
 * Wraps one scene light for a property grid. The colour, direction, position and radius properties
 * read and write straight into the held LightStruct, while the name and type are kept in fields of
 * their own.
 */
using System.ComponentModel;

using SlimDX;
using SlimDX.Direct3D9;

namespace SlimDXRenderSystem.Core
{
	/// <summary>
	/// A light of the scene; its values are kept in the LightStruct that the effect takes.
	/// </summary>
	public class Light
	{
		string name;
		LightType type = LightType.Directional;
		LightStruct light;

		[CategoryAttribute("Information")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public LightType Type
		{
			get { return type; }
			set { type = value; }
		}

		[Browsable(false)]
		public LightStruct LightStruct
		{
			get { return light; }
			set { light = value; }
		}

		public System.Windows.Media.Color Ambient
		{
			get { return System.Windows.Media.Color.FromScRgb(light.Ambient.W, light.Ambient.X, light.Ambient.Y, light.Ambient.Z); }
			// Only the ScRGB red, green and blue are stored, in X, Y and Z, with W fixed at 1. The
			// getter reads W back as alpha, so setting (0.5, 0.2, 0.1) at alpha 0.3 reads back as
			// the same colour at alpha 1.
			set { light.Ambient = new Vector4(value.ScR, value.ScG, value.ScB, 1.0f); }
		}

		public System.Windows.Media.Color Diffuse
		{
			get { return System.Windows.Media.Color.FromScRgb(light.Diffuse.W, light.Diffuse.X, light.Diffuse.Y, light.Diffuse.Z); }
			// Stored as for Ambient: the alpha is dropped and W becomes 1.
			set { light.Diffuse = new Vector4(value.ScR, value.ScG, value.ScB, 1.0f); }
		}

		public System.Windows.Media.Color Specular
		{
			get { return System.Windows.Media.Color.FromScRgb(light.Specular.W, light.Specular.X, light.Specular.Y, light.Specular.Z); }
			set { light.Specular = new Vector4(value.ScR, value.ScG, value.ScB, 1.0f); }
		}

		public Vector3 Direction
		{
			get { return light.Direction; }
			set { light.Direction = value; }
		}

		public Vector3 Position
		{
			get { return light.Position; }
			set { light.Position = value; }
		}

		public float Radius
		{
			get { return light.Radius; }
			set { light.Radius = value; }
		}

		public Light(string name)
		{
			this.name = name;
		}
	}
}
