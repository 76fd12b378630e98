/*
 * Writes small OBJ texts to files through the inherited Write and loads them with ObjLoader. It
 * compares the resulting points, triangles and normals with values worked out by hand. It also
 * checks a bounding box built directly from three points.
 */
using System;
using Framework;
using Xunit;

namespace MeshBrowser.Tests
{
    /// <summary>
    /// The mesh types every part uses: ObjLoader, the computed normals and the bounding box.
    /// </summary>
    public class FrameworkTests : TempFolder
    {
        /// <summary>
        /// Each coordinate is read through the Point3D indexer and rounded to 9 decimal places
        /// before comparing, since the expected normals come from square roots.
        /// </summary>
        private static void AssertNear(Point3D expected, Point3D actual)
        {
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(expected[i], actual[i], 9);
            }
        }

        [Fact]
        public void ObjLoaderReadsFaceFormsQuadsAndNegativeIndices()
        {
            // The negative face comes after four vertices, so -1 is the fourth one, not the fifth.
            string path = Write("mixed.obj",
                "# square and apex\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvn 0 0 1\n" +
                "f -4 -3 -1\n" +
                "v 0.5 0.5 2.5\n" +
                "f 1 2 5\nf 2/1 3/1 5/1\ng side\nf 3//1 4//1 5//1\nf 1/1/1 2/1/1 3/1/1 4/1/1\n");

            TriangleMesh mesh = new ObjLoader().Execute(path);

            // The vt and vn lines add no points, so only the five v lines count.
            Assert.Equal(5, mesh.Points.Length);
            Assert.Equal(new Point3D(0.5, 0.5, 2.5), mesh.Points[4]);
            // Indices become zero-based. The v/vt, v//vn and v/vt/vn forms give the same triangles
            // as bare v, and the g line adds none. The closing quad fans out from its first corner
            // into (0,1,2) and (0,2,3).
            Assert.Equal(new[]
            {
                new Triangle(0, 1, 3), new Triangle(0, 1, 4), new Triangle(1, 2, 4),
                new Triangle(2, 3, 4), new Triangle(0, 1, 2), new Triangle(0, 2, 3)
            }, mesh.Triangles);
        }

        [Fact]
        public void NormalsAreAreaWeightedUnitVectorsAndFlipNegatesThem()
        {
            // Triangle 1 2 3 has the cross product (0,0,1), the larger triangle 1 4 2 has (0,2,0).
            string path = Write("tent.obj", "v 0 0 0\nv 1 0 0\nv 0 1 0\nv 0 0 2\nf 1 2 3\nf 1 4 2\n");
            // Vertices 1 and 2 lie on both faces, so they take the normalised sum (0,2,1)/√5.
            // Averaging the unit face normals instead would give (0,1,1)/√2.
            Point3D shared = new Point3D(0, 2 / Math.Sqrt(5), 1 / Math.Sqrt(5));
            // Vertex 3 touches only the first face and vertex 4 only the second, so each keeps
            // that face's direction.
            Point3D[] expected = { shared, shared, new Point3D(0, 0, 1), new Point3D(0, 1, 0) };

            Point3D[] normals = new ObjLoader().Execute(path).Normals;
            ObjLoader flipping = new ObjLoader();
            flipping.FlipNormals = true;
            Point3D[] flipped = flipping.Execute(path).Normals;

            for (int i = 0; i < expected.Length; i++)
            {
                AssertNear(expected[i], normals[i]);
                // A flipped normal must equal the expected one times -1, component by component.
                AssertNear(expected[i] * -1.0, flipped[i]);
            }
        }

        [Fact]
        public void BoundingBoxSpansThePoints()
        {
            TriangleMesh mesh = new TriangleMesh();
            mesh.Points = new[] { new Point3D(-1, 2, 0), new Point3D(3, -2, 1), new Point3D(0, 0, 5) };
            mesh.Triangles = new[] { new Triangle(0, 1, 2) };

            BoundingBox box = mesh.BoundingBox;

            Assert.Equal(new Point3D(-1, -2, 0), box.MinPoint);
            Assert.Equal(new Point3D(3, 2, 5), box.MaxPoint);
            // The midpoint is the mean of the box corners, not of the points. The points' mean
            // would be (2/3, 0, 2).
            Assert.Equal(new Point3D(1, 0, 2.5), box.MidPoint);
            // The diagonal runs from (-1,-2,0) to (3,2,5), with extents 4, 4 and 5, so its length
            // is √(16+16+25) = √57.
            Assert.Equal(Math.Sqrt(57), box.MaxDiag, 9);
        }
    }
}
