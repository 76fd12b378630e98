/*
 * Base for renderers: keeps the background color and a disposed flag, and declares the state
 * setters, frame drawing, text and point drawing, reset, screenshot and light save and load
 * members that a concrete renderer supplies.
 */
using System.ComponentModel;
using SlimDX;

namespace SlimDXRenderSystem.Direct3DBase
{
    public abstract class Renderer
    {
        /// <summary>
        /// Starts true, so a renderer counts as disposed until Initialize runs.
        /// </summary>
        private bool disposed = true;
        private Color4 backgroundColor;
        public Color4 BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        [Browsable(false)]
        public bool Disposed
        {
            get { return disposed; }
        }

        public abstract ShadeMode Shademode { set; }
        public abstract FillMode Fillmode { set; }
        public abstract Cull Culling { set; }
        public abstract MultisampleQuality Multisample { get; set; }

        public Renderer()
        {
            // Default clear color, which Renderer9 passes to Clear each frame.
            backgroundColor = new Color4(1.0f, 0.0f, 1.0f, 0.0f);
        }

        /// <summary>
        /// Derived Initialize calls this first to mark the renderer live.
        /// </summary>
        public virtual void Initialize()
        {
            disposed = false;
        }

        /// <summary>
        /// Derived Dispose calls this last, after releasing its own resources.
        /// </summary>
        public virtual void Dispose()
        {
            disposed = true;
        }

        public abstract void Render();
        public abstract void RenderText();
        public abstract void Reset();
        public abstract void DrawText(float x, float y, string text);
        public abstract void DrawText(int x, int y, string text);
        public abstract void DrawPoint(SlimDX.Vector3 pos);
        public abstract void CaptureScreenshot(string name, int number);
        public abstract void CaptureScreenshot(string name);
        public abstract void SaveLightTransformations(string filename);
        public abstract void LoadLightTransformations(string filename);
    }
}
