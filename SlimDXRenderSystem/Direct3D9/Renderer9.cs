/*
 * Drives a Direct3D 9Ex device for the render window: it sizes the back buffer from the window and
 * screen DPI, sets render states, creates a directional and a point light through the scene
 * manager, and each frame feeds camera, world and light values into the effect manager's super
 * effect before drawing the scene once per effect pass. Overlay text and points are drawn through
 * a sprite inside the render manager's text callback. A SlimDXException during a frame asks the
 * render manager to reset; Reset rebuilds the present parameters, drops the font and sprite,
 * resets the device and reapplies states. Initialize must run before any other member, since the
 * device and lights are created there.
 */
using SlimDX;
using SlimDX.Direct3D9;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Managers;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Direct3DBase = SlimDXRenderSystem.Direct3DBase;
using Light = SlimDXRenderSystem.Core.Light;
using Matrix = SlimDX.Matrix;
using VECTOR3 = SlimDX.Vector3;
using VECTOR4 = SlimDX.Vector4;
using COLOR3 = System.Windows.Media.Color;
using COLOR4 = SlimDX.Color4;

namespace SlimDXRenderSystem.Direct3D9
{
    public class Renderer9 : Direct3DBase.Renderer
    {
        private Direct3DEx d3d;
        private DeviceEx device;
        private PresentParameters presentParams;

        private Light globalLight;
        private Light cursorLight;

        /// <summary>
        /// Copied from the render manager in the constructor and used for the back buffer's
        /// multisample type.
        /// </summary>
        private MultisampleQuality multisample;
        private Font font;
        private Sprite fontSprite;
        private Texture pointTex;
        /// <summary>
        /// Back-buffer size in pixels, used to map normalized coordinates to screen positions.
        /// </summary>
        private int width;
        private int height;

        [Browsable(false)]
        public Device Device
        {
            get { return device; }
        }

        public override ShadeMode Shademode
        {
            set { device.SetRenderState<ShadeMode>(RenderState.ShadeMode, value); }
        }

        public override FillMode Fillmode
        {
            set { device.SetRenderState<FillMode>(RenderState.FillMode, value); }
        }

        public override Cull Culling
        {
            set { device.SetRenderState(RenderState.CullMode, value); }
        }

        /// <summary>
        /// A new value is kept only if adapter 0 supports it for a windowed X8R8G8B8 back buffer;
        /// otherwise it is ignored, and an accepted value triggers a reset so the present
        /// parameters pick it up.
        /// </summary>
        public override MultisampleQuality Multisample
        {
            get
            {
                return multisample;
            }
            set
            {
                if (d3d.CheckDeviceMultisampleType(0, DeviceType.Hardware, Format.X8R8G8B8, true, (MultisampleType)value))
                {
                    multisample = value;
                    Singleton<RenderManager>.Instance.Reset();
                }
            }
        }

        public bool Lighting
        {
            set { device.SetRenderState(RenderState.Lighting, value); }
        }

        public COLOR3 Ambient
        {
            // Packs the color as ARGB; for A = 255, R = 128, G = 0, B = 0 the value is 0xFF800000.
            set { device.SetRenderState(RenderState.Ambient, (value.A << 24) | (value.R << 16) | (value.G << 8) | value.B); }
        }

        public PresentParameters PresentParams
        {
            get { return presentParams; }
        }

        private void SetPresentParameters()
        {
            // Reads the non-public static DPI properties of SystemParameters by reflection to
            // scale window units to pixels.
            PropertyInfo dpiX = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            PropertyInfo dpiY = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);
            int dpix = (int)dpiX.GetValue(null, null);
            int dpiy = (int)dpiY.GetValue(null, null);

            presentParams = new PresentParameters()
            {
                SwapEffect = SwapEffect.Discard,
                EnableAutoDepthStencil = true,
                AutoDepthStencilFormat = Format.D16,
                BackBufferFormat = Format.X8R8G8B8,
                BackBufferHeight = (int)(Singleton<RenderManager>.Instance.RenderWindow.ActualHeight * dpiy / 96d) - 3,
                BackBufferWidth = (int)(Singleton<RenderManager>.Instance.RenderWindow.ActualWidth * dpix / 96d) - 3,
                Multisample = (MultisampleType)multisample
            };

