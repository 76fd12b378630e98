/*
 * Hosts a WPF window around a SlimDX render control that shows one or more triangle meshes, with a
 * property grid, a scene tree, toolbar actions and status-bar feedback. Loading always follows one
 * pattern: a small sphere is shown at once, rendering is paused, and a background thread builds
 * the real scene. That thread waits while the initializing flag is set, then swaps in the mesh and
 * cursor and marshals the tree rebuild and the rendering restart back to the UI thread. Next and
 * Previous walk the supported files in the folder of the open file, and the pick-mode toggles
 * drive the vertex and triangle pick callbacks that write to the status label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using SlimDX.DirectInput;
using System.Windows.Threading;
using Framework;
using SlimDXRenderSystem;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Managers;

namespace MeshBrowser.SlimDXRenderer
{
	/// <summary>
	/// Selects how a click in the render view is read: NONE leaves it for camera manipulation,
	/// POINTS picks a vertex and PRIMITIVES picks a triangle.
	/// </summary>
	public enum PickType
	{
		NONE = 0,
		POINTS = 1,
		PRIMITIVES = 2
	}

	public partial class Window1 : System.Windows.Window
	{
		/// <summary>
		/// Path of the shown file, or a placeholder beginning with "*" while no file is loaded;
		/// Next and Previous rely on that prefix.
		/// </summary>
		private string openFileName;
		/// <summary>
		/// Index 0 is the executable and index 1, when present, the file to open; loadMesh(bool)
		/// overwrites it with the file chosen in the dialog.
		/// </summary>
		private string[] args;
		private TriangleMesh[] meshes;
		/// <summary>
		/// When set, loading a new mesh keeps the current view transforms instead of fitting them
		/// to the new mesh.
		/// </summary>
		private bool lockCamera = false;
		private bool showColorAttribute;
		private bool showVectorAttribute;
		/// <summary>
		/// True only while onLoaded runs; background loader threads poll it so they don't touch the
		/// managers before setup and input registration finish.
		/// </summary>
		private bool initializing = false;
		/// <summary>
		/// Held by a loader thread from its start to its end, so a second load (Next pressed twice)
		/// waits instead of filling the managers at the same time.
		/// </summary>
		private object loadLock = new object();

		public Window1(TriangleMesh[] inputMeshes, bool showColors, bool showVectors)
		{
			meshes = inputMeshes;
			args = Environment.GetCommandLineArgs();
			// The XAML controls must exist before Loaded fires and uses them.
			this.InitializeComponent();
			Loaded += onLoaded;
			showColorAttribute= showColors;
			showVectorAttribute= showVectors;
		}

		void onLoaded(object sender, RoutedEventArgs e)
		{
			// Raised before any loader thread can start, so those threads wait until key and swipe
			// actions are registered and the flag drops again.
			initializing = true;
			m_slimDXControl.InitManagers(this);
			ModuleManager.Instance.ClientSize = new Size(m_slimDXControl.ActualWidth, m_slimDXControl.ActualHeight);
			// The clear colour is mid-grey and the mesh count sizes the manager's mesh slots.
			ModuleManager.Instance.Setup(new ColorRGBA(127, 127, 127, 0), meshes.Length, false, showColorAttribute, showVectorAttribute, false);
			propGrid.SelectedObject = ModuleManager.Instance.Rendersetting;

			RenderManager.Instance.WizardShown = false;

			// Returns at once after starting a background thread, so the Initialize below first
			// builds the tree from the placeholder scene.
			loadMeshes(meshes);

			Initialize();
			m_slimDXControl.addRenderingCallback();
			m_slimDXControl.InitInputManager(this);
			InputManager.Instance.AddKeyClickAction(Key.PageDown, LoadNextMesh);
			InputManager.Instance.AddKeyClickAction(Key.PageUp, LoadPreviousMesh);
			InputManager.Instance.AddControllerSwipeLeftAction(LoadNextMesh);
			InputManager.Instance.AddControllerSwipeRightAction(LoadPreviousMesh);
			initializing = false;

			// animation on event timer, if any
			DispatcherTimer dispatcherTimer = new DispatcherTimer();
			dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
			// A 40 ms interval gives 25 ticks per second.
			dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 40);
			dispatcherTimer.Start();

			if ((bool)MeshBrowser.Properties.Settings.Default["ShowWizard"])
				showWelcomeWizard();
		}

		void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			// Each tick steps to the next mesh slot, so the meshes passed to the constructor play
			// as frames while animation is enabled.
			if (ModuleManager.Instance.Rendersetting.PlayAnimation)
				ModuleManager.Instance.CurrentMesh++;
		}

		/// <summary>
		/// Takes the meshes given to the constructor; meshes[0] is read, so the array must hold at
		/// least one mesh.
		/// </summary>
		private void loadMeshes(TriangleMesh[] meshes)
		{
			// load dummy mesh for defining the axes visualization
			GeoidSource geoidSource = new GeoidSource();
			geoidSource.Depth = 1;
			geoidSource.Execute(1.0d, new Point3D(0.0d, 0.0d, 0.0d));
			setFileName("*no file loaded*");
			TriangleMesh dummyMesh = geoidSource.result;

			// initialize mesh transforms
			ModuleManager.Instance.SetTransforms(dummyMesh);

			// set cursor geometry
			GeoidSource cursorSrc = new GeoidSource();
			// The cursor sphere is sized from the scene: a bounding diagonal of 10 gives a radius
			// of 0.05.
			cursorSrc.Execute(dummyMesh.BoundingBox.MaxDiag / 200d, dummyMesh.BoundingBox.MidPoint);
			ModuleManager.Instance.SetCursor(cursorSrc.result);

			// load dummy mesh
			ModuleManager.Instance.SetMesh(0, dummyMesh);
			// Rendering stays off until the background thread has filled the scene and turns it
			// back on.
			m_slimDXControl.Rendering = false;

			// then asynchronously: - load meshes

			new System.Threading.Thread(delegate()
			{
				System.Threading.Monitor.Enter(loadLock);
				// Polls every 100 ms until onLoaded clears the flag.
				while (initializing)
					System.Threading.Thread.Sleep(100);

				if (!lockCamera)
					ModuleManager.Instance.SetTransforms(meshes[0]);


				// set cursor geometry
				GeoidSource cursorSrc0 = new GeoidSource();
				cursorSrc0.Execute(meshes[0].BoundingBox.MaxDiag / 200.0d, meshes[0].BoundingBox.MidPoint);
				// The scene is cleared before the real cursor and meshes go in, so the placeholder
				// sphere doesn't remain.
				SceneManager.Instance.ClearScene();
				ModuleManager.Instance.SetCursor(cursorSrc0.result);
				for (int i=0; i<meshes.Length; i++)
					ModuleManager.Instance.SetMesh(i, meshes[i]);
				SceneManager.Instance.Initialize();
				// Initialize fills the tree view, so it has to run on the UI thread; Invoke blocks
				// this thread until it is done.
				this.Dispatcher.Invoke(new Action(Initialize));

				this.Dispatcher.Invoke(new Action(delegate()
				{
					m_slimDXControl.Rendering = true;
				}));
				System.Threading.Monitor.Exit(loadLock);
			}).Start();
		}

		private void showWelcomeWizard()
		{
			RenderManager.Instance.WizardShown = true;

			WelcomeWizard wd = new WelcomeWizard();
			// The dialog's checkbox is seeded from the stored setting and written back afterwards,
			// so unticking it persists.
			wd.ShowOnNextRun.IsChecked = (bool)MeshBrowser.Properties.Settings.Default["ShowWizard"];
			wd.ShowDialog();
			MeshBrowser.Properties.Settings.Default["ShowWizard"] = wd.ShowOnNextRun.IsChecked;
			MeshBrowser.Properties.Settings.Default.Save();

			RenderManager.Instance.WizardShown = false;
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
		}

		/// <summary>
		/// Shows the placeholder scene, then takes the file from the command line or, without one,
		/// from an open dialog; cancelling leaves the placeholder and its "*no file loaded*" title.
		/// </summary>
		private void loadMesh(bool wizard)
		{
			// load dummy mesh for defining the axes visualization
			GeoidSource geoidSource = new GeoidSource();
			geoidSource.Depth = 1;
			geoidSource.Execute(1.0d, new Point3D(0.0d, 0.0d, 0.0d));
			setFileName("*no file loaded*");
			TriangleMesh dummyMesh = geoidSource.result;

			// initialize mesh transforms
			ModuleManager.Instance.SetTransforms(dummyMesh);

			// set cursor geometry
			GeoidSource cursorSrc = new GeoidSource();
			cursorSrc.Execute(dummyMesh.BoundingBox.MaxDiag / 200d, dummyMesh.BoundingBox.MidPoint);
			ModuleManager.Instance.SetCursor(cursorSrc.result);

			// load dummy mesh
			ModuleManager.Instance.SetMesh(0, dummyMesh);

			if (args.Length < 2)
			{
				Microsoft.Win32.OpenFileDialog ofd = GetOpenFileDialog();
				if (wizard)
				{
					string path = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
					// Drops the last folder of the executable's directory, so for an executable in
					// <root>\bin the dialog opens in <root>\Meshes.
					path = path.Substring(0, path.LastIndexOf("\\"));
					ofd.InitialDirectory = path + "\\Meshes";
				}
				if (ofd.ShowDialog() == true)
				{
					// Storing the choice as args[1] means later calls reuse this file instead of
					// asking again.
					this.args = new string[] {args[0], ofd.FileName };
				} else
					return;
			}

			loadMesh(this.args[1]);
		}

		private static Microsoft.Win32.OpenFileDialog GetOpenFileDialog()
		{
			Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
			ofd.Filter = "Al supported formats|*.cmx;*.obj;*.off;*.ply;*.stl;*.tri;*.wrl|" +
						 "CMX File|*.cmx|OBJ file|*.obj|OFF file|*.off|PLY file|*.ply|STL file|*.stl|TRI file|*.tri|WRL file|*.wrl|All files|*.*";
			return ofd;
		}

		public void setFileName(string fileName)
		{
			string bitText = "(32-bit)";
			// A pointer size of 8 bytes means the process runs as 64-bit.
			if (IntPtr.Size == 8) bitText = "(64-bit)";
			Title = "MeshBrowser" + bitText + " - " + fileName;
			openFileName = fileName;
		}

		/// <summary>
		/// Same background pattern as loadMeshes but for a single file: reading the file also
		/// happens off the UI thread, and only slot 0 is filled.
		/// </summary>
		private void loadMesh(string fn)
		{
			setFileName(fn);
			Loader loader = new Loader();
			// Binding the loader as DataContext lets the progress bar follow it while the file is
			// read.
			ProgressBar.DataContext = loader;
			m_slimDXControl.Rendering = false;
			new System.Threading.Thread(delegate()
			{
				System.Threading.Monitor.Enter(loadLock);
				TriangleMesh mesh = loader.Load(fn, updateProgress);
				// A file that loads before onLoaded finishes still waits here before touching the
				// managers.
				while (initializing)
					System.Threading.Thread.Sleep(100);

				if (!lockCamera)
					ModuleManager.Instance.SetTransforms(mesh);

				// update cursor geometry
				GeoidSource cursorSrc = new GeoidSource();
				cursorSrc.Execute(mesh.BoundingBox.MaxDiag / 200.0d, mesh.BoundingBox.MidPoint);
				SceneManager.Instance.ClearScene();
				ModuleManager.Instance.SetCursor(cursorSrc.result);

				// load mesh
				ModuleManager.Instance.SetMesh(0, mesh);
				SceneManager.Instance.Initialize();
				this.Dispatcher.Invoke(new Action(Initialize));

				this.Dispatcher.Invoke(new Action(delegate()
				{
					m_slimDXControl.Rendering = true;
				}));
				System.Threading.Monitor.Exit(loadLock);
			}).Start();
		}


		private void updateProgress(double progress)
		{
			// The loader calls this from its worker thread, so the bar is updated through the
			// dispatcher at Render priority; a progress of 0.37 shows as 37.
			this.Dispatcher.Invoke(
				System.Windows.Threading.DispatcherPriority.Render,
				new Action(() => ProgressBar.Value = progress * 100));
		}

		public void Initialize()
		{
			// Called both from the UI thread and through Invoke by the loader threads; the lock
			// keeps two rebuilds from overlapping.
			lock (this)
			{
				ModuleManager.Instance.Initialize(lockCamera);

				// The tree is rebuilt from scratch each time and each node's Tag holds the object
				// the property grid edits when the node is selected.
				treeSceneView.Items.Clear();

				TreeViewItem item = new TreeViewItem() { Header = "Meshes" };
				treeSceneView.Items.Add(item);
				foreach (Group group in SceneManager.Instance.SceneGroups.Values)
				{
					// Groups without objects get no node.
					if (group.NumberOfObjects > 0)
					{
						TreeViewItem childitem = new TreeViewItem() { Header = group.Name };
						item.Items.Add(childitem);
						childitem.Tag = group;
						foreach (SlimDXRenderSystem.Core.Object3D obj in group.Objects.Values)
						{
							TreeViewItem element = new TreeViewItem() { Header = obj.Name };
							childitem.Items.Add(element);
							element.Tag = obj;
							element.Items.Add(new TreeViewItem() { Header = "Material", Tag = obj.Material });
						}
					}
				}

				item = new TreeViewItem() { Header = "Cameras" };
				treeSceneView.Items.Add(item);
				foreach (SlimDXRenderSystem.Core.Camera cam in SceneManager.Instance.SceneCameras.Values)
				{
					item.Items.Add(new TreeViewItem() { Header = cam.Name, Tag = cam });
				}

				item = new TreeViewItem() { Header = "Lights" };
				treeSceneView.Items.Add(item);
				foreach (Light light in SceneManager.Instance.SceneLights.Values)
				{
					item.Items.Add(new TreeViewItem() { Header = light.Name, Tag = light });
				}

				// register pick action, once however often the tree is rebuilt
				ModuleManager.Instance.VertexPickAction -= VertexPick;
				ModuleManager.Instance.PrimitivePickAction -= PrimitivePick;
				ModuleManager.Instance.VertexPickAction += VertexPick;
				ModuleManager.Instance.PrimitivePickAction += PrimitivePick;
			}
		}

		// pick triangle
		private void PrimitivePick(int index, int v1, int v2, int v3)
		{
			// Called by ModuleManager when a triangle is picked, with the triangle index and its
			// three vertex indices.
			PickedCoordinatesLabel.Content = "Triangle " + index + " (" + v1 + ", " + v2 + ", " + v3 + ") selected";
		}

		// pick vertex
		private void VertexPick(int index, double x, double y, double z)
		{
			// Called by ModuleManager when a vertex is picked, with its index and coordinates.
			PickedCoordinatesLabel.Content = "Vertex " + index + " (x: " + x + ", y: " + y + ", z: " + z + ") selected";
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void MenuItem_Click_1(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.OpenFileDialog ofd = GetOpenFileDialog();
			if (ofd.ShowDialog() == true)
			{
				loadMesh(ofd.FileName);
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Rendersetting.SaveCameraPosition();
			// Load camera starts disabled in the XAML and is enabled only once a position has been
			// saved.
			CameraLoadButton.IsEnabled = true;
		}

		private void CameraLoadButton_Click(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Rendersetting.LoadCameraPosition();
		}

		/// <summary>
		/// Saves the current frame.
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Rendersetting.SaveSingleFrame();
		}

		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			LoadPreviousMesh();
		}

		/// <summary>
		/// Loads the supported file that follows the current one in its folder, wrapping to the
		/// first; with three files and the current one at index 2, index 0 is loaded.
		/// </summary>
		private void LoadNextMesh()
		{
			// With only the placeholder shown there is no folder to walk, so the open path is used
			// instead.
			if (openFileName.StartsWith("*"))
			{
				loadMesh(false);
				return;
			}
			string[] fileNames = Directory.GetFiles(openFileName.Substring(0, openFileName.LastIndexOf("\\")));
			List<string> meshFileNames = new List<string>();
			foreach (string fn in fileNames)
			{
				if (isFileSupported(fn))
					meshFileNames.Add(fn);
			}

			for (int i = 0; i < meshFileNames.Count; i++)
			{
				// Exact string match against the full paths returned by Directory.GetFiles; if the
				// current file isn't found, nothing is loaded.
				if (meshFileNames[i] == openFileName)
				{
					if (i + 1 < meshFileNames.Count)
						loadMesh(meshFileNames[i + 1]);
					else
						loadMesh(meshFileNames[0]);
					break;
				}
			}
		}

		/// <summary>
		/// Mirror of LoadNextMesh: the current file at index 0 wraps to the last file in the list.
		/// </summary>
		private void LoadPreviousMesh()
		{
			if (openFileName.StartsWith("*"))
			{
				loadMesh(false);
				return;
			}
			string[] fileNames = Directory.GetFiles(openFileName.Substring(0, openFileName.LastIndexOf("\\")));
			List<string> meshFileNames = new List<string>();
			foreach (string fn in fileNames)
			{
				if (isFileSupported(fn))
					meshFileNames.Add(fn);
			}

			for (int i = 0; i < meshFileNames.Count; i++)
			{
				if (meshFileNames[i] == openFileName)
				{
					if (i - 1 < 0)
						loadMesh(meshFileNames[meshFileNames.Count - 1]);
					else
						loadMesh(meshFileNames[i - 1]);
					break;
				}
			}
		}

		/// <summary>
		/// Matches only an all-lowercase or all-uppercase extension, so a name ending in ".Obj" is
		/// not counted.
		/// </summary>
		private bool isFileSupported(string fn)
		{
			if (fn.EndsWith(".obj")) return true;
			else if (fn.EndsWith(".OBJ")) return true;
			else if (fn.EndsWith(".wrl")) return true;
			else if (fn.EndsWith(".WRL")) return true;
			else if (fn.EndsWith(".tri")) return true;
			else if (fn.EndsWith(".TRI")) return true;
			else if (fn.EndsWith(".stl")) return true;
			else if (fn.EndsWith(".STL")) return true;
			else if (fn.EndsWith(".cmx")) return true;
			else if (fn.EndsWith(".CMX")) return true;
			else if (fn.EndsWith(".ply")) return true;
			else if (fn.EndsWith(".PLY")) return true;
			else if (fn.EndsWith(".off")) return true;
			else if (fn.EndsWith(".OFF")) return true;
			return false;
		}

		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			LoadNextMesh();
		}

		private void Button_Click_4(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Recenter();
		}

		private void Button_Click_5(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Rendersetting.ToggleShowNormals();
		}

		private void Button_Click_6(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Rendersetting.ToggleLighting();
		}

		private void Button_Click_7(object sender, RoutedEventArgs e)
		{
			// The toggle's checked state is set from the field so the button and lockCamera always
			// agree.
			lockCamera = !lockCamera;
			CameraLockButton.IsChecked = lockCamera;
		}

		private void ToggleButton_Click(object sender, RoutedEventArgs e)
		{
			// The three mode buttons behave as one exclusive group: each handler sets all three so
			// exactly one stays checked.
			ModuleManager.Instance.Pick = PickType.NONE;
			pickPoints.IsChecked = false;
			pickPrimitives.IsChecked = false;
			manipulate.IsChecked = true;
		}

		private void pickPoints_Click(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Pick = PickType.POINTS;
			pickPoints.IsChecked = true;
			pickPrimitives.IsChecked = false;
			manipulate.IsChecked = false;
		}

		private void pickPrimitives_Click(object sender, RoutedEventArgs e)
		{
			ModuleManager.Instance.Pick = PickType.PRIMITIVES;
			pickPoints.IsChecked = false;
			pickPrimitives.IsChecked = true;
			manipulate.IsChecked = false;
		}

		private void Button_Click_8(object sender, RoutedEventArgs e)
		{
			propGrid.SelectedObject = ModuleManager.Instance.Rendersetting;
		}

		private void treeSceneView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Top-level nodes carry no Tag, so selecting one clears the property grid.
			if (treeSceneView.SelectedItem != null)
				propGrid.SelectedObject = (treeSceneView.SelectedItem as TreeViewItem).Tag;
		}

		private void m_slimDXControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Stored in coordinates relative to the render control, not the window.
			ModuleManager.Instance.MouseX = e.GetPosition(m_slimDXControl).X;
			ModuleManager.Instance.MouseY = e.GetPosition(m_slimDXControl).Y;
		}

		private void Button_Click_10(object sender, RoutedEventArgs e) // find vertex 
		{
			FindVertex findVertex = new FindVertex();
			// Limits the spinner to valid vertex indices: a mesh with 100 points allows 0 to 99.
			findVertex.IndexUpDown.Maximum = ModuleManager.Instance.CurrentObject.Points.Length - 1;
			findVertex.IndexUpDown.Value = 0;
			if (findVertex.ShowDialog() == true)
			{
				// Switches to vertex pick mode first so the pick is shown and reported as a
				// vertex.
				pickPoints_Click(sender, e);
				ModuleManager.Instance.PickVertex((int)findVertex.IndexUpDown.Value);
			}
		}

		private void Button_Click_9(object sender, RoutedEventArgs e) // find triangle
		{
			FindVertex findVertex = new FindVertex();
			// Reuses the vertex dialog with a different title and label.
			findVertex.Title = "Find Triangle";
			findVertex.IndexLabel.Content = "Triangle index:";
			findVertex.IndexUpDown.Maximum = ModuleManager.Instance.CurrentObject.Primitives.Length - 1;
			findVertex.IndexUpDown.Value = 0;
			if (findVertex.ShowDialog() == true)
			{
				// Switches to triangle pick mode first so the pick is shown and reported as a
				// triangle.
				pickPrimitives_Click(sender, e);
				ModuleManager.Instance.PickPrimitive((int)findVertex.IndexUpDown.Value);
			}
		}

		private void MenuItem_Click_2(object sender, RoutedEventArgs e)
		{
			AboutDialog dlg = new AboutDialog();
			dlg.ShowDialog();
		}

		private void MenuItem_Click_3(object sender, RoutedEventArgs e)
		{
			showWelcomeWizard();
		}

		private void MenuItem_Click_4(object sender, RoutedEventArgs e)
		{
			AssociationsDialog dlg = new AssociationsDialog();
			if (dlg.ShowDialog() == true)
			{
				List<string> extensions = new List<string>();
				// Each extension is added only when it is ticked now and wasn't associated when
				// the dialog opened; unticking one adds nothing.
				if (dlg.cbObj.IsChecked.Value && !dlg.orig[0]) extensions.Add(".obj");
				if (dlg.cbTri.IsChecked.Value && !dlg.orig[1]) extensions.Add(".tri");
				if (dlg.cbStl.IsChecked.Value && !dlg.orig[2]) extensions.Add(".stl");
				if (dlg.cbWrl.IsChecked.Value && !dlg.orig[3]) extensions.Add(".wrl");
				if (dlg.cbPly.IsChecked.Value && !dlg.orig[4]) extensions.Add(".ply");
				if (dlg.cbCmx.IsChecked.Value && !dlg.orig[5]) extensions.Add(".cmx");
				if (dlg.cbOff.IsChecked.Value && !dlg.orig[6]) extensions.Add(".off");

				if (extensions.Count > 0)
				{
					System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
					startInfo.FileName = Environment.GetCommandLineArgs()[0];
					// With .obj and .stl newly ticked the arguments become "-a  .obj .stl".
					startInfo.Arguments = "-a ";
					foreach (string s in extensions)
						startInfo.Arguments += " " + s;
					// The "runas" verb asks Windows to start the same executable with elevated
					// rights; WaitForExit blocks the UI until that process ends.
					startInfo.Verb = "runas";
					System.Diagnostics.Process p = new System.Diagnostics.Process();
					p.StartInfo = startInfo;
					try
					{
						p.Start();
						p.WaitForExit();
					}
					catch (System.ComponentModel.Win32Exception)
					{
						// Thrown when the user declines the elevation prompt; nothing is registered then.
					}
				}
			}
		}

		private void MenuItem_Click_5(object sender, RoutedEventArgs e)
		{
			ControlsWindow cw = new ControlsWindow();
			cw.ShowDialog();
		}

		private void MenuItem_Click_6(object sender, RoutedEventArgs e)
		{
			SettingsWindow sw = new SettingsWindow();
			sw.ShowDialog();
		}
	}
}
