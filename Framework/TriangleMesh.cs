namespace Framework
{
    /// <summary>
    /// A mesh of points and the triangles between them, with optional per-vertex normals,
    /// colours and vectors.
    /// </summary>
    public class TriangleMesh
    {
        private Point3D[] points;
        private Triangle[] triangles;
        private Point3D[] normals;

        public Point3D[] Points
        {
            get { return points; }
            set { points = value; }
        }

        public Triangle[] Triangles
        {
            get { return triangles; }
            set { triangles = value; }
        }

        /// <summary>
        /// Vertex normals; where none were set, unit normals computed from the triangles.
        /// </summary>
        public Point3D[] Normals
        {
            get
            {
                if (normals == null && points != null && triangles != null)
                    normals = ComputeNormals();
                return normals;
            }
            set { normals = value; }
        }

        public ColorRGBA[] Colors { get; set; }

        public Point3D[] Vectors { get; set; }

        public BoundingBox BoundingBox
        {
            get { return new BoundingBox(points); }
        }

        /// <summary>
        /// Sums the area-weighted normals of the triangles around each vertex and scales the sums
        /// to unit length.
        /// </summary>
        private Point3D[] ComputeNormals()
        {
            Point3D[] result = new Point3D[points.Length];
            foreach (Triangle t in triangles)
            {
                Point3D a = points[t.V2] - points[t.V1];
                Point3D b = points[t.V3] - points[t.V1];
                Point3D n = new Point3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
                result[t.V1] += n;
                result[t.V2] += n;
                result[t.V3] += n;
            }
            for (int i = 0; i < result.Length; i++)
            {
                double length = result[i].Abs();
                if (length > 0) result[i] *= 1.0 / length;
            }
            return result;
        }
    }
}
