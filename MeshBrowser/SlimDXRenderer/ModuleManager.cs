/*
 * Holds the state of one mesh viewer as a single shared instance: the mesh objects, a cursor
 * object, the camera and the picking state. The calls run in a fixed order. Setup sizes the object
 * array and builds the camera. SetMesh and SetCursor fill in the objects. Initialize uploads their
 * buffers into new scene groups and shows mesh 0. After that, CurrentMesh cycles which single mesh
 * is visible, and Picking or CursorPicking choose a vertex or triangle of that mesh and report it
 * through the pick callbacks. WriteText is handed to the render manager, which calls it to overlay
 * labels, the picked item, the frame rate and the mesh number.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Threading;

using SlimDX;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Managers;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
    /// <summary>
    /// SlimDX Mesh Viewer module manager. Implements singleton design pattern.
    /// </summary>
    public sealed class ModuleManager : Singleton<ModuleManager>
    {
        #region Setup variables
        
        /// <summary>
        /// Stored in SlimDX's alpha-first component order and applied to the renderer only at the
        /// end of Initialize.
        /// </summary>
        private SlimDX.Color4 backColor;
        /// <summary>
        /// When set, every mesh after the first reuses the index buffer of mesh 0 instead of
        /// building its own.
        /// </summary>
        private bool sameCon;
        private bool showColor;
        private bool showEdgeColor;
        private bool showVector;
        /// <summary>
        /// Always kept within 0 to meshCount - 1 by the CurrentMesh setter, so CurrentObject can
        /// index the array directly.
        /// </summary>
        private int currentMesh;
        private int meshCount;
        private double mouseX;
        private double mouseY;
        /// <summary>
        /// The last vertex and triangle chosen by picking, starting at 0; WriteText draws whichever
        /// one matches the pick mode.
        /// </summary>
        private int pickedPointId;
        private int pickedPrimId;
        private PickType pick = PickType.NONE;
        private Size clientSize;
        private int numScreenShots = 0;
        /// <summary>
        /// Written by Initialize as each mesh is loaded, running from 0 up to 1.
        /// </summary>
        private float progress = 0.0f;
        
        #endregion Setup variables

        #region Rendering and game objects
        
        private Group meshGroup;
        private Group cursorGroup;
        /// <summary>
        /// One slot per mesh, created by Setup and filled by SetMesh; a slot left null is skipped
        /// by Initialize.
        /// </summary>
        private Object3D[] objects;
        /// <summary>
        /// Must be assigned by SetCursor before Initialize, which builds its buffers without a null
        /// check.
        /// </summary>
        private Object3D cursor;
        
        #endregion Rendering and game objects

        #region Settings

        private RenderSetting rendersetting;
        private InputSetting inputsetting;
        
        /// <summary>Initialize settings.</summary>
        /// <param name="bgColor">Background color of the view.</param>
        /// <param name="meshCount">Number of meshes.</param>
        /// <param name="sameConnectivity">If true, all meshes have the same connectivity.</param>
        /// <param name="showColorAttribute">If true, mesh color can be displayed.</param>
        /// <param name="showVectorAttribute">If true, mesh vector field can be displayed.</param>
        /// <param name="showEdgeColorAttribute">If true, mesh edge color can be displayed.</param>
        public void Setup(ColorRGBA bgColor, int meshCount, bool sameConnectivity, bool showColorAttribute,
            bool showVectorAttribute, bool showEdgeColorAttribute)
        {
            // The ColorRGBA channels are passed in alpha, red, green, blue order to match the
            // Color4 constructor.
            backColor = new SlimDX.Color4(bgColor.AlphaF, bgColor.RedF, bgColor.GreenF, bgColor.BlueF);
            sameCon = sameConnectivity;
            showColor = showColorAttribute;
            showVector = showVectorAttribute;
            showEdgeColor = showEdgeColorAttribute;
            progress = 0;

            currentMesh = 0;
            this.meshCount = meshCount;
            // Allocating the array here means Setup must run before any SetMesh call, and calling
            // it again discards every mesh set earlier.
            objects = new Object3D[meshCount];
            inputsetting = new InputSetting();
            rendersetting = new RenderSetting();
            
            SceneManager.Instance.CreateCamera("Perspective");
            // The aspect ratio uses ClientSize, so ClientSize should be set before Setup is
            // called.
            SceneManager.Instance.Camera.Perspective(45, (float)(clientSize.Width / clientSize.Height), 0.1f, 100.0f);
            SceneManager.Instance.Camera.LookAt(new Vector3(0.0f, 0.0f, 20.0f), new Vector3(0.0f, 0.0f, 0.0f), Vector3.UnitY);

            // Registers WriteText as the text overlay callback, so it runs during rendering from
            // then on.
            RenderManager.Instance.RenderTextAction = this.WriteText;
        }

        #endregion Settings

        /// <summary>Gets or sets a value indicating whether to pick points or primitives.</summary>
        public PickType Pick { get { return pick; } set { pick = value; } }
        
        /// <summary>
        /// Called with the vertex index and its X, Y and Z coordinates whenever a vertex pick
        /// succeeds.
        /// </summary>
        private Action<int, double, double, double> vertexPickAction;
        /// <summary>Gets or sets the action to execute when a vertex is picked.</summary>
        public Action<int, double, double, double> VertexPickAction { get { return vertexPickAction; } set { vertexPickAction = value; } }
        
        private Action<int, int, int, int> primitivePickAction;
        /// <summary> Gets or sets the action to execute when a primitive is picked.</summary>
        public Action<int, int, int, int> PrimitivePickAction { get { return primitivePickAction; } set { primitivePickAction = value; } }
        
        /// <summary>Gets or sets the number of screen shots.</summary>
        public int NumScreenShots { get { return numScreenShots; } set { numScreenShots = value; } }
        
        /// <summary>Gets or sets the progress.</summary>
        public float Progress { get { return progress; } set { progress = value; } }
        
        /// <summary>Gets the render setting.</summary>
        public RenderSetting Rendersetting { get { return rendersetting; } }
        
        /// <summary>Gets the input setting.</summary>
        public InputSetting Inputsetting { get { return inputsetting; } }

        /// <summary>Gets or sets the current mesh.</summary>
        public int CurrentMesh { 
            get {
                return currentMesh;
            }
            
            set {
                // The old mesh is hidden before the index changes, so only one mesh is ever
                // visible.
                CurrentObject.Object.Visible = false;
                
                // Out-of-range values wrap around rather than throw. With 5 meshes, setting 5
                // gives 0 and setting -1 gives 4, so stepping up or down cycles endlessly.
                if (value >= meshCount)
                    currentMesh = 0;
                else if (value < 0)
                    currentMesh = meshCount - 1;
                else
                    currentMesh = value;

                CurrentObject.Object.Visible = true;
            }
        }
        
        /// <summary>Gets total mesh count.</summary>
        public int MeshCount { get { return meshCount; } }
        
        /// <summary>Gets the mesh group.</summary>
        public SlimDXRenderSystem.Core.Group MeshGroup { get { return meshGroup; } }
        
        /// <summary>Gets or sets the cursor group.</summary>
        public Group CursorGroup { get { return cursorGroup; } set { cursorGroup = value; } }
        
        /// <summary>Gets the display mesh.</summary>
        public Object3D CurrentObject { get { return objects[currentMesh]; } }
        
        /// <summary>Gets or sets the client size.</summary>
        public Size ClientSize { get { return clientSize; } set { clientSize = value; } }
        
        /// <summary>Gets or sets the mouse x position.</summary>
        public double MouseX { get { return mouseX; } set { mouseX = value; } }
        
        /// <summary>Gets or sets the mouse y position.</summary>
        public double MouseY { get { return mouseY; } set { mouseY = value; } }

        #region Initializing and updating

        /// <summary>Initializes the ModuleManager.</summary>
        /// <param name="keepPosition">If true, keeps current display position.</param>
        public void Initialize(bool keepPosition)
        {
            try
            {
                // The cursor goes in a group of its own and starts hidden, so it moves apart from
                // the meshes.
                cursor.InitVertexBuffers();
                cursor.InitIndexBuffers();
                cursor.setVisible(false);
                cursorGroup = SceneManager.Instance.CreateGroup("Cursor", null);
                cursorGroup.AddObject(cursor.Object);

                // With keepPosition the previous mesh group is passed to CreateGroup instead of
                // null when the new group is created.
                if (keepPosition)
                    meshGroup = SceneManager.Instance.CreateGroup("Object", meshGroup);
                else
                    meshGroup = SceneManager.Instance.CreateGroup("Object", null);
                
                for (int i = 0; i < objects.Length; i++)
                {
                    if (objects[i] != null)
                    {
                        objects[i].InitVertexBuffers();

                        // Mesh 0 is always built first in this loop, so its index buffer already
                        // exists when later meshes share it.
                        if (sameCon && i != 0)
                            objects[i].Object.SetMeshSameIndexBuffer(objects[0].Object);
                        else
                            objects[i].InitIndexBuffers();

                        meshGroup.AddObject(objects[i].Object);
                    }
                    
                    // Reports fractional progress per slot. With 4 slots this gives 0.25, 0.5,
                    // 0.75 and then 1.
                    Progress = (float)(i + 1) / objects.Length;
                }
                
                Progress = 1;
                // Forces a collection after the buffers are built, so that any garbage left from
                // loading is released now rather than during rendering.
                GC.Collect();

                // Only mesh 0 is made visible here, matching currentMesh being 0 after Setup.
                objects[0].Object.Visible = true;

                RenderManager.Instance.Renderer.BackgroundColor = backColor;
            }
            catch (ThreadAbortException e)
            {
                // If this loading thread is aborted, the stack trace is shown. ResetAbort then
                // cancels the pending abort, so it is not re-raised when the catch ends. The abort
                // is then reported to the caller as an ordinary Exception that wraps the original.
                MessageBox.Show(e.StackTrace, e.Message);
                Thread.ResetAbort();
                throw new Exception("Thread needs to be aborted", e);
            }
        }

        /// <summary>Sets a new mesh at the specified index.</summary>
        /// <param name="index">Index of the mesh.</param>
        /// <param name="mesh">Mesh to set.</param>
        public void SetMesh(int index, TriangleMesh mesh)
        {
            // Only the upper bound is checked here; a negative index fails at the array access
            // with the runtime's own IndexOutOfRangeException.
            if (index >= objects.Length)
                throw new Exception("Index is out of bounds.");

            // Each mesh object is named by its slot and takes the color, vector and edge color
            // flags given to Setup, so Setup must come first.
            objects[index] = new Object3D("Mesh" + index.ToString(), showColor, showVector, showEdgeColor);
            objects[index].SetMesh(mesh);
            // Picks made on the old mesh may lie past the end of the new one.
            pickedPointId = 0;
            pickedPrimId = 0;

            // Each call moves the cursor light back to the origin.
            SceneManager.Instance.CursorLight.Position = new Vector3(0.0f, 0.0f, 0.0f);
        }

        public void Update()
        {
        }

        #endregion Initializing and updating

        #region Picking

        /// <summary> Picks the vertex for the current mesh at the given index.</summary>
        /// <param name="index">Index of the vertex.</param>
        public void PickVertex(int index)
        {
            // A valid index is stored as the picked vertex and passed to the callback with its
            // coordinates. An index past the end only shows a warning box and leaves the previous
            // pick unchanged.
            if (index < CurrentObject.Points.Length)
            {
                pickedPointId = index;
                if (vertexPickAction != null)
                    vertexPickAction(pickedPointId, CurrentObject.Points[pickedPointId].X,
                        CurrentObject.Points[pickedPointId].Y, CurrentObject.Points[pickedPointId].Z);
            }
            else
                MessageBox.Show("Current mesh has only " + CurrentObject.Points.Length.ToString() +
                    " vertices, cannot pick vertex no. " + index.ToString() + ".", "Index out of range",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary> Picks the primitive for the current mesh at the given index.</summary>
        /// <param name="index">Index of the primitive.</param>
        public void PickPrimitive(int index)
        {
            // Works like PickVertex but for triangles, passing the three vertex indices of the
            // triangle to the primitive callback.
            if (index < CurrentObject.Primitives.Length)
            {
                pickedPrimId = index;
                if (primitivePickAction != null)
                    primitivePickAction(pickedPrimId, CurrentObject.Primitives[pickedPrimId].V1,
                        CurrentObject.Primitives[pickedPrimId].V2, CurrentObject.Primitives[pickedPrimId].V3);
            }
            else
                MessageBox.Show("Current mesh has only " + CurrentObject.Primitives.Length.ToString() +
                    " triangles, cannot pick triangle no. " + index.ToString() + ".", "Index out of range",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>Does picking based on the cursor position.</summary>
        public void CursorPicking()
        {
            if (pick == PickType.NONE)
                return;

            // World matrix followed by the mesh group's translation; this maps mesh coordinates
            // into the space where the cursor group's position is given.
            Matrix mat = SceneManager.Instance.WorldMatrix * Matrix.Translation(meshGroup.Position.X,
                meshGroup.Position.Y, meshGroup.Position.Z);

            Vector3 cursorPosition = cursorGroup.Position;

            // Inverting that matrix takes the cursor position back into mesh coordinates, so it
            // can be compared directly with the raw vertex positions.
            Matrix invmat = mat;
            invmat.Invert();
            Vector4 posObject = Vector3.Transform(cursorPosition, invmat);
            Point3D posObj = new Point3D(posObject.X, posObject.Y, posObject.Z);

            double closestDist = double.MaxValue;
            // Resets the vertex pick to 0 before either branch runs.
            pickedPointId = 0;

            switch (pick)
            { 
                case PickType.POINTS:
                    PickVertex(CurrentObject.GetPointNearestTo(posObj));
                break;
                case PickType.PRIMITIVES:
                // Picks the triangle whose centroid is nearest the cursor, comparing squared
                // distances to avoid square roots. The strict less-than keeps the earliest
                // triangle on ties. With no triangles, index 0 is passed, which PickPrimitive
                // rejects.
                int minIndex = 0;
                for (int j = 0; j < CurrentObject.Primitives.Length; j++)
                { 
                    Point3D midPoint = new Point3D();
                    Point3D offset;
                    double dist;
                    
                    Triangle prim = CurrentObject.Primitives[j];
                    Point3D p1 = CurrentObject.Points[prim.V1];
                    Point3D p2 = CurrentObject.Points[prim.V2];
                    Point3D p3 = CurrentObject.Points[prim.V3];
                    midPoint = (p1 + p2 + p3) * (1.0 / 3.0);
                    
                    offset = midPoint - posObj;
                    dist = offset.DotProduct(offset);
                    if (dist < closestDist)
                    {
                        minIndex = j;
                        closestDist = dist;
                    }
                }
                PickPrimitive(minIndex);
                break;
            }
        }

        /// <summary>Does picking based on the current mouse position.</summary>
        public void Picking()
        {
            if (pick == PickType.NONE)
                return;
            
            // Full world, group translation, view and projection chain, giving clip-space
            // positions whose W is used below for the perspective divide.
            Matrix mat = SceneManager.Instance.WorldMatrix * Matrix.Translation(meshGroup.Position.X,
                meshGroup.Position.Y, meshGroup.Position.Z) * SceneManager.Instance.Camera.ViewMatrix *
                SceneManager.Instance.Camera.ProjectionMatrix;
            
            int minIndex = 0;
            double closestDist;

            switch (pick)
            {
                // Picks the vertex whose projected screen position is nearest the mouse. If no
                // vertex lands inside the window, minIndex stays 0 and vertex 0 is picked.
                case PickType.POINTS: 
                closestDist = double.MaxValue;
                for (int i = 0; i < CurrentObject.Points.Length; i++)
                {
                    Point3D tempPoint = CurrentObject.Points[i];
                    Vector3 v = new Vector3((float)tempPoint.X, (float)tempPoint.Y, (float)tempPoint.Z);
                    Vector4 pos = Vector3.Transform(v, mat);
                    // A positive W keeps only points in front of the camera; points behind it
                    // would project mirrored.
                    if (pos.W > 0.0f)
                    {
                        // Maps normalized device X from -1 to 1 onto 0 to width pixels. With width
                        // 800 and X/W = 0.5 this gives 0.5 * 400 + 400 = 600.
                        int cam_X = (int)(((pos.X * RenderManager.Instance.RenderWindow.ActualWidth) / 
                            2 / pos.W) + (RenderManager.Instance.RenderWindow.ActualWidth / 2));
                        // Y is negated because screen pixels grow downward while device Y grows
                        // upward. With height 600 and Y/W = 0.5 this gives -0.5 * 300 + 300 = 150.
                        int cam_Y = (int)(((-pos.Y * RenderManager.Instance.RenderWindow.ActualHeight) / 
                            2 / pos.W) + (RenderManager.Instance.RenderWindow.ActualHeight / 2));

                        if (cam_X <= RenderManager.Instance.RenderWindow.ActualWidth &&
                            cam_Y <= RenderManager.Instance.RenderWindow.ActualHeight && cam_X >= 0 && cam_Y >= 0)
                        {
                            // Squared pixel distance to the mouse. Only the ordering matters, so
                            // the square root is skipped.
                            double dist = ((cam_X - mouseX) * (cam_X - mouseX)) + ((cam_Y - mouseY) * (cam_Y - mouseY));
                            if (dist < closestDist)
                            {
                                minIndex = i;
                                closestDist = dist;
                            }
                        }
                    }
                }
                PickVertex(minIndex);
                break;
                
                // Same screen-space search as for points, but each triangle is represented by its
                // centroid.
                case PickType.PRIMITIVES:
                closestDist = double.MaxValue;
                pickedPrimId = 0;
                for (int i = 0; i < CurrentObject.Primitives.Length; i++)
                {
                    Point3D midPoint = new Point3D();
                    Vector3 v;
                    Vector4 pos;
                    Triangle prim = CurrentObject.Primitives[i];
                    Point3D p1 = CurrentObject.Points[prim.V1];
                    Point3D p2 = CurrentObject.Points[prim.V2];
                    Point3D p3 = CurrentObject.Points[prim.V3];
                    midPoint = (p1 + p2 + p3) * (1.0 / 3.0);

                    v = new Vector3((float)midPoint.X, (float)midPoint.Y, (float)midPoint.Z);
                    pos = Vector3.Transform(v, mat);
                    if (pos.W > 0.0f)
                    {
                        int cam_X = (int)(((pos.X * RenderManager.Instance.RenderWindow.ActualWidth) / 
                            2 / pos.W) + (RenderManager.Instance.RenderWindow.ActualWidth / 2));
                            
                        int cam_Y = (int)(((-pos.Y * RenderManager.Instance.RenderWindow.ActualHeight) / 2
                            / pos.W) + (RenderManager.Instance.RenderWindow.ActualHeight / 2));
                        
                        if (cam_X <= RenderManager.Instance.RenderWindow.ActualWidth &&
                            cam_Y <= RenderManager.Instance.RenderWindow.ActualHeight && cam_X >= 0 && cam_Y >= 0)
                        {
                            double dist = ((cam_X - mouseX) * (cam_X - mouseX)) + ((cam_Y - mouseY) * (cam_Y - mouseY));
                            if (dist < closestDist)
                            {
                                minIndex = i;
                                closestDist = dist;
                            }
                        }
                    }
                }
                PickPrimitive(minIndex);
                break;
            }
        }

        #endregion Picking

        /// <summary> Displays text on screen.</summary>
        public void WriteText()
        {
            // Same projection as Picking. The labels below are placed at the projected X/W and
            // Y/W, not at pixel positions.
            Matrix mat = SceneManager.Instance.WorldMatrix * Matrix.Translation(meshGroup.Position.X,
                meshGroup.Position.Y, meshGroup.Position.Z) * SceneManager.Instance.Camera.ViewMatrix *
                SceneManager.Instance.Camera.ProjectionMatrix;

            // Draw indices
            if (rendersetting.DisplayIndices)
            {
                // The loop range is clamped to the settings and the point count, with the upper
                // end exclusive. With MinIndex -5, MaxIndex 100 and 40 points, labels 0 to 39 are
                // drawn.
                for (int i = Math.Max(0, rendersetting.MinIndex); i < Math.Min(CurrentObject.Points.Length,
                    rendersetting.MaxIndex); i++)
                {
                    Point3D p = CurrentObject.Points[i];
                    Vector3 v = new Vector3((float)p.X, (float)p.Y, (float)p.Z);
                    Vector4 pos = Vector3.Transform(v, mat);
                    RenderManager.Instance.DrawText(pos.X / pos.W, pos.Y / pos.W, i.ToString());
                }
            }

            // Draw triangle indices
            if (rendersetting.DisplayTriangleIndices)
            {
                // Uses the same MinIndex and MaxIndex as the vertex labels but clamps against the
                // triangle count; each label sits at its triangle's centroid.
                for (int i = Math.Max(0, rendersetting.MinIndex); i < Math.Min(CurrentObject.Primitives.Length,
                    rendersetting.MaxIndex); i++)
                {
                    Point3D midPoint = new Point3D();
                    Vector3 v;
                    Vector4 pos;
                    
                    Triangle prim = CurrentObject.Primitives[i];
                    Point3D p1 = CurrentObject.Points[prim.V1];
                    Point3D p2 = CurrentObject.Points[prim.V2];
                    Point3D p3 = CurrentObject.Points[prim.V3];
                    midPoint = (p1 + p2 + p3) * (1.0 / 3.0);

                    v = new Vector3((float)midPoint.X, (float)midPoint.Y, (float)midPoint.Z);
                    pos = Vector3.Transform(v, mat);
                    RenderManager.Instance.DrawText(pos.X / pos.W, pos.Y / pos.W, i.ToString());
                }
            }

            // If neither displaying indices nor triangle indices, display picked points and id
            if (!rendersetting.DisplayIndices && !rendersetting.DisplayTriangleIndices)
            {
                // Draws the last picked item, which is index 0 until a pick happens: a marked
                // point with its id, or a triangle's three corners with its id at the centroid.
                switch (pick)
                { 
                    case PickType.POINTS:
                        Point3D p = CurrentObject.Points[pickedPointId];
                        Vector3 v = new Vector3((float)p.X, (float)p.Y, (float)p.Z);
                        Vector4 pos = Vector3.Transform(v, mat);

                        RenderManager.Instance.DrawPoint(new Vector3(pos.X / pos.W, pos.Y / pos.W, 0.0f));
                        RenderManager.Instance.DrawText(pos.X / pos.W, pos.Y / pos.W, pickedPointId.ToString());
                    break;
                    
                    case PickType.PRIMITIVES:
                        Point3D midPoint = new Point3D();
                        Triangle prim = CurrentObject.Primitives[pickedPrimId];
                        Point3D p1 = CurrentObject.Points[prim.V1];
                        Point3D p2 = CurrentObject.Points[prim.V2];
                        Point3D p3 = CurrentObject.Points[prim.V3];
                        midPoint = (p1 + p2 + p3) * (1.0 / 3.0);

                        v = new Vector3((float)p1.X, (float)p1.Y, (float)p1.Z);
                        pos = Vector3.Transform(v, mat);
                        RenderManager.Instance.DrawPoint(new Vector3(pos.X / pos.W, pos.Y / pos.W, 0.0f));
                        
                        v = new Vector3((float)p2.X, (float)p2.Y, (float)p2.Z);
                        pos = Vector3.Transform(v, mat);
                        RenderManager.Instance.DrawPoint(new Vector3(pos.X / pos.W, pos.Y / pos.W, 0.0f));
                        
                        v = new Vector3((float)p3.X, (float)p3.Y, (float)p3.Z);
                        pos = Vector3.Transform(v, mat);
                        RenderManager.Instance.DrawPoint(new Vector3(pos.X / pos.W, pos.Y / pos.W, 0.0f));
                        
                        v = new Vector3((float)midPoint.X, (float)midPoint.Y, (float)midPoint.Z);
                        pos = Vector3.Transform(v, mat);
                        RenderManager.Instance.DrawText(pos.X / pos.W, pos.Y / pos.W, pickedPrimId.ToString());
                    break;
                }
            }
            
            // Display FPS
            if (rendersetting.DisplayFPS)
                RenderManager.Instance.DrawText(10, 10, "FPS: " + TimeManager.Instance.FPS.ToString("F1"));
            
            // Display current mesh id
            RenderManager.Instance.DrawText(10, 30, "Current mesh: " + currentMesh.ToString());
        }

        /// <summary>Sets the transforms for the mesh.</summary>
        /// <param name="mesh">Mesh for which to set the transforms.</param>
        public void SetTransforms(TriangleMesh mesh)
        {
            // Reads the non-public static DpiX property through reflection and turns it into a
            // factor against 96 dpi, so 120 dpi gives k = 1.25.
            System.Reflection.PropertyInfo pInfo = typeof(SystemParameters).GetProperty("DpiX",
                BindingFlags.NonPublic | BindingFlags.Static);
            int dpi = (int)pInfo.GetValue(null, null);
            double k = dpi / 96.0;

            Matrix scaling = Matrix.Identity;
            Matrix translation = Matrix.Identity;
            
            Framework.BoundingBox box = mesh.BoundingBox;
            // Moves the bounding box midpoint to the origin so the mesh is centered.
            translation = Matrix.Identity * Matrix.Translation((float)(-box.MidPoint[0]), (float)(-box.MidPoint[1]),
                (float)(-box.MidPoint[2]));

            // The span is the Abs value of the bounding box diagonal, and scaling by its inverse
            // normalizes the mesh size. With a span of 5 at 96 dpi, the factor is 1/5 * 1 * 10 =
            // 2.
            float span = (float)((box.MaxPoint - box.MinPoint).Abs());
            float scale = 1 / span;
            int temp_renderer_scale = 10;
            scaling *= Matrix.Scaling((float)(scale * k * temp_renderer_scale), (float)(scale * k * temp_renderer_scale), (float)(scale * k * temp_renderer_scale));

            // With SlimDX's row-vector convention, translation * scaling centers the mesh first
            // and then scales it about the origin.
            SceneManager.Instance.WorldMatrix = translation * scaling;
            SceneManager.Instance.SceneLights["Default"].Direction = new Vector3(1.0f, 1.0f, 1.0f);
        }

        #region Disposing

        /// <summary> Disposes the ModuleManager and associated objects.</summary>
        public void Dispose()
        {
        }

        #endregion Disposing

        /// <summary>Set cursor using the provided triangle mesh.</summary>
        /// <param name="mesh">Cursor object.</param>
        internal void SetCursor(TriangleMesh mesh)
        {
            // The cursor is built with color, vector and edge color display all off.
            cursor = new Object3D("Cursor", false, false, false);
            cursor.SetMesh(mesh);
        }

        /// <summary>
        /// Moves the mesh group back to the origin, resets the zoom and places the camera one unit
        /// out on +Z looking at the origin, not at the 20 units used by Setup.
        /// </summary>
        public void Recenter()
        {
            MeshGroup.MoveTo(0, 0, 0);
            SceneManager.Instance.Camera.ResetZoom();
            SceneManager.Instance.Camera.LookAt(new Vector3(0.0f, 0.0f, 1.0f), new Vector3(0.0f, 0.0f, 0.0f), Vector3.UnitY);
        }
    }
}
