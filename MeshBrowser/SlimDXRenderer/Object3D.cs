/*
 * Wraps a mesh for the renderer. SetMesh takes the mesh's points, triangles and normals, and its
 * colours and vectors when the matching flags are on, then starts a background thread that builds
 * a search tree over the points. One of the InitVB methods then fills the vertex arrays and
 * creates the scene object, which setVisible and InitIBTriangle need afterwards. GetPointNearestTo
 * answers from the tree once the thread marks it ready, and scans all points before that.
 */
using System;
using SlimDXRenderSystem;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Managers;

using Point3D = Framework.Point3D;

namespace MeshBrowser.SlimDXRenderer
{
    public class Object3D
    {
        /// <summary>
        /// Largest triangle count per index list; larger meshes are split into several lists named
        /// main0, main1 and so on.
        /// </summary>
        public static int MAXTRIANGLES = 3000000;

        private Framework.BoundingBox bb;

        private SlimDXRenderSystem.Core.Object3D obj;

        private bool showColor = false;

        private bool showEdgeColor = false;

        private bool showVector = false;

        private string name = "";

        public bool ShowColor
        {
            get { return showColor; }
            set { showColor = value; }
        }

        public bool ShowVector
        {
            get { return showVector; }
            set { showVector = value; }
        }



        /// <summary>
        /// These fields hold the mesh's own arrays, since assigning an array copies only its
        /// reference.
        /// </summary>
        protected Point3D[] points;
        public Point3D[] Points
        {
            get { return points; }
        }
        protected Point3D[] normals;
        protected Framework.Triangle[] primitives;
        public Framework.Triangle[] Primitives
        {
            get { return primitives; }
        }
        protected Framework.ColorRGBA[] colors;
        protected Point3D[] vectors;

        public SlimDXRenderSystem.Core.Object3D Object
        {
            get { return obj; }
        }
        public Object3D()
        {
            name = "object";
        }
        public Object3D(string name, bool showColor, bool showVector, bool showEdgeColor)
        {
            this.name = name;
            this.showColor = showColor;
            this.showEdgeColor = showEdgeColor;
            this.showVector = showVector;
        }

        /// <summary>
        /// Set by the background thread once pointsTree is built; SetMesh clears it before starting
        /// a new build.
        /// </summary>
        protected bool pointsTreeReady = false;

        public void SetMesh(Framework.TriangleMesh mesh)
        {
            pointsTreeReady = false;
            bb = mesh.BoundingBox;
            points = mesh.Points;
            primitives = mesh.Triangles;
            // Colours and vectors are taken only when their flag is on; otherwise the fields keep
            // what they held before.
            if (showColor)
                colors = mesh.Colors;
            if (showVector)
                vectors = mesh.Vectors;
            // Reading Normals may compute unit normals from the triangles when the mesh has none.
            normals = mesh.Normals;

            // The build runs off the calling thread, so SetMesh returns at once.
            System.Threading.Thread th = new System.Threading.Thread(BuildPointsTree);
            th.Start();
        }

        private void BuildPointsTree()
        {
            pointsTree = new KDTree(points);
            pointsTreeReady = true;
        }

        public void InitVertexBuffers()
        {
            InitVBTriangle();
        }

        public void InitIndexBuffers()
        {
            InitIBTriangle();
        }

