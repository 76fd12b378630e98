/*
 * Holds one vertex buffer and any number of named index buffers that all index into it, each
 * marked as a triangle list or a line list and switched on or off for drawing. InitVertexBuffer
 * builds the vertices and their declaration; AddIndexBuffer registers an index set under a name in
 * four dictionaries sharing that key, starting disabled; EnableDrawIndices and DisableDrawIndices
 * flip it. Draw binds the material, stream and declaration, then issues one indexed draw per
 * enabled set, while Primitives counts primitives from the stored index counts.
 */
using SlimDX;
using SlimDX.Direct3D9;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Direct3DBase = SlimDXRenderSystem.Direct3DBase;
using SlimDXRenderSystem.Managers;

namespace SlimDXRenderSystem.Direct3D9
{
    public class Mesh9 : Direct3DBase.Mesh
    {
        /// <summary>
        /// Taken from the render manager at construction, so a Mesh9 may only be created after
        /// Renderer9 has built its device.
        /// </summary>
        private Device device;

        private Vertex[] vertices;
        private Material material;
        private VertexBuffer vertexBuffer;
        private Dictionary<string, IndexBuffer> indexBuffers;
        /// <summary>
        /// Whether each named index set is drawn as triangles or as lines.
        /// </summary>
        private Dictionary<string, MeshType> ibType;
        /// <summary>
        /// Number of indices in each set, used to derive primitive counts.
        /// </summary>
        private Dictionary<string, int> ibLength;
        /// <summary>
        /// Per-set draw switch; its keys also drive the loops in Draw and Primitives.
        /// </summary>
        private Dictionary<string, bool> ibDraw;
        private VertexElement[] vertexElements;
        private VertexDeclaration vertexDeclaration;

        public Dictionary<string, IndexBuffer> IndexBuffers
        {
            get { return indexBuffers; }
            set { indexBuffers = value; }
        }

        public Dictionary<string, MeshType> IndexBuffersType
        {
            get { return ibType; }
            set { ibType = value; }
        }

        public Dictionary<string, int> IndexBuffersLengths
        {
            get { return ibLength; }
            set { ibLength = value; }
        }

        public Dictionary<string, bool> IndexBuffersDrawables
        {
            get { return ibDraw; }
            set { ibDraw = value; }
        }

        public override int Vertices
        {
            get { return vertices.Length; }
        }

        /// <summary>
        /// Counts every registered set whether enabled or not; for example 36 triangle indices give
        /// 12 and 10 line indices give 5, totalling 17, and other mesh types add nothing.
        /// </summary>
        public override int Primitives
        {
            get
            {
                int primitives = 0;
                foreach (string name in ibDraw.Keys)
                {
                    switch (ibType[name])
                    {
                        case MeshType.TriangleMesh:
                            primitives += ibLength[name] / 3;
                            break;
                        case MeshType.LineMesh:
                            primitives += ibLength[name] / 2;
                            break;
                    }
                }
                return primitives;
            }
        }

        public Mesh9()
        {
            device = ((Renderer9)SlimDXRenderSystem.Core.Singleton<SlimDXRenderSystem.Managers.RenderManager>.Instance.Renderer).Device;

            indexBuffers = new Dictionary<string, IndexBuffer>();
            ibType = new Dictionary<string, MeshType>();
            ibLength = new Dictionary<string, int>();
            ibDraw = new Dictionary<string, bool>();

            CreateDefaultMaterial();
        }

        /// <summary>
        /// Gray diffuse, ambient and specular with power 50, used until another material is set.
        /// </summary>
        public void CreateDefaultMaterial()
        {
            material = new Material();
            material.Diffuse = Color.Gray;
            material.Ambient = Color.Gray;
            material.Specular = Color.Gray;
            material.Power = 50.0f;
        }        
        
