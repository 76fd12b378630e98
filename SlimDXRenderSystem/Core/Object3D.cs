using System.ComponentModel;

using SlimDX;

using SlimDXRenderSystem.Direct3D9;
using SlimDXRenderSystem.Direct3DBase;
using SlimDXRenderSystem.Managers;

namespace SlimDXRenderSystem.Core
{
	/// <summary>
	/// A drawable object of the scene: a mesh of the Direct3D version in use, its material and the
	/// group it belongs to.
	/// </summary>
	public class Object3D : Movable
	{
		Group group;
		bool visible = false;
		Material material = new Material();
		Mesh mesh;

		[CategoryAttribute("Relationship"), ReadOnlyAttribute(true)]
		public Group Group
		{
			get { return group; }
			set { group = value; }
		}

		[CategoryAttribute("Information")]
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		[Browsable(false)]
		public Material Material
		{
			get { return material; }
			set { material = value; }
		}

		public Object3D(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Creates the mesh and fills its vertex buffer with all given vertices; count is the
		/// number of the object's own points among them.
		/// </summary>
		public void SetMeshVertices(Vector3[] vertices, Vector3[] normals, int[] colors, int count)
		{
			switch (RenderManager.Instance.D3dVersion) {
				case D3DVersion.Direct3D9:
					mesh = new Mesh9();
					break;
			}
			mesh.InitVertexBuffer(vertices, normals, colors);
		}

		public void AddMeshIndices(string name, MeshType type, uint[] indices)
		{
			mesh.AddIndexBuffer(name, type, indices);
		}

		public void EnableDrawIndices(string name)
		{
			mesh.EnableDrawIndices(name);
		}

		public void DisableDrawIndices(string name)
		{
			mesh.DisableDrawIndices(name);
		}

		/// <summary>
		/// Draws with the other object's index buffers.
		/// </summary>
		public void SetMeshSameIndexBuffer(Object3D other)
		{
			Mesh9 mine = (Mesh9)mesh;
			Mesh9 theirs = (Mesh9)other.mesh;
			mine.IndexBuffers = theirs.IndexBuffers;
			mine.IndexBuffersType = theirs.IndexBuffersType;
			mine.IndexBuffersLengths = theirs.IndexBuffersLengths;
			mine.IndexBuffersDrawables = theirs.IndexBuffersDrawables;
		}

		public void Draw()
		{
			if (!visible || mesh == null) return;
			Matrix world = Transform * SceneManager.Instance.WorldMatrix;
			if (group != null) world *= group.Transform;
			SceneManager.Instance.SetWorldTransform(world);
			EffectManager.Instance.SetParameter<MaterialStruct>(Effect.MATERIAL, material.MaterialStruct);
			EffectManager.Instance.SuperEffect.ApplyChanges();
			mesh.Draw();
		}

		/// <summary>
		/// Objects have no children, so none is found.
		/// </summary>
		public Object3D FindChild(string name)
		{
			return null;
		}

		public void Dispose()
		{
			if (mesh != null) {
				mesh.Dispose();
				mesh = null;
			}
		}
	}
}
