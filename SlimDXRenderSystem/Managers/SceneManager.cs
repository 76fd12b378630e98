using System.Collections.Generic;
using System.Windows;
using System.IO;

using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Direct3DBase;

using SlimDX;
using SlimDX.DirectInput;
using Color = System.Windows.Media.Color;

namespace SlimDXRenderSystem.Managers
{
	/// <summary>
	/// Scene tree manager. Holds the objects, groups, cameras and lights of the scene
	/// and stores and loads worldfiles.
	/// </summary>
	public class SceneManager : Singleton<SceneManager>
	{
		/// <summary>
		/// System defined group containing objects for which the user
		/// has not defined a group.
		/// </summary>
		Group undefGrp = new Group("Undefined");

		/// <summary>
		/// The scene groups. Groups registered in this dictionary.
		/// All groups will be disposed if clearscene is called.
		/// </summary>
		Dictionary<string, Group> sceneGroups;
		/// <summary>
		/// The scene objects. Objects registered in this dictionary.
		/// All objects will be disposed if clearscene is called.
		/// </summary>
		Dictionary<string, Object3D> sceneObjects;
		Dictionary<string, Camera> sceneCameras;
		Dictionary<string, Light> sceneLights;

		Light activeLight;
		Light cursorLight;
		Camera activeCamera;
		Object3D cursor;

		/// <summary>
		/// The cursor. Bound to mouse movement when enabled.
		/// </summary>
		/// <value>The cursor.</value>
		public Object3D Cursor
		{
			get { return cursor; }
			set { cursor = value; }
		}

		/// <summary>
		/// Gets the camera.
		/// </summary>
		/// <value>The camera.</value>
		public Camera Camera
		{
			get { return activeCamera; }
		}

		/// <summary>
		/// Gets the light.
		/// </summary>
		/// <value>The light.</value>
		public Light Light
		{
			get { return activeLight; }
		}

		/// <summary>
		/// Gets or sets the light bound to cursor.
		/// </summary>
		/// <value>The cursor light.</value>
		public Light CursorLight
		{
			get { return cursorLight; }
			set { cursorLight = value; }
		}

		/// <summary>
		/// Gets the scene groups, keyed by their name for indexed access.
		/// </summary>
		/// <value>The scene groups.</value>
		public Dictionary<string, Group> SceneGroups
		{
			get { return sceneGroups; }
		}

		/// <summary>
		/// Gets the scene cameras, keyed for indexed access.
		/// </summary>
		/// <value>The scene cameras.</value>
		public Dictionary<string, Camera> SceneCameras
		{
			get { return sceneCameras; }
		}

		/// <summary>
		/// Gets the scene lights, keyed by name for indexed access.
		/// </summary>
		/// <value>The scene lights.</value>
		public Dictionary<string, Light> SceneLights
		{
			get { return sceneLights; }
		}

		/// <summary>
		/// The base-position (zero translation, rotation and scale)
		/// transformation for the whole world. Makes per-frame modification
		/// of world transform redundant.
		/// </summary>
		Matrix worldMatrix = Matrix.Identity;
		/// <summary>
		/// Gets or sets the world matrix.
		/// </summary>
		/// <value>The world matrix.</value>
		public Matrix WorldMatrix
		{
			get { return worldMatrix; }
			set
			{
				worldMatrix = value;
				// Updating the effect variable:
				if (EffectManager.Instance.SuperEffect != null) 
					EffectManager.Instance.SetParameter<Matrix>(Direct3DBase.Effect.WORLD, worldMatrix);
			}
		}

		/// <summary>
		/// Sets the world transform.
		/// </summary>
		/// <param name="mat">The mat.</param>
		public void SetWorldTransform(Matrix mat) {
			EffectManager.Instance.SetParameter<Matrix>(Direct3DBase.Effect.WORLD, mat);
			EffectManager.Instance.SetParameter<Matrix>(Direct3DBase.Effect.WORLDVIEWPROJECTION, mat * Camera.ViewMatrix * Camera.ProjectionMatrix);
		}

		#region World building methods

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize() {
			// Create base group.
			sceneGroups = new Dictionary<string, Group>();
			sceneObjects = new Dictionary<string, Object3D>();
			// Add the undefined-group constant to the groups:
			sceneGroups.Add("Undefined", undefGrp);
		}

		/// <summary>
		/// Creates an object.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public Object3D CreateObject(string name) {
			if (sceneObjects.ContainsKey(name)) return null;
			Object3D obj = new Object3D(name);
			if(name != "Cursor") sceneObjects.Add(name, obj);
			else cursor = obj;
			undefGrp.AddObject(obj);
			return obj;
		}

		/// <summary>
		/// Creates the group.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="m">Optional movable object to take the position
		/// from, without making this group a child.</param>
		/// <returns></returns>
		public Group CreateGroup(string name, Movable m) {
			if (sceneGroups == null) sceneGroups = new Dictionary<string, Group>();
			if (sceneGroups.ContainsKey(name)) return null;
			Group group = new Group(name);
			sceneGroups.Add(name, group);
			if (m != null) {
				group.Position = m.Position;
				group.RotationMatrix = m.RotationMatrix;
				group.CalcMatrices();
			}
			return group;
		}

		/// <summary>
		/// Adds the object.
		/// </summary>
		/// <param name="obj">The obj.</param>
		public void AddObject(Object3D obj) {
			if (sceneObjects == null) sceneObjects = new Dictionary<string, Object3D>();
			// Needed for cancel undo:
			if (sceneObjects.ContainsKey(obj.Name)) sceneObjects[obj.Name] = obj;
			if(obj.Group == null) undefGrp.AddObject(obj);
			if (!sceneObjects.ContainsKey(obj.Name)) sceneObjects.Add(obj.Name, obj);
		}

