using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

using SlimDX.Direct3D9;

using SlimDXRenderSystem.Direct3D9;
using SlimDXRenderSystem.Managers;

namespace SlimDXRenderSystem.UIElements
{
	/// <summary>
	/// The element the scene is rendered into. The device is created on a hidden window and its
	/// back buffer is shown through a D3DImage after each frame.
	/// </summary>
	public class SlimDXControl : Border
	{
		HwndSource hwnd = new HwndSource(0, 0, 0, 0, 0, "SlimDXControl", IntPtr.Zero);
		D3DImage d3dImage = new D3DImage();
		bool rendering = true;

		/// <summary>
		/// The window the device is created on.
		/// </summary>
		public HwndSource Hwnd
		{
			get { return hwnd; }
		}

		/// <summary>
		/// While false, no frame is rendered.
		/// </summary>
		public bool Rendering
		{
			get { return rendering; }
			set { rendering = value; }
		}

		public SlimDXControl()
		{
			Background = new ImageBrush(d3dImage);
		}

		/// <summary>
		/// Starts the managers the renderer needs, then the renderer itself.
		/// </summary>
		public void InitManagers(Window window)
		{
			TimeManager.Instance.Initialize();
			SceneManager.Instance.Initialize();
			RenderManager.Instance.Initialize(window, this);
		}

		/// <summary>
		/// Starts the input devices on the window and acquires keyboard and mouse.
		/// </summary>
		public void InitInputManager(Window window)
		{
			InputManager.Instance.Initialize(new WindowInteropHelper(window).Handle);
			InputManager.Instance.AcquiredKeyboard = true;
			InputManager.Instance.AcquiredMouse = true;
		}

		public void addRenderingCallback()
		{
			CompositionTarget.Rendering += OnRendering;
		}

		void OnRendering(object sender, EventArgs e)
		{
			if (!rendering) return;
			if (!RenderManager.Instance.WizardShown)
				InputManager.Instance.Update();
			RenderManager.Instance.Render();

			Surface backBuffer = ((Renderer9)RenderManager.Instance.Renderer).Device.GetBackBuffer(0, 0);
			d3dImage.Lock();
			d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, backBuffer.ComPointer);
			d3dImage.AddDirtyRect(new Int32Rect(0, 0, d3dImage.PixelWidth, d3dImage.PixelHeight));
			d3dImage.Unlock();
			backBuffer.Dispose();
		}
	}
}
