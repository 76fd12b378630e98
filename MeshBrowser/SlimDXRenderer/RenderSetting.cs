/*
 * Holds the viewer's render options and binds them to DirectInput hotkeys. Most properties pass
 * straight through to the RenderManager, SceneManager and ModuleManager singletons, so those
 * managers hold the values. The autorun, overlay, FPS, sensitivity and index range values are kept
 * in fields here. The toggle and cycle methods mostly go through the same properties, so a hotkey
 * press and a settings edit take the same path. Frame capture walks ModuleManager's current mesh
 * across every mesh and then puts it back.
 */
using System;
using System.Windows.Media;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Managers;
using System.ComponentModel;
using SlimDXRenderSystem;
using SlimDX.Windows;
using System.Windows;
using System.IO;
using SlimDX;

namespace MeshBrowser.SlimDXRenderer
{
    public class RenderSetting 
    {
        /// <summary>
        /// These values are only stored here; within this class nothing reads them except their own
        /// properties and toggles.
        /// </summary>
        bool autorun = false, shownormals = false, displayIndices = false, displayTriangleIndices = false, displayFPS = false;
        float interactionSensitivity = 100f;
        Color backgroundColor = Colors.Gray;
        int minIndex = 0, maxIndex = 0;

        public RenderSetting()
        {
            // Each instance registers its handlers on the shared InputManager, so the managers
            // must already exist when this settings object is built.
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.M, new Action(ToogleAutorun));
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.N, new Action(ToggleShowNormals));            
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.X, new Action(ToggleLighting));            
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.U, new Action(ToggleDisplayTriangleIndices));
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.I, new Action(ToggleDisplayIndices));        
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.C, new Action(CycleCulling));
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.Y, new Action(CycleFillmode));
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.F9, new Action(LoadCameraPosition));
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.F10, new Action(SaveCameraPosition));
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.F11, new Action(SaveSingleFrame));
            InputManager.Instance.AddKeyClickAction(SlimDX.DirectInput.Key.F12, new Action(SaveAnimationFrames));
        }
             

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                // The renderer is given the WPF colour's scRGB float channels (ScR, ScG, ScB)
                // rather than its byte channels, and alpha is not passed on.
                RenderManager.Instance.Renderer.BackgroundColor = new SlimDX.Color4(value.ScR, value.ScG, value.ScB);
            }
        }

        public float Sensitivity
        {
            get { return interactionSensitivity; }
            set
            {
                interactionSensitivity = value;
            }
        }

        public bool Shownormals
        {
            get { return shownormals; }
            set
            {
                // The scene object is looked up by a name built from the current mesh index, so
                // index 3 looks up "Mesh3".
                SlimDXRenderSystem.Core.Object3D sample = SceneManager.Instance.GetObject("Mesh" + ModuleManager.Instance.CurrentMesh);
                // When no object has that name the assignment is dropped without notice and the
                // stored flag keeps its old value.
                if (sample != null)
                {
                    shownormals = value;
                    if (shownormals)
                        sample.EnableDrawIndices("normal");
                    else
                        sample.DisableDrawIndices("normal");
                }
            }
        }

        public bool DisplayFPS
        {
            get { return displayFPS; }
            set { displayFPS = value; }
        }

        public bool Lighting
        {
            // No field backs this property; reads and writes go to RenderManager, so the value
            // reflects changes made elsewhere.
            get { return RenderManager.Instance.Lighting; }
            set
            {
                RenderManager.Instance.Lighting = value;
            }
        }

        public Color Ambient
        {
            get { return RenderManager.Instance.AmbientLight; }
            set { RenderManager.Instance.AmbientLight = value; }
        }

        public float AmbientIntensity
        {
            get { return RenderManager.Instance.AmbientIntensity; }
            set { RenderManager.Instance.AmbientIntensity = value; }
        }

        /// <summary>
        /// Category groups this property with the other render states when the object is shown in a
        /// property grid.
        /// </summary>
        [Category("Render states")]
        public ShadeMode Shademode
        {
            get { return RenderManager.Instance.Shademode; }
            set
            {
                RenderManager.Instance.Shademode = value;
            }
        }

        [Category("Render states")]
        public FillMode Fillmode
        {
            get { return RenderManager.Instance.Fillmode; }
            set
            {
                RenderManager.Instance.Fillmode = value;
            }
        }

        [Category("Render states")]
        public Cull Culling
        {
            get { return RenderManager.Instance.Culling; }
            set
            {
                RenderManager.Instance.Culling = value;
            }
        }

        public MultisampleQuality Multisample
        {
            get { return RenderManager.Instance.Multisample; }
            set
            {
                RenderManager.Instance.Multisample = value;
            }
        }

        public bool DisplayIndices
        {
            get { return displayIndices; }
            set { displayIndices = value; }
        }

        public int MinIndex
        {
            get { return minIndex; }
            set { minIndex = value; }
        }

        public int MaxIndex
        {
            get { return maxIndex; }
            set { maxIndex = value; }
        }

        public bool DisplayTriangleIndices
        {
            get { return displayTriangleIndices; }
            set { displayTriangleIndices = value; }
        }

        public bool PlayAnimation
        {
            get { return autorun; }
            set { autorun = value; }
        }

        public void ToggleShowNormals()
        {
            // Goes through the property, so the toggle does nothing when the current mesh object
            // cannot be found.
            Shownormals = !Shownormals;
        }

        public void ToggleLighting()
        {
            Lighting = !Lighting;
        }

        public void ToggleDisplayTriangleIndices()
        {
            displayTriangleIndices = !displayTriangleIndices;
        }

        public void ToggleDisplayIndices()
        {
            displayIndices = !displayIndices;
        }

        public void CycleCulling()
        {
            // Cycles none to cw to ccw and back to none; a value outside these three leaves
            // culling as it is.
            switch (Culling)
            {
                case Cull.None: Culling = Cull.Clockwise;
                    break;
                case Cull.Clockwise: Culling = Cull.Counterclockwise;
                    break;
                case Cull.Counterclockwise: Culling = Cull.None;
                    break;
            }
        }

        public void CycleFillmode()
        {
            // Cycles point to wire to solid and back to point, so three presses of Y return to the
            // starting mode; any other mode is left unchanged.
            switch (Fillmode)
            {
                case FillMode.Point: Fillmode = FillMode.Wireframe;
                    break;
                case FillMode.Wireframe: Fillmode = FillMode.Solid; 
                    break;
                case FillMode.Solid: Fillmode = FillMode.Point;
                    break;
            }
        }

        public void ToogleAutorun()
        {
            autorun = !autorun;            
        }

        public void SaveCameraPosition()
        {
            SceneManager.Instance.SaveWorld();
        }

        public void LoadCameraPosition()
        {
            // All three files are checked in the working directory before loading; if any is
            // missing the message points the user to F10, which calls SaveCameraPosition.
            if(File.Exists("world.bin") &&
               File.Exists("light.bin") &&
               File.Exists("camera.bin"))
                SceneManager.Instance.LoadWorld();
            else
                MessageBox.Show("Camera position has not been previously saved. Press F10 to save camera position first.", "Cannot load camera position", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public void SaveSingleFrame()
        {
            RenderManager.Instance.CaptureScreenshot("Screenshot", ModuleManager.Instance.NumScreenShots++);
        }

        public void SaveAnimationFrames()
        {
            int count = 0;
            // The current mesh index is kept so the view can return to it after the capture run.
            int currentMesh = ModuleManager.Instance.CurrentMesh;
            ModuleManager.Instance.CurrentMesh = 0;
            // Each pass captures the current mesh with a running frame number; with MeshCount 3,
            // frames 0, 1 and 2 come from meshes 0, 1 and 2, and CurrentMesh ends at 3.
            for(int i=0; i<ModuleManager.Instance.MeshCount; i++)
            {
                // A render is called after each mesh change and before its capture, so every
                // capture follows a draw of the newly selected mesh.
                RenderManager.Instance.Render();
                RenderManager.Instance.CaptureScreenshot("Frame", count++);

                ModuleManager.Instance.CurrentMesh = ModuleManager.Instance.CurrentMesh + 1;
            }
            // Restoring is needed because the loop leaves CurrentMesh one past the last mesh.
            ModuleManager.Instance.CurrentMesh = currentMesh;
        }
    }
}