        /// <summary>
        /// Swaps in this mesh's material and puts the device's previous material back after
        /// drawing; a rethrown exception skips that restore.
        /// </summary>
        public override void Draw()
        {
            try
            {
                Material backupMaterial = device.Material;
                device.Material = material;

                // Stream 0 with a stride of one Vertex, matching the declaration built in
                // InitVertexBuffer.
                device.SetStreamSource(0, vertexBuffer, 0, Vertex.SizeInBytes);
                device.VertexDeclaration = vertexDeclaration;

                // InitVertexBuffer and at least one AddIndexBuffer must have run, since this reads
                // the vertex array and all four dictionaries.
                foreach (string name in ibDraw.Keys)
                {
                    if (ibDraw[name])
                    {
                        device.Indices = indexBuffers[name];
                        try
                        {
                            switch (ibType[name])
                            {
                                case MeshType.TriangleMesh:
                                    // Base vertex and minimum index are 0 and the whole vertex
                                    // array is in range, so indices address the shared vertex
                                    // buffer directly; 30 indices draw 10 triangles.
                                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices.Length, 0, ibLength[name] / 3);
                                    break;
                                case MeshType.LineMesh:
                                    // Two indices per line, so 10 indices draw 5 segments.
                                    device.DrawIndexedPrimitives(PrimitiveType.LineList, 0, 0, vertices.Length, 0, ibLength[name] / 2);
                                    break;
                            }
                        }
                        catch (SlimDXException e)
                        {
                            throw e;
                        }
                    }
                }

                device.Material = backupMaterial;
            }
            catch (Direct3D9Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Lengths are compared only when both normals and colors are given; a mismatch returns and
        /// leaves any earlier buffer in place.
        /// </summary>
        public override void InitVertexBuffer(Vector3[] points, Vector3[] normals, int[] colors)
        {
            if (normals != null && colors != null)
                if (points.Length != normals.Length || points.Length != colors.Length)
                    return;

            vertices = new Vertex[points.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 v = points[i];
                // Positions are widened to homogeneous coordinates with w = 1.
                vertices[i].Position = new Vector4(v.X, v.Y, v.Z, 1.0f);
                
                if (normals != null)
                {
                    Vector3 normal = normals[i];
                    // The normal is stored negated, with w = 1.
                    vertices[i].Normal = new Vector4(-normal.X, -normal.Y, -normal.Z, 1.0f);
                }
                else vertices[i].Normal = new Vector4();

                if (colors != null)
                    vertices[i].Color = colors[i];
                else vertices[i].Color = Color.Gray.ToArgb();
            }

            // Default-pool, write-only buffer sized to the whole vertex array and filled once with
            // a discard lock.
            vertexBuffer = new VertexBuffer(device, vertices.Length * Vertex.SizeInBytes, Usage.WriteOnly, VertexFormat.None, Pool.Default);
            vertexBuffer.Lock(0, vertices.Length * Vertex.SizeInBytes, LockFlags.Discard).WriteRange<Vertex>(vertices);
            vertexBuffer.Unlock();

            
            // Offsets 0, 16 and 32 bytes describe a float4 position, a float4 normal and a packed
            // color, which must match the Vertex layout written above.
            vertexElements = new VertexElement[4]{new VertexElement(0, (short)0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Position, 0),
                                                  new VertexElement(0, (short)(sizeof(float)*4), DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
                                                  new VertexElement(0, (short)(sizeof(float)*8), DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
                                                  VertexElement.VertexDeclarationEnd};
            vertexDeclaration = new VertexDeclaration(device, vertexElements);
        }

        public override void AddIndexBuffer(string name, MeshType type, uint[] indices)
        {
            // Four bytes per index with the 16-bit flag false, so indices are 32-bit; locking with
            // size 0 covers the whole buffer.
            IndexBuffer ibuffer = new IndexBuffer(device, 4 * indices.Length, Usage.WriteOnly, Pool.Default, false);
            ibuffer.Lock(0, 0, LockFlags.Discard).WriteRange<uint>(indices);
            ibuffer.Unlock();

            // A name already in use throws ArgumentException here.
            indexBuffers.Add(name, ibuffer);
            ibType.Add(name, type);
            ibLength.Add(name, indices.Length);
            // New index sets start hidden until EnableDrawIndices is called for them.
            ibDraw.Add(name, false);
        }

        public override void EnableDrawIndices(string name)
        {
            // The name should come from AddIndexBuffer, since Draw and Primitives look the same
            // key up in the other dictionaries.
            ibDraw[name] = true;
        }

        public override void DisableDrawIndices(string name)
        {
            ibDraw[name] = false;
        }

        public override string ToString()
        {
            return "Direct3D9 Mesh";
        }

        /// <summary>
        /// Releases the vertex buffer, every index buffer and the declaration, checking each is not
        /// already disposed.
        /// </summary>
        public override void Dispose()
        {
            if (vertexBuffer != null && !vertexBuffer.Disposed)
            {
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }
            foreach (IndexBuffer ib in indexBuffers.Values)
            {
                if (!ib.Disposed) ib.Dispose();
            }
            indexBuffers.Clear();
            if (vertexDeclaration != null && !vertexDeclaration.Disposed)
            {
                vertexDeclaration.Dispose();
                vertexDeclaration = null;
            }
        }
    }
}
