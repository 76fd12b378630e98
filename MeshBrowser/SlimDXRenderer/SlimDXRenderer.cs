/*
 * Launches a WPF window that displays a set of triangle meshes and holds the options for that
 * launch. ShowRenderWindow records the mesh count and builds a Window1 from the meshes and the
 * colour and vector attribute flags. It then runs a new WPF Application on the calling thread,
 * which blocks until that application shuts down. Afterwards it drops the window reference and
 * sets the ManualResetEvent, so a waiting thread is released only once the message loop has ended.
 */
using System;
using System.Threading;
using System.Drawing;
using Framework;
using System.Windows;
using SlimDXRenderSystem;
using System.Windows.Media;
using SlimDX.Windows;
using SlimDXRenderSystem.Managers;
using SlimDXRenderSystem.Core;

namespace MeshBrowser.SlimDXRenderer
{
    /// <summary>
    /// This class handles the SlimDX rendering process.
    /// </summary>
    public class SlimDXRenderer
    {
        /// <summary>
        /// This object signals when the window has been displayed.
        /// </summary>
        private ManualResetEvent windowDisplayed;

        /// <summary>
        /// Window instance for rendering.
        /// </summary>
        private Window1 renderWindow;      

        /// <summary>
        /// Direct3D version to be rendered.
        /// </summary>
        private D3DVersion d3dVersion = D3DVersion.Direct3D9;
        /// <summary>
        /// Direct3D version to be rendered.
        /// </summary>
        [System.ComponentModel.Category("Device")]
        [System.ComponentModel.Description("Version of Direct3D to be used.")]
        public D3DVersion D3dVersion
        {
            // A plain stored value with no checks, so any enum value is accepted.
            get { return d3dVersion; }
            set { d3dVersion = value; }
        }

        /// <summary>
        /// Number of meshes to be rendered.
        /// </summary>
        private int meshCount = 1;

        /// <summary>
        /// Background color of the rendering window.
        /// </summary>
        private System.Drawing.Color backgroundColor = System.Drawing.Color.FromArgb(0,0,0);
        /// <summary>
        /// Background color of the rendering window.
        /// </summary>
        [System.ComponentModel.Category("Window")]
        [System.ComponentModel.Description("Determines color of window background.")]
        public System.Drawing.Color BackgroundColor
        {
            // The field's default is opaque black, since FromArgb with three arguments gives alpha
            // 255.
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }
        
        /// <summary>
        /// Determines weher the input meshes have the same connectivity or not.
        /// </summary>
        private bool sameConnectivity = false;
        /// <summary>
        /// Determines weher the input meshes have the same connectivity or not.
        /// If set to true, the only the connectivity information form the first mesh will be used.
        /// All remaining meshes must have the same number of vertices.
        /// Memory usage is lower when set to true.
        /// </summary>
        [System.ComponentModel.Category("Mesh")]
        [System.ComponentModel.Description("Determines weher the input meshes have the same connectivity or not. If set to true, the only the connectivity information form the first mesh will be used. All remaining meshes must have the same number of vertices. Memory usage is lower when set to true.")]
        public bool SameConnectivity
        {
            get { return sameConnectivity; }
            set { sameConnectivity = value; }
        }

        /// <summary>
        /// Determines wether an attribute of ColorRGBA type will be used as color source of the object. 
        /// </summary>
        private bool showColorAttribute = false;        
        /// <summary>
        /// Determines wether an attribute of ColorRGBA type will be used as color source of the object.
        /// Set the colorAttributeName to specify which attribute to be used.
        /// </summary>
        [System.ComponentModel.Category("Attribute Setting")]
        [System.ComponentModel.Description("Determines wether an attribute of ColorRGBA type will be used as color source of the object. Set the colorAttributeName to specify which attribute to be used.")]
        public bool ShowColorAttribute
        {
            // Read once at launch as a Window1 argument, so changing it later does not reach a
            // window that is already open through this path.
            get { return showColorAttribute; }
            set { showColorAttribute = value; }
        }

        /// <summary>
        /// Determines wether an attribute of PointND type will be displayed.
        /// </summary>
        private bool showVectorAttribute = false;      
        /// <summary>
        /// Determines wether an attribute of PointND type will be displayed.
        /// Set the vectorAttributeName to specify which attribute to be used.
        /// </summary>
        [System.ComponentModel.Category("Attribute Setting")]
        [System.ComponentModel.Description("Determines wether an attribute of PointND type will be displayed. Set the vectorAttributeName to specify which attribute to be used.")]
        public bool ShowVectorAttribute
        {
            // Read once at launch as the third Window1 argument.
            get { return showVectorAttribute; }
            set { showVectorAttribute = value; }
        }

        /// <summary>
        /// Determines wether an attribute of ColorRGBA type will be used as color source of the edges for the object.
        /// </summary>
        private bool showEdgeColorAttribute = false;
        /// <summary>
        /// Determines wether an attribute of ColorRGBA type will be used as color source of the edges for the object.
        /// </summary>
        [System.ComponentModel.Category("Attribute Setting")]
        [System.ComponentModel.Description("Determines wether an attribute of ColorRGBA type will be used as color source of the edges for the object.")]
        public bool ShowEdgeColorAttribute
        {
            get { return showEdgeColorAttribute; }
            set { showEdgeColorAttribute = value; }
        }
        
        /// <summary>
        /// Default ctor.
        /// </summary>
        public SlimDXRenderer()
        {
            // Created unsignalled and stays so until ShowRenderWindow leaves the message loop;
            // being manual-reset, it then stays signalled for all later waits.
            windowDisplayed = new ManualResetEvent(false);            
        }
        /// <summary>
        /// Initializes a render window to display input meshes.
        /// </summary>
        /// <param name="meshes">Meshes to be rendered, only the first mesh is rendered in the current version.</param>
        public void ShowRenderWindow(TriangleMesh[] meshes)
        {
            // A null array throws here before any window is created; an empty array gives a count
            // of zero and is still passed on.
            meshCount = meshes.Length;
            // Only the meshes and the colour and vector attribute flags are handed to the window
            // in this call.
            renderWindow = new Window1(meshes, showColorAttribute, showVectorAttribute);
            // WPF allows one Application per AppDomain, so a second call in the same process
            // throws here; the calling thread must also be STA for the window to be created.
            Application a = new Application();
            // Run enters the WPF message loop and does not return until the application shuts
            // down.
            a.Run(renderWindow);
            // Cleared only after Run returns, so the field refers to the window for as long as it
            // is running.
            renderWindow = null;
            // Set only after the loop ends, so any thread waiting on the event resumes once the
            // window's application has shut down.
            windowDisplayed.Set();                                            
        }
    }
}
