using System;
using System.ComponentModel;
using System.IO;

using SlimDX;

namespace SlimDXRenderSystem.Core
{
	/// <summary>
	/// A perspective camera looking from its eye at a target.
	/// </summary>
	public class Camera
	{
		string name;
		Vector3 eye, target, up;
		float fov, zoomedFov, aspect, near, far;
		Matrix viewMatrix = Matrix.Identity;
		Matrix projectionMatrix = Matrix.Identity;

		[CategoryAttribute("Information")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The eye.
		/// </summary>
		[CategoryAttribute("Transformation")]
		public Vector3 Position
		{
			get { return eye; }
		}

		[Browsable(false)]
		public Matrix ViewMatrix
		{
			get { return viewMatrix; }
		}

		[Browsable(false)]
		public Matrix ProjectionMatrix
		{
			get { return projectionMatrix; }
		}

		/// <summary>
		/// The view's right in world space.
		/// </summary>
		[Browsable(false)]
		public Vector3 XAxis
		{
			get { return new Vector3(viewMatrix.M11, viewMatrix.M21, viewMatrix.M31); }
		}

		/// <summary>
		/// The view's up in world space.
		/// </summary>
		[Browsable(false)]
		public Vector3 YAxis
		{
			get { return new Vector3(viewMatrix.M12, viewMatrix.M22, viewMatrix.M32); }
		}

		/// <summary>
		/// The view's forward in world space.
		/// </summary>
		[Browsable(false)]
		public Vector3 ZAxis
		{
			get { return new Vector3(viewMatrix.M13, viewMatrix.M23, viewMatrix.M33); }
		}

		public Camera(string name)
		{
			this.name = name;
		}

		public void LookAt(Vector3 eye, Vector3 target, Vector3 up)
		{
			this.eye = eye;
			this.target = target;
			this.up = up;
			viewMatrix = Matrix.LookAtLH(eye, target, up);
		}

		/// <summary>
		/// Sets the projection; the field of view is in degrees.
		/// </summary>
		public void Perspective(float fieldOfView, float aspect, float near, float far)
		{
			fov = fieldOfView;
			this.aspect = aspect;
			this.near = near;
			this.far = far;
			SetFieldOfView(fieldOfView);
		}

		/// <summary>
		/// Turns the eye about the target by the given degrees: x about the view's up, y about its
		/// right and z about its forward axis.
		/// </summary>
		public void Rotate(float x, float y, float z)
		{
			Matrix rotation = Matrix.RotationAxis(YAxis, Utils.ToRadians(x)) *
				Matrix.RotationAxis(XAxis, Utils.ToRadians(y)) *
				Matrix.RotationAxis(ZAxis, Utils.ToRadians(z));
			Vector3 offset = Vector3.TransformNormal(eye - target, rotation);
			LookAt(target + offset, target, Vector3.TransformNormal(YAxis, rotation));
		}

		/// <summary>
		/// Moves eye and target together: x to the left, y up and z back.
		/// </summary>
		public void Move(float x, float y, float z)
		{
			Vector3 d = YAxis * y - XAxis * x - ZAxis * z;
			LookAt(eye + d, target + d, up);
		}

		/// <summary>
		/// Widens the field of view by d degrees; a negative d zooms in.
		/// </summary>
		public void Zoom(float d)
		{
			SetFieldOfView(Math.Max(1f, Math.Min(179f, zoomedFov + d)));
		}

		public void ResetZoom()
		{
			SetFieldOfView(fov);
		}

		void SetFieldOfView(float degrees)
		{
			zoomedFov = degrees;
			projectionMatrix = Matrix.PerspectiveFovLH(Utils.ToRadians(degrees), aspect, near, far);
		}

		public void SavePosition(string file)
		{
			using (BinaryWriter writer = new BinaryWriter(new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))) {
				foreach (Vector3 v in new Vector3[] { eye, target, up }) {
					writer.Write(v.X);
					writer.Write(v.Y);
					writer.Write(v.Z);
				}
				writer.Write(zoomedFov);
			}
		}

		public void LoadPosition(string file)
		{
			using (BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))) {
				Vector3[] v = new Vector3[3];
				for (int i = 0; i < 3; i++)
					v[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
				LookAt(v[0], v[1], v[2]);
				SetFieldOfView(reader.ReadSingle());
			}
		}
	}
}
