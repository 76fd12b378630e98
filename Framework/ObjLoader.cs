using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Framework
{
    /// <summary>
    /// Reads the vertices and faces of a Wavefront OBJ file into a TriangleMesh.
    /// </summary>
    public class ObjLoader
    {
        private bool flipNormals = false;

        /// <summary>
        /// When set, the normals of the returned mesh point the other way.
        /// </summary>
        public bool FlipNormals
        {
            get { return flipNormals; }
            set { flipNormals = value; }
        }

        /// <summary>
        /// Reads the "v" and "f" lines of the file; a face entry may be i, i/t, i//n or i/t/n, a
        /// negative index counts back from the last vertex read, and a face of more than three
        /// corners becomes a fan of triangles. Other lines are skipped.
        /// </summary>
        public TriangleMesh Execute(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("File " + fileName + " does not exist.", fileName);

            List<Point3D> points = new List<Point3D>();
            List<Triangle> triangles = new List<Triangle>();
            foreach (string line in File.ReadLines(fileName))
            {
                string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                if (parts[0] == "v")
                {
                    points.Add(new Point3D(ParseDouble(parts[1]), ParseDouble(parts[2]), ParseDouble(parts[3])));
                }
                else if (parts[0] == "f")
                {
                    int first = VertexIndex(parts[1], points.Count);
                    for (int i = 3; i < parts.Length; i++)
                        triangles.Add(new Triangle(first, VertexIndex(parts[i - 1], points.Count), VertexIndex(parts[i], points.Count)));
                }
            }
            if (points.Count == 0 || triangles.Count == 0)
                throw new Exception("File " + fileName + " holds no mesh.");

            TriangleMesh mesh = new TriangleMesh();
            mesh.Points = points.ToArray();
            mesh.Triangles = triangles.ToArray();
            if (flipNormals)
            {
                Point3D[] normals = mesh.Normals;
                for (int i = 0; i < normals.Length; i++)
                    normals[i] *= -1.0;
            }
            return mesh;
        }

        private static double ParseDouble(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The zero-based vertex of a face entry; the entry's texture and normal indices are
        /// ignored.
        /// </summary>
        private static int VertexIndex(string entry, int count)
        {
            int index = int.Parse(entry.Split('/')[0], CultureInfo.InvariantCulture);
            return index < 0 ? count + index : index - 1;
        }
    }
}
