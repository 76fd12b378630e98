/*
 * Tests three parts of the renderer: the sphere mesh that GeoidSource builds for a given depth,
 * radius and centre; the KDTree's nearest-point and within-radius searches, checked against a
 * search over every point; and TimeManager's FPS, measured against a Stopwatch over windows that
 * each end with an update past the update interval.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Framework;
using MeshBrowser.SlimDXRenderer;
using SlimDXRenderSystem.Managers;
using Xunit;

namespace MeshBrowser.Tests
{
    /// <summary>
    /// The placeholder sphere, cursor picking and the frame rate.
    /// </summary>
    public class GeometryTests
    {
        [Fact]
        public void GeoidOfDepthOneIsAnOutwardSphereOfTheGivenRadiusAndCentre()
        {
            Point3D centre = new Point3D(1, -2, 3);
            GeoidSource source = new GeoidSource();
            source.Depth = 1;

            source.Execute(2.5, centre);
            TriangleMesh mesh = source.result;

            // An icosahedron has 12 vertices, 30 edges and 20 faces; adding one point per edge and
            // splitting each face into four gives 12 + 30 = 42 points and 20 × 4 = 80 triangles.
            Assert.Equal(42, mesh.Points.Length);
            Assert.Equal(80, mesh.Triangles.Length);
            for (int i = 0; i < mesh.Points.Length; i++)
            {
                Point3D r = mesh.Points[i] - centre;
                Assert.Equal(2.5, r.Abs(), 9);
                // r / 2.5 is the unit radius, so a dot product of 1 means the normal's component
                // along the radius is exactly 1.
                Assert.Equal(1.0, mesh.Normals[i].DotProduct(r) / 2.5, 9);
            }
            foreach (Triangle t in mesh.Triangles)
            {
                Point3D a = mesh.Points[t.V2] - mesh.Points[t.V1];
                Point3D b = mesh.Points[t.V3] - mesh.Points[t.V1];
                // This is the cross product of the two edges from V1; a positive dot with the
                // radius means the vertices wind so that the face points away from the centre.
                Point3D n = new Point3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
                Assert.True(n.DotProduct(mesh.Points[t.V1] - centre) > 0);
            }
        }

        [Fact]
        public void KDTreeFindsTheSamePointsAsASearchOverAllPoints()
        {
            // A grid shares coordinates along every axis and holds points exactly 1 apart; random
            // points and a few repeated ones fill the gaps.
            Random random = new Random(1);
            Func<double, Point3D> next = size =>
                new Point3D(random.NextDouble() * size, random.NextDouble() * size, random.NextDouble() * size);
            List<Point3D> list = new List<Point3D>();
            for (int i = 0; i < 125; i++)
            {
                // These are the integer points of a 5 × 5 × 5 cube: x = i % 5, y = i / 5 % 5, z =
                // i / 25, each from 0 to 4.
                list.Add(new Point3D(i % 5, i / 5 % 5, i / 25));
            }
            for (int i = 0; i < 300; i++)
            {
                list.Add(next(4));
            }
            // Indices 120 to 129 are the last five grid points and the first five random points,
            // so these ten points appear twice.
            list.AddRange(list.GetRange(120, 10));
            Point3D[] points = list.ToArray();
            KDTree tree = new KDTree(points);
            List<double> distances = new List<double>();
            List<int> found = new List<int>();

            for (int q = 0; q < 300; q++)
            {
                // The first 50 queries land exactly on stored points; the rest are uniform in [-1,
                // 5) on each axis, reaching 1 beyond the [0, 4] cloud.
                Point3D p = q < 50 ? points[random.Next(points.Length)] : next(6) - new Point3D(1, 1, 1);
                double best = points.Min(v => v.SquareDistanceTo(p));
                double distance;

                int nearest = tree.findNearest(p, out distance);
                tree.findNearest(p, distances, found, 1.0);

                // Squared distances are compared rather than indices, because duplicates and ties
                // can give several equally near points.
                Assert.Equal(best, points[nearest].SquareDistanceTo(p));
                // The distance passed out is the plain distance, not the squared one.
                Assert.Equal(Math.Sqrt(best), distance, 12);
                // The test is strict, so a grid neighbour exactly 1 away from a grid query must
                // not be among the found points.
                int[] inside = Enumerable.Range(0, points.Length).Where(i => points[i].SquareDistanceTo(p) < 1.0).ToArray();
                Assert.Equal(inside, found.OrderBy(i => i));
                for (int k = 0; k < found.Count; k++)
                {
                    // distances pairs with found by position.
                    Assert.Equal(Math.Sqrt(points[found[k]].SquareDistanceTo(p)), distances[k], 12);
                }
            }
        }

        [Fact]
        public void FpsCountsTheFramesOverTheElapsedInterval()
        {
            // UPDATE_INTERVAL is static, so the old value is restored in finally for the other
            // tests.
            int interval = TimeManager.UPDATE_INTERVAL;
            TimeManager.UPDATE_INTERVAL = 100;
            try
            {
                TimeManager time = new TimeManager();
                time.Initialize();
                Stopwatch watch = Stopwatch.StartNew();
                long startLow = 0;
                long startHigh = 0;
                // Each window: quick frames leave FPS as it was, then one frame past the interval
                // sets it to the window's frames over the window's milliseconds.
                foreach (int frames in new[] { 10, 4 })
                {
                    float before = time.FPS;
                    // This gives frames − 1 quick updates; the update after the sleep makes it
                    // frames in the window.
                    for (int i = 1; i < frames; i++)
                    {
                        time.Update();
                    }
                    Assert.Equal(before, time.FPS);
                    // 120 ms is past the 100 ms interval, so the next Update ends the window.
                    Thread.Sleep(120);
                    long low = watch.ElapsedMilliseconds;
                    time.Update();
                    // The 2 ms added widens the latest time the window could have ended.
                    long high = watch.ElapsedMilliseconds + 2;
                    // The window lies between what this watch saw; 0.1 % covers float rounding.
                    Assert.InRange(time.FPS, frames * 999.0 / (high - startLow), frames * 1001.0 / (low - startHigh));
                    // The next window starts where this one ended, somewhere between low and high.
                    startLow = low;
                    startHigh = high;
                }
            }
            finally
            {
                TimeManager.UPDATE_INTERVAL = interval;
            }
        }
    }
}
