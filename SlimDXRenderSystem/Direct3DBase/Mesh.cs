using System.Windows;

using SlimDX;

namespace SlimDXRenderSystem.Direct3DBase {
	/// <summary>
	/// Abstract base class for all platform/version specific Mesh implementations. Provides basic
	/// operations for vertex and index buffers and drawing.
	/// </summary>
	public abstract class Mesh {

		#region abstract methods.

		/// <summary>
		/// Gets the count of the mesh's vertices.
		/// </summary>
		/// <value></value>
		public abstract int Vertices { get;}

		/// <summary>
		/// Gets the count of mesh's primitives.
		/// </summary>
		/// <value></value>
		public abstract int Primitives { get;}

		/// <summary>
		/// Draws this instance. This is bound to the Device being rendered to at the moment.
		/// </summary>
		public abstract void Draw();

		/// <summary>
		/// Initializes the vertex buffer (GPU implementation).
		/// </summary>
		public abstract void InitVertexBuffer(Vector3[] points, Vector3[] normals, int[] colors);

		/// <summary>
		/// Adds a new index buffer.
		/// </summary>
		/// <param name="indices">The indices.</param>
		public abstract void AddIndexBuffer(string name, MeshType type, uint[] indices);
		/// <summary>
		/// Enables the draw indices.
		/// </summary>
		/// <param name="name">The name.</param>
		public abstract void EnableDrawIndices(string name);
		/// <summary>
		/// Disables the draw indices.
		/// </summary>
		/// <param name="name">The name.</param>
		public abstract void DisableDrawIndices(string name);

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public abstract void Dispose();
		#endregion
	}
}