        public void InitVBTriangle()
        {
            // The vertex arrays hold blocks of vbCount entries: block 0 the mesh points, block 1
            // each point moved along its normal, and block 2, only with showVector, each point
            // plus its vector. Entry i of each block belongs to point i, which the line indices in
            // InitIBTriangle rely on.
            int vbCount = points.Length;

            Point3D boxDim = bb.MaxPoint - bb.MinPoint;
            double boxDiam = Math.Sqrt(boxDim.DotProduct(boxDim));

            // Normal segments are 5% of the box diagonal: a box from (0,0,0) to (3,4,0) has
            // diagonal 5, giving segments 0.25 long.
            double normalLen = boxDiam * 0.05;
            SlimDX.Vector3[] vertices = new SlimDX.Vector3[showVector ? vbCount * 3 : vbCount * 2];
            SlimDX.Vector3[] vertNormals = new SlimDX.Vector3[showVector ? vbCount * 3 : vbCount * 2];
            int[] vertColors = new int[showVector ? vbCount * 3 : vbCount * 2];

            for (int i = 0; i < vbCount; i++)
            {
                Point3D v = points[i];
                // Without normals a zero vector is used, so each normal segment collapses onto its
                // point.
                Point3D vertNormal = (normals == null) ? new Point3D() : normals[i];

                vertices[i] = new SlimDX.Vector3((float)v.X, (float)v.Y, (float)v.Z);
                // Normals reach the renderer negated.
                vertNormals[i] = new SlimDX.Vector3((float)-vertNormal.X, (float)-vertNormal.Y, (float)-vertNormal.Z);
                vertices[i + vbCount] = new SlimDX.Vector3((float)(v.X + vertNormal.X * normalLen), (float)(v.Y + vertNormal.Y * normalLen), (float)(v.Z + vertNormal.Z * normalLen));
                vertNormals[i + vbCount] = new SlimDX.Vector3((float)-vertNormal.X, (float)-vertNormal.Y, (float)-vertNormal.Z);
                // Normal-segment ends are red, while their starts take block 0's colour.
                vertColors[i + vbCount] = new Framework.ColorRGBA(1, 0, 0).GetInt();
                if (ShowColor && colors != null)
                {
                    vertColors[i] = colors[i].GetInt();
                }
                else
                    vertColors[i] = new Framework.ColorRGBA(0.5f, 0.5f, 0.5f).GetInt();

                // With showVector on but no vectors, block 2 keeps its default zero entries.
                if (ShowVector && vectors != null)
                {
                    Point3D p = vectors[i];
                    vertices[i + 2 * vbCount] = new SlimDX.Vector3((float)(v.X + p[0]), (float)(v.Y + p[1]), (float)(v.Z + p[2]));
                    vertNormals[i + 2 * vbCount] = new SlimDX.Vector3(1, 0, 0);
                    if (ShowColor && colors != null)
                    {
                        vertColors[i + 2 * vbCount] = colors[i].GetInt();
                    }
                    else
                        vertColors[i + 2 * vbCount] = new Framework.ColorRGBA(0.5f, 0.5f, 0.5f).GetInt();
                }
            }

            obj = Singleton<SceneManager>.Instance.CreateObject(name);
            obj.SetMeshVertices(vertices, vertNormals, vertColors, vbCount);
        }

        internal void setVisible(bool v)
        {
            // Needs obj, so one of the InitVB methods must run first.
            obj.Visible = v;
        }

        public void InitIBTriangle()
        {
            int pCnt = points.Length;
            int triCnt = primitives.Length;
            // Count of full chunks: 7,000,000 triangles give 2 full chunks of 3,000,000, and the
            // final pass takes the remaining 1,000,000.
            int maxCount = triCnt / MAXTRIANGLES;
            uint[] indices;
            for (int i = 0; i <= maxCount; i++)
            {
                if (i == maxCount)
                    indices = new uint[3 * (triCnt % MAXTRIANGLES)];
                else
                    indices = new uint[3 * MAXTRIANGLES];

                for (uint j = 0; j < indices.Length / 3; j++)
                {
                    // Chunk i starts at triangle i * MAXTRIANGLES.
                    Framework.Triangle t = primitives[j + i * MAXTRIANGLES];
                    indices[3 * j] = (uint)t.V1;
                    indices[3 * j + 1] = (uint)t.V2;
                    indices[3 * j + 2] = (uint)t.V3;
                }
                obj.AddMeshIndices("main" + i, MeshType.TriangleMesh, indices);
                obj.EnableDrawIndices("main" + i);
            }

            // Pairs entry j with entry j + pCnt, drawing a line from each point to the end of its
            // normal in block 1.
            indices = new uint[pCnt * 2];
            for (uint j = 0; j < pCnt && j < uint.MaxValue; j++)
            {
                indices[2 * j] = j;
                indices[2 * j + 1] = (uint)(j + pCnt);
            }
            obj.AddMeshIndices("normal", MeshType.LineMesh, indices);
            if (showVector)
            {
                // Pairs each point with the end of its vector in block 2.
                indices = new uint[pCnt * 2];
                for (uint j = 0; j < pCnt && j < uint.MaxValue; j++)
                {
                    indices[2 * j] = j;
                    indices[2 * j + 1] = (uint)(j + 2 * pCnt);
                }
                obj.AddMeshIndices("vector", MeshType.LineMesh, indices);
            }
        }