            width = presentParams.BackBufferWidth;
            height = presentParams.BackBufferHeight;
        }

        private void SetRenderStates()
        {
            device.SetRenderState(RenderState.FillMode, Singleton<RenderManager>.Instance.Fillmode);
            device.SetRenderState(RenderState.CullMode, Singleton<RenderManager>.Instance.Culling);
            // Depth testing is on, using the D16 depth buffer requested in the present parameters.
            device.SetRenderState(RenderState.ZEnable, true);
            device.SetRenderState(RenderState.ShadeMode, Singleton<RenderManager>.Instance.Shademode);
        }

        private void SetGlobalLight()
        {
            // The directional light shines along -X in white; it is also the light saved and
            // loaded by the light transformation methods.
            globalLight = Singleton<SceneManager>.Instance.CreateLight("Default");
            globalLight.Diffuse = Colors.White;
            globalLight.Type = LightType.Directional;
            globalLight.Direction = new VECTOR3(-1, 0, 0);
            globalLight.Specular = Colors.White;
            globalLight.Ambient = Colors.Black;

            cursorLight = Singleton<SceneManager>.Instance.CreateLight("Cursor");
            cursorLight.Diffuse = Colors.Green;
            cursorLight.Ambient = Colors.White;
            cursorLight.Type = LightType.Point;
            // The point light sits at the world origin carried through the scene's world matrix,
            // with a small radius.
            cursorLight.Position = VECTOR3.TransformCoordinate(new VECTOR3(), Singleton<SceneManager>.Instance.WorldMatrix);
            cursorLight.Specular = Colors.White;
            cursorLight.Radius = 0.2f;
        }

        public Renderer9()
        {
            // Taken here so SetPresentParameters in Initialize already has a value.
            multisample = Singleton<RenderManager>.Instance.Multisample;
        }

        public override void Initialize()
        {
            // Clears the base disposed flag before the device exists.
            base.Initialize();

            SetPresentParameters();

            d3d = new Direct3DEx();
            // Uses adapter 0, hardware vertex processing and the render window's handle with the
            // present parameters computed just above.
            device = new DeviceEx(d3d, 0, DeviceType.Hardware, Singleton<RenderManager>.Instance.RenderWindow.Hwnd.Handle, CreateFlags.HardwareVertexProcessing, presentParams);

            // States and lights are set only after the device exists, because they write to it.
            SetRenderStates();
            SetGlobalLight();

            try
            {
                Assembly executing = this.GetType().Assembly;
                // The assembly's simple name is the text before the first comma of its full name,
                // needed to build the pack URI for the embedded point texture.
                string executingName = executing.ToString().Split(',')[0];
                Uri u = new Uri(string.Format("pack://application:,,,/{0};component/Resources/Textures/point.bmp", executingName));
                using (Stream stream = Application.GetResourceStream(u).Stream)
                    pointTex = Texture.FromStream(device, stream);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                // The stack trace is printed and the exception rethrown, so initialization still
                // fails.
                throw;
            }
        }

