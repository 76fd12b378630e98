/*
 * Wraps a MaterialStruct and exposes its colour channels as WPF scRGB colours for property
 * editing. The constructor gives a new material near-white diffuse, white specular, black
 * emissive, dim ambient and a shininess of 50.
 */
using System.ComponentModel;
using System.Windows.Media;
using SlimDX;

namespace SlimDXRenderSystem.Core
{
	public class Material
	{
		static readonly Vector4 DEF_DIFFUSE = new Vector4(0.95f, 0.95f, 0.95f, 1.0f);
		static readonly Vector4 DEF_SPECULAR = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		static readonly Vector4 DEF_EMISSIVE = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
		static readonly Vector4 DEF_AMBIENT = new Vector4(0.05f, 0.05f, 0.05f, 1.0f);
		const int DEF_SPECULAR_SHININESS = 50;

		MaterialStruct material;
		
		[Browsable(false)]
		public MaterialStruct MaterialStruct
		{
			get { return material; }
			set { material = value; }
		}

		public System.Windows.Media.Color Ambient
		{
			get
			{
				// FromScRgb takes alpha first, so W becomes alpha and X, Y, Z become red, green
				// and blue.
				return Color.FromScRgb(material.Ambient.W, material.Ambient.X, material.Ambient.Y, material.Ambient.Z);
			}
			set
			{
				// The incoming colour's alpha is dropped; W is always written as 1.
				material.Ambient = new Vector4(value.ScR, value.ScG, value.ScB, 1.0f);
			}
		}

		public System.Windows.Media.Color Diffuse
		{
			get
			{
				return Color.FromScRgb(material.Diffuse.W, material.Diffuse.X, material.Diffuse.Y, material.Diffuse.Z);
			}
			set
			{
				material.Diffuse = new Vector4(value.ScR, value.ScG, value.ScB, 1.0f);
			}
		}

		public System.Windows.Media.Color Specular
		{
			get
			{
				return Color.FromScRgb(material.Specular.W, material.Specular.X, material.Specular.Y, material.Specular.Z);
			}
			set
			{
				material.Specular = new Vector4(value.ScR, value.ScG, value.ScB, 1.0f);
			}
		}

		public System.Windows.Media.Color Emissive
		{
			get
			{
				return System.Windows.Media.Color.FromScRgb(material.Emissive.W, material.Emissive.X, material.Emissive.Y, material.Emissive.Z);
			}
			set
			{
				material.Emissive = new Vector4(value.ScR, value.ScG, value.ScB, 1.0f);
			}
		}

		public float SpecularShininess
		{
			get { return material.Shininess; }
			set
			{
				// Negative values are clamped, so -3 is stored as 0, while any value of 0 or more
				// is kept as given.
				if (value < 0.0f) material.Shininess = 0.0f;
				else material.Shininess = value;
			}
		}

		public Material()
		{
			// Each channel that the default values do not cover stays at its zeroed starting
			// value.
			material = new MaterialStruct();
			material.Diffuse = DEF_DIFFUSE;
			material.Specular = DEF_SPECULAR;
			material.Shininess = DEF_SPECULAR_SHININESS;
			material.Emissive = DEF_EMISSIVE;
			material.Ambient = DEF_AMBIENT;
		}
	}
}
