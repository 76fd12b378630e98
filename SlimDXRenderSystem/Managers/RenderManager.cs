using System;
using System.Windows;
using System.Windows.Media;

using SlimDX;
using SlimDX.Direct3D9;

using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Direct3D9;
using SlimDXRenderSystem.Direct3DBase;

using Device = SlimDX.Direct3D9.Device;
using Effect = SlimDXRenderSystem.Direct3DBase.Effect;
using SlimDXControl = SlimDXRenderSystem.UIElements.SlimDXControl;

namespace SlimDXRenderSystem.Managers
{
	/// <summary>
	/// Render system management class. Gets used by the main window to create the required
	/// renderer instance, configure it and manage io.
	/// Keeps all to this class related properties and methods in one place, so the rest of the 
	/// code does not need to know how the renderer and camera is configured and so on.
	/// </summary>
	public class RenderManager : Singleton<RenderManager>
	{
		// read only defaults:
		private static readonly D3DVersion DEF_D3DVERSION = D3DVersion.Direct3D9;
		private static readonly Color DEF_AMBIENT = Colors.Gray;
		private static readonly ShadeMode DEF_SHADEMODE = ShadeMode.Gouraud;
		private static readonly FillMode DEF_FILLMODE = FillMode.Solid;
		private static readonly Cull DEF_CULL = Cull.None;
		private static readonly MultisampleQuality DEF_MULTISAMPLE = MultisampleQuality.None;
		private const float DEF_AMBIENT_INTENSITY = 0.25f; // between 0 and 1
		private const bool DEF_LIGHTING = true;
		private const string DEF_EFFECT_RESOURCE = "MeshBrowser.Resources.Effects.default.fx";

		// Default world axis:
		public static readonly Vector3 WORLD_X_AXIS = Vector3.UnitX;
		public static readonly Vector3 WORLD_Y_AXIS = Vector3.UnitY;
		public static readonly Vector3 WORLD_Z_AXIS = Vector3.UnitZ;

		#region properties

		private Window mainWindow;

		/// <summary>
		/// Gets or sets the main window.
		/// </summary>
		/// <value>The main window.</value>
		public Window MainWindow { get { return mainWindow; } set { mainWindow = value; } }

		private Action renderTextAction = null;
		/// <summary>
		/// Gets or sets the render text action.
		/// That Action should be registered somewhere else.
		/// </summary>
		/// <value>The render text action.</value>
		public Action RenderTextAction
		{
			get { return renderTextAction; }
			set { renderTextAction = value; }
		}

		private bool wizardShown = true;
		/// <summary>
		/// Gets or sets a value indicating whether [wizard shown].
		/// </summary>
		/// <value><c>true</c> if [wizard shown]; otherwise, <c>false</c>.</value>
		public bool WizardShown
		{
			get { return wizardShown; }
			set
			{
				wizardShown = value;
			}
		}

		private SlimDXControl renderWindow;
		/// <summary>
		/// WPFHost used for rendering.
		/// </summary>
		/// <value>The render window.</value>
		public SlimDXControl RenderWindow { get { return renderWindow; } set { renderWindow = value; } }

		private D3DVersion d3dVersion;
		/// <summary>
		/// In which version of Direct3D the system will be initiated.
		/// </summary>
		/// <value>The D3D version.</value>
		public D3DVersion D3dVersion { get { return d3dVersion; } set { d3dVersion = value; } }

		private Renderer renderer;
		/// <summary>
		/// Renderer in use.
		/// </summary>
		/// <value>The renderer.</value>
		public Renderer Renderer { get { return renderer; } }
				
		private bool lighting;
		/// <summary>
		/// If true, the renderer will care about light calculations including the
		/// there registeres "light objects".
		/// </summary>
		/// <value><c>true</c> if [lighting]; otherwise, <c>false</c>.</value>
		public bool Lighting
		{
			get { return lighting; }
			set
			{
				lighting = value;
				EffectManager.Instance.SetParameter<bool>(Effect.LIGHTING, lighting);
			}
		}

		private Color ambientLight;
		/// <summary>
		/// Gets or sets the color of the ambient light.
		/// Does not coexist with light object but is used for general illumination.
		/// </summary>
		/// <value>The color of the ambient light.</value>
		public Color AmbientLight
		{
			get { return ambientLight; }
			set
			{
				ambientLight = value;
				EffectManager.Instance.SetParameter<Color>(Effect.AMBIENTCOLOR, ambientLight);
			}
		}