        public override void Render()
        {
            try
            {
                SlimDXRenderSystem.Direct3DBase.Effect superEffect = Singleton<EffectManager>.Instance.SuperEffect;
                superEffect.SetParameter<Matrix>(Direct3DBase.Effect.VIEW, Singleton<SceneManager>.Instance.Camera.ViewMatrix);
                superEffect.SetParameter<Matrix>(Direct3DBase.Effect.PROJECTION, Singleton<SceneManager>.Instance.Camera.ProjectionMatrix);
                superEffect.SetParameter<Matrix>(Direct3DBase.Effect.WORLD, Singleton<SceneManager>.Instance.WorldMatrix);
                // The inverse transpose of the world matrix is what the effect needs to transform
                // normals.
                superEffect.SetParameter<Matrix>(Direct3DBase.Effect.WORLDINVTRANSPOSE, Matrix.Transpose(Matrix.Invert(Singleton<SceneManager>.Instance.WorldMatrix)));

                // Multiplied world, then view, then projection, matching the row-vector order of
                // SlimDX matrices.
                superEffect.SetParameter<Matrix>(Direct3DBase.Effect.WORLDVIEWPROJECTION, Singleton<SceneManager>.Instance.WorldMatrix*Singleton<SceneManager>.Instance.Camera.ViewMatrix*Singleton<SceneManager>.Instance.Camera.ProjectionMatrix);
                superEffect.SetParameter<VECTOR3>(Direct3DBase.Effect.CAMERAPOSITION, Singleton<SceneManager>.Instance.Camera.Position);

                superEffect.SetParameter<LightStruct>(Direct3DBase.Effect.LIGHT, globalLight.LightStruct);
                superEffect.SetParameter<LightStruct>(Direct3DBase.Effect.LIGHT2, cursorLight.LightStruct);

                // Clears color to BackgroundColor, depth to 1.0 and stencil to 0 before the scene.
                device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, BackgroundColor, 1.0f, 0);
                device.BeginScene();

                // Begin returns the pass count, and every scene object is drawn once inside each
                // pass.
                int passes = ((Effect9)superEffect).Begin();
                for (int p = 0; p < passes; p++)
                {
                    ((Effect9)superEffect).BeginPass(p);

                    Singleton<SceneManager>.Instance.DrawObjects();

                    ((Effect9)superEffect).EndPass();
                }
                ((Effect9)superEffect).End();
                
                // Text is drawn after the effect ends but before EndScene, so it lands on top of
                // the scene.
                RenderText();

                device.EndScene();
                device.Present();
            }
            catch (SlimDXException)
            {
                // Any SlimDX failure in the frame drops that frame and rebuilds the device through
                // the render manager.
                Singleton<RenderManager>.Instance.Reset();
            }
        }

        public override void RenderText()
        {
            // Created lazily here because Reset disposes both and sets them to null.
            if (fontSprite == null)
                fontSprite = new Sprite(device);

            if (font == null)
                font = new Font(device, new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 12));

            fontSprite.Begin(SpriteFlags.AlphaBlend | SpriteFlags.SortTexture);
            if (Singleton<RenderManager>.Instance.RenderTextAction != null)
                Singleton<RenderManager>.Instance.RenderTextAction();
            fontSprite.End();
        }

        public override void DrawPoint(VECTOR3 pos)
        {
            // Maps x and y from -1..1 to pixels with y flipped; with width 1000, x = 0.5 lands at
            // 750, and with height 800, y = 0.5 lands at 200.
            fontSprite.Draw(pointTex, new VECTOR3(2, 2, 0), new VECTOR3(pos.X * width / 2 + width / 2, -pos.Y * height / 2 + height / 2, 0), new COLOR4(1, 1, 1));
        }

        public override void DrawText(float x, float y, string text)
        {
            // Same normalized-to-pixel mapping as DrawPoint, truncated to whole pixels.
            font.DrawString(fontSprite, text, (int)(x * width / 2 + width / 2), (int)(-y * height / 2 + height / 2), new COLOR4(1, 1, 1));
        }

        public override void DrawText(int x, int y, string text)
        {
            // Coordinates are taken as pixels directly.
            font.DrawString(fontSprite, text, x, y, new COLOR4(1, 1, 1));
        }

        /// <summary>
        /// Present parameters are recomputed first so a resized window or changed multisample
        /// reaches the device.
        /// </summary>
        public override void Reset()
        {
            SetPresentParameters();

            // Font and sprite are released before device.Reset and recreated by the next
            // RenderText.
            if (font != null)
            {
                font.Dispose();
                font = null;
            }

            if (fontSprite != null)
            {
                fontSprite.Dispose();
                fontSprite = null;
            }

            device.Reset(presentParams);

            // Render states are set again after the reset.
            SetRenderStates();
        }

        public override void CaptureScreenshot(string name, int number)
        {
            // Builds a name such as shot_3.bmp from "shot" and 3.
            CaptureScreenshot(name + "_" + number.ToString() + ".bmp");
        }

        public override void CaptureScreenshot(string name)
        {
            // Saves back buffer 0 of swap chain 0 as a BMP and releases the surface afterward.
            using (Surface backbuffer = device.GetBackBuffer(0, 0))
                Surface.ToFile(backbuffer, name, ImageFileFormat.Bmp);
        }

        public override void SaveLightTransformations(string file)
        {
            // Writes 16 floats (64 bytes): direction and position as three each, then diffuse,
            // ambient and specular as R, G, B, A in scRGB.
            BinaryWriter writer = new BinaryWriter(new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None));

            // save direction
            writer.Write(globalLight.Direction.X);
            writer.Write(globalLight.Direction.Y);
            writer.Write(globalLight.Direction.Z);

            // save position
            writer.Write(globalLight.Position.X);
            writer.Write(globalLight.Position.Y);
            writer.Write(globalLight.Position.Z);

            // save diffuse
            writer.Write(globalLight.Diffuse.ScR);
            writer.Write(globalLight.Diffuse.ScG);
            writer.Write(globalLight.Diffuse.ScB);
            writer.Write(globalLight.Diffuse.ScA);

            // save ambient
            writer.Write(globalLight.Ambient.ScR);
            writer.Write(globalLight.Ambient.ScG);
            writer.Write(globalLight.Ambient.ScB);
            writer.Write(globalLight.Ambient.ScA);

            // save specular
            writer.Write(globalLight.Specular.ScR);
            writer.Write(globalLight.Specular.ScG);
            writer.Write(globalLight.Specular.ScB);
            writer.Write(globalLight.Specular.ScA);

            writer.Close();
        }

        public override void LoadLightTransformations(string file)
        {
            // Reads the whole file into memory and must consume values in the same order
            // SaveLightTransformations wrote them; a shorter file throws EndOfStreamException.
            BinaryReader reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(file)));

            // load direction
            float x, y, z;
            x = reader.ReadSingle();
            y = reader.ReadSingle();
            z = reader.ReadSingle();
            globalLight.Direction = new VECTOR3(x, y, z);

            // load position
            x = reader.ReadSingle();
            y = reader.ReadSingle();
            z = reader.ReadSingle();
            globalLight.Position = new VECTOR3(x, y, z);

            // load diffuse
            x = reader.ReadSingle();
            y = reader.ReadSingle();
            z = reader.ReadSingle();
            float w = reader.ReadSingle();
            // FromScRgb takes alpha first, so the fourth value read is passed first.
            globalLight.Diffuse = System.Windows.Media.Color.FromScRgb(w, x, y, z);

            // load ambient
            x = reader.ReadSingle();
            y = reader.ReadSingle();
            z = reader.ReadSingle();
            w = reader.ReadSingle();
            globalLight.Ambient = System.Windows.Media.Color.FromScRgb(w, x, y, z);

            // load specular
            x = reader.ReadSingle();
            y = reader.ReadSingle();
            z = reader.ReadSingle();
            w = reader.ReadSingle();
            globalLight.Specular = System.Windows.Media.Color.FromScRgb(w, x, y, z);

            reader.Close();
        }

        /// <summary>
        /// Each resource is released once and set to null, then the base marks the renderer
        /// disposed.
        /// </summary>
        public override void Dispose()
        {
            if (d3d != null && !d3d.Disposed)
            {
                d3d.Dispose();
                d3d = null;
            }
            if (device != null && !device.Disposed)
            {
                device.Dispose();
                device = null;
            }
            if (font != null && !font.Disposed)
            {
                font.Dispose();
                font = null;
            }
            if (fontSprite != null && !fontSprite.Disposed)
            {
                fontSprite.Dispose();
                fontSprite = null;
            }
            if (pointTex != null && !pointTex.Disposed)
            {
                pointTex.Dispose();
                pointTex = null;
            }

            base.Dispose();
        }
    }
}
