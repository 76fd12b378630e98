using System.ComponentModel;

using SlimDX;

namespace SlimDXRenderSystem.Core
{
	/// <summary>
	/// Base of everything placed in the scene: a name and a scale, rotation and translation,
	/// combined into the matrix it is drawn with.
	/// </summary>
	public class Movable
	{
		string name;
		Vector3 position = Vector3.Zero;
		Matrix rotationMatrix = Matrix.Identity;
		Vector3 scale = new Vector3(1f, 1f, 1f);
		Matrix transform = Matrix.Identity;

		[CategoryAttribute("Information")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[CategoryAttribute("Transformation")]
		public Vector3 Position
		{
			get { return position; }
			set { position = value; CalcMatrices(); }
		}

		[CategoryAttribute("Transformation"), Browsable(false)]
		public Matrix RotationMatrix
		{
			get { return rotationMatrix; }
			set { rotationMatrix = value; CalcMatrices(); }
		}

		[CategoryAttribute("Transformation")]
		public Vector3 Scale
		{
			get { return scale; }
			set { scale = value; CalcMatrices(); }
		}

		/// <summary>
		/// Scale, then rotation, then translation.
		/// </summary>
		[Browsable(false)]
		public Matrix Transform
		{
			get { return transform; }
		}

		public void Move(Vector3 direction)
		{
			Position = position + direction;
		}

		public void MoveTo(float x, float y, float z)
		{
			Position = new Vector3(x, y, z);
		}

		/// <summary>
		/// Turns by the angle in radians about the axis, after the rotation so far.
		/// </summary>
		public void Rotate(Vector3 axis, float angle)
		{
			RotationMatrix = rotationMatrix * Matrix.RotationAxis(axis, angle);
		}

		/// <summary>
		/// Changes the scale by the given amounts.
		/// </summary>
		public void Scaling(float x, float y, float z)
		{
			Scale = scale + new Vector3(x, y, z);
		}

		public void CalcMatrices()
		{
			transform = Matrix.Scaling(scale) * rotationMatrix * Matrix.Translation(position);
		}
	}
}