		private float ambientIntensity; // between 0 and 2
		/// <summary>
		/// Gets or sets the ambient intensity.
		/// </summary>
		/// <value>The ambient intensity.</value>
		public float AmbientIntensity
		{
			get { return ambientIntensity; }
			set
			{
				if (value > 2) ambientIntensity = 2;
				else if (value < 0) ambientIntensity = 0;
				else ambientIntensity = value;
				EffectManager.Instance.SetParameter<float>(Effect.AMBIENTINTENSITY, ambientIntensity);
			}
		}

		private ShadeMode shademode;
		/// <summary>
		/// Gets or sets the shademode.
		/// </summary>
		/// <value>The shademode.</value>
		public ShadeMode Shademode
		{
			get { return shademode; }
			set { shademode = value; renderer.Shademode = shademode; }
		}

		private FillMode fillmode;
		/// <summary>
		/// Gets or sets the fillmode.
		/// </summary>
		/// <value>The fillmode.</value>
		public FillMode Fillmode
		{
			get { return fillmode; }
			set { fillmode = value; renderer.Fillmode = fillmode; }
		}

		private Cull culling;
		/// <summary>
		/// Gets or sets the culling.
		/// </summary>
		/// <value>The culling.</value>
		public Cull Culling
		{
			get { return culling; }
			set { culling = value; renderer.Culling = culling; }
		}

		private MultisampleQuality multisample;
		/// <summary>
		/// Gets or sets the multisample.
		/// </summary>
		/// <value>The multisample.</value>
		public MultisampleQuality Multisample
		{
			get { return multisample; }
			set { renderer.Multisample = value; multisample = renderer.Multisample; }
		}

		#endregion

		#region methods

		/// <summary>
		/// Initializes the specified main window.
		/// </summary>
		/// <param name="mainWindow">The main window.</param>
		/// <param name="renderWindow">The render window.</param>
		public void Initialize(Window mainWindow, SlimDXControl renderWindow) {
			d3dVersion = DEF_D3DVERSION;
			lighting = true;
			ambientLight = DEF_AMBIENT;
			ambientIntensity = DEF_AMBIENT_INTENSITY;
			shademode = DEF_SHADEMODE;
			fillmode = DEF_FILLMODE;
			culling = DEF_CULL;
			multisample = DEF_MULTISAMPLE;

			this.mainWindow = mainWindow;
			this.renderWindow = renderWindow;
			switch (d3dVersion) {
				// more directx versions may be added in the future
				case D3DVersion.Direct3D9:
					renderer = new Renderer9();
					break;
			}
			// everything set up - initialize Renderer and corresponding classes
			renderer.Initialize();
			// Load the effect shader for this thread:
			EffectManager.Instance.LoadEffectFromResource(DEF_EFFECT_RESOURCE);
		}

		/// <summary>
		/// Renders to the target which can be screen or memory.
		/// </summary>
		public void Render() {
			renderer.Render();
			// Update time (needed for moving particle & animation) system after render
			Singleton<TimeManager>.Instance.Update();
		}

		/// <summary>
		/// Draws the point in 3-space.
		/// </summary>
		/// <param name="pos">The pos.</param>
		public void DrawPoint(Vector3 pos) {
			renderer.DrawPoint(pos);
		}

		/// <summary>
		/// Draws the given text.
		/// Relativ screen coords. Use Width & Height of Windows!
		/// Warning: Draws text in current shadecolor, e.g. mostly
		/// not white!
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="text">The text.</param>
		public void DrawText(float x, float y, string text) {
			renderer.DrawText(x, y, text);
		}

		/// <summary>
		/// Draws the text with pixelwise absolut coords.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="text">The text.</param>
		public void DrawText(int x, int y, string text) {
			renderer.DrawText(x, y, text);
		}

		/// <summary>
		/// Releases device and aquires it again.
		/// </summary>
		public void Reset() {
			// Clean shader and re-load
			EffectManager.Instance.Dispose();
			renderer.Reset();
			// Load base-line shader again
			EffectManager.Instance.LoadEffectFromResource(DEF_EFFECT_RESOURCE);
		}

		/// <summary>
		/// Captures the screenshot.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="framenum">The framenum.</param>
		public void CaptureScreenshot(string filename, int framenum) {
			renderer.CaptureScreenshot(filename, framenum);
		}

		/// <summary>
		/// Captures the screenshot.
		/// </summary>
		/// <param name="filename">The filename.</param>
		public void CaptureScreenshot(string filename) {
			renderer.CaptureScreenshot(filename);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public void Dispose() {
			if (renderer != null && (!renderer.Disposed)) {
				renderer.Dispose();
				renderer = null;
			}
		}

		#endregion
	}
}