		/// <summary>
		/// Detaches the object.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The object, without it being drawn anymore.</returns>
		public Object3D DetachObject(string name) {
			Object3D obj = sceneObjects[name];
			sceneObjects.Remove(name);
			return obj;
		}

		/// <summary>
		/// Gets the object.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public Object3D GetObject(string name) {
			if (sceneObjects.ContainsKey(name))
				return sceneObjects[name];
			else
				return null;
		}

		/// <summary>
		/// Finds the object.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public Object3D FindObject(string name) {
			if (sceneObjects != null) {
				if (sceneObjects.ContainsKey(name)) return sceneObjects[name];
				else {
					Object3D result = null;
					foreach (Object3D obj in sceneObjects.Values) {
						result = obj.FindChild(name);
						if (result != null) return result;
					}
					return result;
				}
			} else {
				return null;
			}
		}

		#endregion

		#region Camera and Light methods

		/// <summary>
		/// Creates the camera.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public Camera CreateCamera(string name) {
			if (sceneCameras == null) sceneCameras = new Dictionary<string,Camera>();
			if (sceneCameras.ContainsKey(name)) return null;
			Camera cam = new Camera(name);
			cam.LookAt(new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 0f), Vector3.UnitY);
			sceneCameras.Add(name, cam);
			activeCamera = cam;
			return cam;
		}

		/// <summary>
		/// Select active camera.
		/// </summary>
		/// <param name="name">The name.</param>
		public void SelectCamera(string name) {
			Camera cam;
			if (sceneCameras == null || !sceneCameras.TryGetValue(name, out cam)) return;
			if (cam == null) return;
			activeCamera = cam;
		}

		/// <summary>
		/// Removes the camera.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public bool RemoveCamera(string name) {
			return sceneCameras.Remove(name);
		}

		/// <summary>
		/// Creates the light.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public Light CreateLight(string name) {
			if (sceneLights == null) sceneLights = new Dictionary<string,Light>();
			if (sceneLights.ContainsKey(name)) return sceneLights[name];
			Light light = new Light(name);
			sceneLights.Add(name, light);
			if (name != "Cursor") { if (activeLight == null) activeLight = light; }
			else cursorLight = light;
			return light;
		}

		#endregion

		#region Draw, Save, Clear

		/// <summary>
		/// Draws the objects. Called from renderer.
		/// </summary>
		public void DrawObjects() {
			// Just draw objects
			// groups have no own drawing method
			if (sceneObjects != null) {
				foreach (Object3D obj in sceneObjects.Values) {
					obj.Draw();
				}
			}
			// Draw the cursor
			if (cursor != null) {
				cursor.Draw();
			}
		}

		/// <summary>
		/// Saves the world.
		/// </summary>
		public void SaveWorld() {
			Stream s = new FileStream("world.bin", FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter w = new BinaryWriter(s);
			WriteMatrix(w, worldMatrix);
			foreach (Group g in sceneGroups.Values) {
				WriteVector(w, g.Position);
				WriteMatrix(w, g.RotationMatrix);
				WriteVector(w, g.Scale);
			}
			w.Flush();
			s.Close();
			// Save current camera and light configuration
			Camera.SavePosition("camera.bin");
			Singleton<RenderManager>.Instance.Renderer.SaveLightTransformations("light.bin");
		}

		/// <summary>
		/// Loads the world.
		/// </summary>
		public void LoadWorld() {
			Stream s = new MemoryStream(File.ReadAllBytes("world.bin"));
			BinaryReader r = new BinaryReader(s);
			WorldMatrix = ReadMatrix(r);
			foreach (Group g in sceneGroups.Values) {
				g.Position = ReadVector(r);
				g.RotationMatrix = ReadMatrix(r);
				g.Scale = ReadVector(r);
			}
			s.Close();
			// Load saved camera and light configuration
			Camera.LoadPosition("camera.bin");
			Singleton<RenderManager>.Instance.Renderer.LoadLightTransformations("light.bin");
		}

		/// <summary>
		/// Writes a matrix row by row.
		/// </summary>
		private static void WriteMatrix(BinaryWriter w, Matrix m) {
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 4; col++)
					w.Write(m[row, col]);
		}

		/// <summary>
		/// Reads a matrix row by row.
		/// </summary>
		private static Matrix ReadMatrix(BinaryReader r) {
			Matrix m = new Matrix();
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 4; col++)
					m[row, col] = r.ReadSingle();
			return m;
		}

		/// <summary>
		/// Writes a vector.
		/// </summary>
		private static void WriteVector(BinaryWriter w, Vector3 v) {
			w.Write(v.X);
			w.Write(v.Y);
			w.Write(v.Z);
		}

		/// <summary>
		/// Reads a vector.
		/// </summary>
		private static Vector3 ReadVector(BinaryReader r) {
			return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		}

		/// <summary>
		/// Clears the scene.
		/// </summary>
		public void ClearScene() {
			if (sceneObjects != null) {
				// Clean up all movables before clear:
				foreach (Object3D obj in sceneObjects.Values) {
					obj.Dispose();					
				}
				// Remove all references
				sceneObjects.Clear();
			}
			if (sceneGroups != null) {
				// Clean up all movables before clear:
				foreach (Group grp in sceneGroups.Values) {
					grp.Dispose();					
				}
				// Remove all references
				sceneGroups.Clear();
				// Keep the undefined-group constant:
				sceneGroups.Add("Undefined", undefGrp);
			}
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public void Dispose() {
			// Cleanup all
			ClearScene();
		}

		#endregion
	}
}
