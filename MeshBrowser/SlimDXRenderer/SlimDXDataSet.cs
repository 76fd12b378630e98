/*
 * Holds the vertices, triangles and vertex normals that a file loader fills in by index, then
 * wraps them into a TriangleMesh on request. The constructor sizes every array up front, so
 * loaders must know the counts before adding elements. GetMesh builds the mesh once, from the
 * vertex and triangle arrays only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Framework;


/**
 *
 * Simple representation of a dataset which is what
 * file loaders return to the vis applications.
 *
 **/
namespace MeshBrowser.SlimDXRenderer
{
    /// <summary>
    /// Short struct for keeping track of attribute name and type in string format.
    /// Just a bit of overhead not to use generic type definitions and/or reflection.
    /// </summary>
    struct PropertyInfo
    {
        public String name;
        public Type type;
        public PropertyInfo(String name, Type type)
        {
            this.name = name;
            this.type = type;
        }
    }

    /// <summary>
    /// Simple storage class for data to be displayed, builds a TriangleMesh
    /// from the stored vertices and triangles.
    /// </summary>
    public class DataSet
    {

        private int numberOfCells = 0;
        private int numberOfVertices = 0;
        private TriangleMesh mesh = null;

        // geometry data
        private Point3D[] verticesArray = null;
        private Triangle[] cellArray = null;
        private Point3D[] verticesNormalsArray = null;

        // internals
        internal Array[] vertexAttrs;

        // swtich these to true if corresponding array is set.
        private Boolean containsPolygons = false;
        private Boolean containsVerticesNormals = false;
        private Boolean containsCellsNormals = false;
        private Boolean containsCellsNeighbours = false;

        internal List<PropertyInfo> vertexPropertyInfoList;

        /// <summary>
        /// Only typeOfCell 0 allocates the triangle array; for any other value cellArray stays
        /// null. The vertex and normal arrays always get numberOfVertices slots.
        /// </summary>
        public DataSet(int numberOfVertices, int numberOfCells, int typeOfCell)
        {

            this.numberOfVertices = numberOfVertices;
            this.numberOfCells = numberOfCells;

            switch (typeOfCell)
            {
                case 0:
                    cellArray = new Triangle[numberOfCells];
                    break;
                default: break;
            }

            verticesArray = new Point3D[numberOfVertices];
            verticesNormalsArray=new Point3D[numberOfVertices];

        }

        /// <summary>
        /// Gets the mesh, if it has not been constructed yet,
        /// it will create one.
        /// </summary>
        public TriangleMesh GetMesh()
        {
            // The mesh is created on the first call only; later calls return that same instance,
            // so all vertices and triangles should be added before the first call.
            if (mesh==null)
            {
                mesh = new TriangleMesh();
                mesh.Points = verticesArray;
                mesh.Triangles = cellArray;
            }
            return mesh;
        }

        /// <summary>
        /// The index must lie in 0..numberOfVertices-1; for example, with 100 vertices, index 100
        /// throws IndexOutOfRangeException.
        /// </summary>
        public void AddVertex(int index, Point3D vertex)
        {
            verticesArray[index] = vertex;
        }

        public void AddTriangle(int index, Triangle triangle)
        {
            cellArray[index] = triangle;
        }


        /// <summary>
        /// Setting this flag marks that at least one normal was supplied. Slots that were never
        /// written keep the default all-zero Point3D.
        /// </summary>
        public void AddVertexNormal(int index, Point3D normal)
        {
            containsVerticesNormals = true;
            verticesNormalsArray[index] = normal;
        }
    }
}
