/*
 * Builds a sphere-shaped triangle mesh. It starts from a 12-vertex icosahedron and splits every
 * triangle into four Depth times, pushing each new edge midpoint back onto the unit sphere.
 * Execute drives the steps: the init methods fill a flat index list and a flat x,y,z list, and
 * each splitTriangles call rewrites both lists in place. The lists are then turned into Point3D
 * and Triangle arrays on result, with the radius and center applied last. The tetrahedron builders
 * produce the same flat layout.
 */
using System;
using System.Collections.Generic;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
  public class GeoidSource
  {
    /// <summary>
    /// Each level multiplies the triangle count by four, so the default of 2 gives 20 → 80 → 320
    /// triangles.
    /// </summary>
    private int depth = 2;

    public int Depth
    {
      get { return depth; }
      set { depth = value; }
    }

    /// <summary>
    /// Stays null until Execute runs, and each Execute call replaces it with a new mesh.
    /// </summary>
    public TriangleMesh result = null;

    /// <summary>
    /// scale becomes the sphere radius and center its middle; Loader's call with 10 and the origin
    /// yields a sphere of radius 10 around (0,0,0).
    /// </summary>
    public void Execute(double scale, Point3D center)
    {
      List<int> tris = initIcosaTris();
      List<double> verts = initIcosaVerts();
      // A depth of 0 or less skips splitting and returns the bare icosahedron with 12 vertices and
      // 20 triangles.
      for (int i = 0; i < depth; i++)
        splitTriangles(tris, verts);
      result = new TriangleMesh();
      // verts stores coordinates back to back, so vertex k occupies entries 3k, 3k+1 and 3k+2.
      Point3D[] pnts = new Point3D[verts.Count / 3];
      Point3D[] norms = new Point3D[pnts.Length];
      for (int i = 0; i < pnts.Length; i++)
      {
        pnts[i] = new Point3D(verts[3 * i], verts[3 * i + 1], verts[3 * i + 2]);
        // Normals are taken before scaling and translation, so they stay at length 1 and point
        // from the center toward each vertex.
        norms[i] = pnts[i];
        pnts[i] *= scale;
        pnts[i] += center;
      }
      // tris likewise holds three vertex indices per triangle.
      Triangle[] tns = new Triangle[tris.Count / 3];
      for (int i = 0; i < tns.Length; i++)
      {
        tns[i] = new Triangle(tris[3 * i], tris[3 * i + 1], tris[3 * i + 2]);
      }
      result.Points = pnts;
      result.Triangles = tns;
      result.Normals = norms;
    }

    /// <summary>
    /// Each triangle (a,b,c) becomes four: a middle triangle built from the three edge midpoints
    /// and one triangle at each corner. Midpoints are shared through lidx, which is keyed by
    /// unoriented Line, so an edge reached from both neighboring triangles gets a single vertex and
    /// the mesh stays closed. One pass over the icosahedron adds one vertex per edge, 12 + 30 = 42
    /// vertices.
    /// </summary>
    static void splitTriangles(List<int> triangles, List<double> vertices)
    {
      Dictionary<Line, int> lidx = new Dictionary<Line, int>();
      List<int> ntriangles = new List<int>();
      // New vertices are appended after a copy of the old ones so existing indices keep their
      // meaning. Midpoints are read from the untouched vertices list, which only changes at the
      // end.
      List<double> nvertices = new List<double>(vertices);
      for (int i = 0; i < triangles.Count / 3; i++)
      {
        // Guesses the index the next appended vertex will get; it is replaced if the edge was
        // already split.
        int ni0 = nvertices.Count / 3;

        // Passing false makes the key order-independent, so edge (3,7) and edge (7,3) find the
        // same midpoint.
        Line l = new Line(triangles[3 * i], triangles[3 * i + 1], false);
        if (lidx.ContainsKey(l))
          ni0 = lidx[l];
        else
        {
          double x = (vertices[triangles[3 * i] * 3] + vertices[triangles[3 * i + 1] * 3]) / 2.0;
          double y = (vertices[triangles[3 * i] * 3 + 1] + vertices[triangles[3 * i + 1] * 3 + 1]) / 2.0;
          double z = (vertices[triangles[3 * i] * 3 + 2] + vertices[triangles[3 * i + 1] * 3 + 2]) / 2.0;
          // Dividing by the length moves the midpoint out to the unit sphere, so refinement rounds
          // the shape instead of only subdividing flat faces.
          double l2 = System.Math.Sqrt(x * x + y * y + z * z);
          nvertices.Add(x / l2); nvertices.Add(y / l2); nvertices.Add(z / l2);
          lidx.Add(l, ni0);
        }
        int ni1 = nvertices.Count / 3;

        l = new Line(triangles[3 * i], triangles[3 * i + 2], false);
        if (lidx.ContainsKey(l))
          ni1 = lidx[l];
        else
        {
          double x = (vertices[triangles[3 * i] * 3] + vertices[triangles[3 * i + 2] * 3]) / 2.0;
          double y = (vertices[triangles[3 * i] * 3 + 1] + vertices[triangles[3 * i + 2] * 3 + 1]) / 2.0;
          double z = (vertices[triangles[3 * i] * 3 + 2] + vertices[triangles[3 * i + 2] * 3 + 2]) / 2.0;
          double l2 = System.Math.Sqrt(x * x + y * y + z * z);
          nvertices.Add(x / l2); nvertices.Add(y / l2); nvertices.Add(z / l2);
          lidx.Add(l, ni1);
        }
        int ni2 = nvertices.Count / 3;

        l = new Line(triangles[3 * i + 1], triangles[3 * i + 2], false);
        if (lidx.ContainsKey(l))
          ni2 = lidx[l];
        else
        {
          double x = (vertices[triangles[3 * i + 1] * 3] + vertices[triangles[3 * i + 2] * 3]) / 2.0;
          double y = (vertices[triangles[3 * i + 1] * 3 + 1] + vertices[triangles[3 * i + 2] * 3 + 1]) / 2.0;
          double z = (vertices[triangles[3 * i + 1] * 3 + 2] + vertices[triangles[3 * i + 2] * 3 + 2]) / 2.0;
          double l2 = System.Math.Sqrt(x * x + y * y + z * z);
          nvertices.Add(x / l2); nvertices.Add(y / l2); nvertices.Add(z / l2);
          lidx.Add(l, ni2);
        }
        // ni0 lies on edge a-b, ni1 on a-c and ni2 on b-c; this first triangle is the middle one.
        ntriangles.Add(ni0);
        ntriangles.Add(ni2);
        ntriangles.Add(ni1);

        // The corner triangles at a, b and c each use the two midpoints on the edges that touch
        // that corner.
        ntriangles.Add(ni0);
        ntriangles.Add(ni1);
        ntriangles.Add(triangles[3 * i]);

        ntriangles.Add(ni2);
        ntriangles.Add(ni0);
        ntriangles.Add(triangles[3 * i + 1]);

        ntriangles.Add(ni1);
        ntriangles.Add(ni2);
        ntriangles.Add(triangles[3 * i + 2]);
      }
      // The results are written back into the caller's lists, so the next pass refines this
      // output.
      triangles.Clear();
      triangles.AddRange(ntriangles);
      vertices.Clear();
      vertices.AddRange(nvertices);
    }

    /// <summary>
    /// Vertex 0 is the north pole and vertex 11 the south pole. Vertices 1–5 form a ring at
    /// latitude +theta, spaced by phi = 2π/5 (72°). Vertices 6–10 form a ring at −theta, shifted by
    /// half a step (36°). The array holds 12 vertices × 3 = 36 values.
    /// </summary>
    static private List<double> initIcosaVerts()
    {
      double[] verts = new double[4 * 3 * 3];
      double theta = 26.56505;
      double R = 1;
      double tetta = (Math.PI * theta / 180);
      double phi = 2 * Math.PI / 5;
      verts[0] = 0;
      verts[1] = 0;
      verts[2] = R;

      verts[33] = 0;
      verts[34] = 0;
      verts[35] = -R;

      double uhel = 0.0;

      for (int i = 1; i < 6; i++)
      {
        verts[i * 3] = R * Math.Cos(uhel) * Math.Cos(tetta);
        verts[i * 3 + 1] = R * Math.Sin(uhel) * Math.Cos(tetta);
        verts[i * 3 + 2] = R * Math.Sin(tetta);
        uhel += phi;
      }
      uhel = phi / 2;

      for (int i = 6; i < 11; i++)
      {
        verts[i * 3] = R * Math.Cos(uhel) * Math.Cos(-tetta);
        verts[i * 3 + 1] = R * Math.Sin(uhel) * Math.Cos(-tetta);
        verts[i * 3 + 2] = R * Math.Sin(-tetta);
        uhel += phi;
      }

      return new List<double>(verts);
    }

    /// <summary>
    /// Holds five triangles around the north pole, five around the south pole and ten in the band
    /// between the two rings, using initIcosaVerts' vertex order.
    /// </summary>
    static private List<int> initIcosaTris()
    {
      int[] tris = {0,1,2,
                    0,2,3,
                    0,3,4,
                    0,4,5,
                    0,5,1,
                    11,7,6,
                    11,8,7,
                    11,9,8,
                    11,10,9,
                    11,6,10,
                    1,6,2,
                    2,7,3,
                    3,8,4,
                    4,9,5,
                    5,10,1,
                    6,7,2,
                    7,8,3,
                    8,9,4,
                    9,10,5,
                    10,6,1};
      return new List<int>(tris);
    }

    /// <summary>
    /// Places an apex at (0,1,0) and three base vertices at y = −sin(π/6) = −0.5 with horizontal
    /// radius cos(π/6), so every vertex has length 1: 0.75 + 0.25.
    /// </summary>
    static private List<double> initTetraVerts()
    {
      List<double> verts = new List<double>();
      double sinTheta = -Math.Sin(Math.PI / 6);
      double cosTheta = Math.Cos(Math.PI / 6);

      verts.Add(-Math.Sin(2 * Math.PI / 3) * cosTheta);
      verts.Add(sinTheta);
      verts.Add(Math.Cos(2 * Math.PI / 3) * cosTheta);

      verts.Add(Math.Sin(2 * Math.PI / 3) * cosTheta);
      verts.Add(sinTheta);
      verts.Add(Math.Cos(2 * Math.PI / 3) * cosTheta);

      verts.Add(0);
      verts.Add(sinTheta);
      verts.Add(cosTheta);

      verts.Add(0);
      verts.Add(1);
      verts.Add(0);

      return verts;
    }

    /// <summary>
    /// Builds four triangles over those four vertices in the same flat layout that splitTriangles
    /// takes.
    /// </summary>
    static private List<int> initTetraTris()
    {
      List<int> tris = new List<int>();
      tris.Add(0); tris.Add(1); tris.Add(2);
      tris.Add(0); tris.Add(2); tris.Add(3);
      tris.Add(2); tris.Add(1); tris.Add(3);
      tris.Add(1); tris.Add(0); tris.Add(3);
      return tris;
    }
  }
}