        /// <summary>
        /// Fills a single block of the mesh points, with no normal or vector ends; colours follow
        /// the same rule as block 0 in InitVBTriangle.
        /// </summary>
        public void InitVBPolyLine()
        {
            int vbCount = points.Length;
            SlimDX.Vector3[] vertices = new SlimDX.Vector3[vbCount];
            SlimDX.Vector3[] vertNormals = new SlimDX.Vector3[vbCount];
            int[] vertColors = new int[vbCount];

            for (int i = 0; i < vbCount; i++)
            {
                Point3D v = points[i];
                Point3D vertNormal = (normals == null) ? new Point3D() : normals[i];

                vertices[i] = new SlimDX.Vector3((float)v.X, (float)v.Y, (float)v.Z);
                vertNormals[i] = new SlimDX.Vector3((float)-vertNormal.X, (float)-vertNormal.Y, (float)-vertNormal.Z);

                if (showColor && colors != null)
                {
                    vertColors[i] = colors[i].GetInt();
                }
                else
                    vertColors[i] = new Framework.ColorRGBA(0.5f, 0.5f, 0.5f).GetInt();
            }

            obj = Singleton<SceneManager>.Instance.CreateObject(name);
            obj.SetMeshVertices(vertices, vertNormals, vertColors, vbCount);
        }

        public void InitVBLine()
        {
            int vbCount;
            if (showEdgeColor)
            {
                // Two entries per primitive, so 4 triangles give 8 vertices.
                vbCount = primitives.Length * 2;
            }
            else
                vbCount = points.Length;
            SlimDX.Vector3[] vertices = new SlimDX.Vector3[vbCount];
            SlimDX.Vector3[] vertNormals = new SlimDX.Vector3[vbCount];
            int[] vertColors = new int[vbCount];

            for (int i = 0; i < vbCount; i++)
            {
                // With edge colours each primitive has its own copy of its first edge, V1 then V2.
                int k = !showEdgeColor ? i : (i % 2 == 0 ? primitives[i / 2].V1 : primitives[i / 2].V2);
                Point3D v = points[k];
                Point3D vertNormal = (normals == null) ? new Point3D() : normals[k];

                vertices[i] = new SlimDX.Vector3((float)v.X, (float)v.Y, (float)v.Z);
                vertNormals[i] = new SlimDX.Vector3((float)-vertNormal.X, (float)-vertNormal.Y, (float)-vertNormal.Z);

                if (showColor && colors != null)
                {
                    // The colour is looked up by the source point k, so each edge vertex takes its
                    // point's colour.
                    vertColors[i] = colors[k].GetInt();
                }
                else
                    vertColors[i] = new Framework.ColorRGBA(0.5f, 0.5f, 0.5f).GetInt();
            }

            obj = Singleton<SceneManager>.Instance.CreateObject(name);
            obj.SetMeshVertices(vertices, vertNormals, vertColors, vbCount);
        }

        /// <summary>
        /// Returns a point index. The scan keeps the first smallest squared distance and returns 0
        /// for an empty array.
        /// </summary>
        internal int GetPointNearestTo(Point3D c)
        {
            double dist;
            if (pointsTreeReady)
                return pointsTree.findNearest(c, out dist);
            else
            {
                double d = Double.MaxValue;
                int index = 0;
                for (int j = 0; j < points.Length; j++)
                {
                    Point3D p = points[j];
                    Point3D pc = p - c;
                    double d_c = pc.DotProduct(pc);
                    if (d_c < d)
                    {
                        index = j;
                        d = d_c;
                    }
                }
                return index;
            }
        }

        /// <summary>
        /// Built by BuildPointsTree on its own thread; GetPointNearestTo uses it only once
        /// pointsTreeReady is true.
        /// </summary>
        protected KDTree pointsTree;
    }
}
