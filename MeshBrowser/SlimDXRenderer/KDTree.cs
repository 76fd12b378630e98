/*
 * Spatial index over a Point3D array that stores point indices, not copies of points. The
 * constructor builds a 3-d tree in which each node holds one point and a split axis that cycles X,
 * Y, Z by depth, chosen by a randomized quickselect median; it also records the bounding box.
 * Three queries use the tree: the single nearest point, all points within a radius, and the point
 * nearest a plane that keeps clear of three given points. Searches keep their running best in
 * instance fields, so one instance must not run queries concurrently. The array is held by
 * reference, so changing its entries afterwards invalidates the tree.
 */
using System;
using System.Collections.Generic;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
  public class KDTree
  {
    private Node root;
    private Point3D[] pnts;
    private Point3D minPoint, maxPoint;
    /// <summary>
    /// Running best distance and its square during a nearest search; smDist also holds the best
    /// plane distance during plane queries.
    /// </summary>
    private double smDist, smDistSq;
    /// <summary>
    /// Index of the best point found so far, or -1 while none qualifies.
    /// </summary>
    private int nearest;

    private int checkCount = 0;
    private int skipCount = 0;

    public KDTree(Point3D[] points)
    {
      pnts = points;
      List<int> indices = new List<int>();
      for (int i = 0; i < points.Length; i++) indices.Add(i);
      root = new Node();
      // The root always needs a point, so an empty array throws while the tree is being built.
      addChildren(root, indices, 0, 0);

      maxPoint = new Point3D(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
      minPoint = new Point3D(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
      for (int i = 0; i < pnts.Length; i++)
      {
        if (pnts[i].X < minPoint.X) minPoint.X = pnts[i].X;
        if (pnts[i].X > maxPoint.X) maxPoint.X = pnts[i].X;
        if (pnts[i].Y < minPoint.Y) minPoint.Y = pnts[i].Y;
        if (pnts[i].Y > maxPoint.Y) maxPoint.Y = pnts[i].Y;
        if (pnts[i].Z < minPoint.Z) minPoint.Z = pnts[i].Z;
        if (pnts[i].Z > maxPoint.Z) maxPoint.Z = pnts[i].Z;
      }
    }

    /// <summary>
    /// The fixed seed makes pivot choices, and so the tree shape, repeat for the same input.
    /// </summary>
    Random rnd = new Random(0);


    /// <summary>
    /// Radius query: fills indices and dist with every point strictly closer than maxdist, where
    /// dist[k] belongs to indices[k]. The order follows the tree traversal and is not sorted. Both
    /// lists are cleared first.
    /// </summary>
    public void findNearest(Point3D p, List<double> dist, List<int> indices, double maxdist)
    {
      indices.Clear();
      dist.Clear();
      checkSubtree(root, indices, dist, maxdist * maxdist, maxdist, p);
    }

    Point3D A, B, C;
    double minDist;

    /// <summary>
    /// Returns the index of the point with the smallest |n·p + d| among points whose squared
    /// distance to A, B and C is at least minDist, or -1 if none qualifies. minDist is therefore a
    /// squared threshold: 0.25 excludes points within 0.5 of a corner.
    /// </summary>
    public int findNearestToPlane(Point3D n, double d, Point3D A, Point3D B, Point3D C, double minDist)
    {
      this.A = A;
      this.B = B;
      this.C = C;
      this.minDist = minDist;
      smDist = double.MaxValue;
      nearest = -1;
      checkSubTreePlane(n, d, minPoint, maxPoint, root);
      return nearest;
    }

    private void checkSubTreePlane(Point3D n, double d, Point3D min, Point3D max, Node node)
    {
      if (node == null) return;

      // PPlus and PMinus are the box corners where n·x + d is largest and smallest: on each axis
      // PPlus takes the max coordinate if that normal component is positive. For example, n =
      // (1,0,0) over x in [2,5] gives PPlus.X = 5 and PMinus.X = 2.
      Point3D PPlus = new Point3D();
      Point3D PMinus = new Point3D();
      if (n.X > 0)
      {
        PPlus.X = max.X;
        PMinus.X = min.X;
      }
      else
      {
        PPlus.X = min.X;
        PMinus.X = max.X;
      }

      if (n.Y > 0)
      {
        PPlus.Y = max.Y;
        PMinus.Y = min.Y;
      }
      else
      {
        PPlus.Y = min.Y;
        PMinus.Y = max.Y;
      }

      if (n.Z > 0)
      {
        PPlus.Z = max.Z;
        PMinus.Z = min.Z;
      }
      else
      {
        PPlus.Z = min.Z;
        PMinus.Z = max.Z;
      }

      double fPPlus = n.DotProduct(PPlus) + d;
      double fPMinus = n.DotProduct(PMinus) + d;
      // A box is searched only if the plane cuts it (the corner values have opposite signs) or if
      // one extreme corner is closer than the best so far. Otherwise every point in it is at least
      // as far as the nearer corner.
      if (((fPPlus * fPMinus) < 0) || (Math.Abs(fPPlus) < smDist) || (Math.Abs(fPMinus) < smDist))
      {
        double absDist = Math.Abs(n.DotProduct(pnts[node.point]) + d);
        if (absDist < smDist)
        {
          // A point too close to A, B or C is skipped without lowering smDist.
          if (checkPoint(pnts[node.point]))
          {
            smDist = absDist;
            nearest = node.point;
          }
        }
        // The left child's box ends, and the right child's box starts, at the node point's
        // coordinate on the split axis.
        Point3D maxtmp = max;
        maxtmp[node.axis] = pnts[node.point][node.axis];
        checkSubTreePlane(n, d, min, maxtmp, node.left);
        Point3D mintmp = min;
        mintmp[node.axis] = pnts[node.point][node.axis];
        checkSubTreePlane(n, d, mintmp, max, node.right);
        checkCount++;
      }
      else
        skipCount++;
    }

    /// <summary>
    /// True only when p's squared distance to each of A, B and C is at least minDist.
    /// </summary>
    private bool checkPoint(Point3D p)
    {
      if (p.SquareDistanceTo(A) < minDist) return false;
      if (p.SquareDistanceTo(B) < minDist) return false;
      if (p.SquareDistanceTo(C) < minDist) return false;
      return true;
    }

    /// <summary>
    /// d is the signed offset of the query from the node's split coordinate. The side containing p
    /// is searched first, and the other side only when |d| &lt; maxdist, since any point across the
    /// split is at least |d| away. With maxdist 1 and d = 0.5, both sides are searched.
    /// </summary>
    private void checkSubtree(Node n, List<int> indices, List<double> dist, 
      double maxdistsq,double maxdist, Point3D p)
    {
      if (n == null) return;
      double curdistsq = p.SquareDistanceTo(pnts[n.point]);
      double d = p[n.axis] - pnts[n.point][n.axis];
      // The comparison is strict, so a point exactly at maxdist is left out.
      if (curdistsq < maxdistsq)
      {
        indices.Add(n.point);
        dist.Add(Math.Sqrt(curdistsq));
      }
      if (d > 0)
      {
        checkSubtree(n.right, indices, dist, maxdistsq, maxdist, p);
        if (d < maxdist)
          checkSubtree(n.left, indices, dist, maxdistsq, maxdist, p);
      }
      else
      {
        checkSubtree(n.left, indices, dist, maxdistsq, maxdist, p);
        if (-d < maxdist)
          checkSubtree(n.right, indices, dist, maxdistsq, maxdist, p);
      }
    }

    /// <summary>
    /// Starts at the X-level method because the root splits on axis 0. Since the root always passes
    /// the first check against MaxValue, a finite query gets a real index, and dist receives the
    /// plain (not squared) distance.
    /// </summary>
    public int findNearest(Point3D p, out double dist)
    {
      smDist = double.MaxValue;
      smDistSq = double.MaxValue;
      nearest = -1;
      searchSubtreeX(root, p);
      dist = smDist;
      return nearest;
    }

    /// <summary>
    /// Same search as the axis-specific variants, but reads the split axis from each node.
    /// </summary>
    private void searchSubtree(Node n, Point3D p)
    {
      Point3D loc = pnts[n.point];
      if (p[n.axis] < loc[n.axis])
      {
        // The node's own point is measured only if its gap along the axis is below the best
        // distance, since the full distance cannot be smaller than that gap.
        if (loc[n.axis] - p[n.axis] < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDistSq = dist;
            // Both forms are kept: the square avoids a root in every comparison, while the plain
            // value is compared with axis gaps.
            smDist = Math.Sqrt(dist);
            nearest = n.point;
          }
        }
        {
          if (n.left != null) searchSubtree(n.left, p);
          if ((n.right != null))
          {
            double diff = loc[n.axis] - p[n.axis];
            if (diff < smDist)
            {
              searchSubtree(n.right, p);
            }
          }
        }

      }
      else
      {
        if (p[n.axis] - loc[n.axis] < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDist = Math.Sqrt(dist);
            smDistSq = dist;
            nearest = n.point;
          }
        }
        {
          if (n.right != null) searchSubtree(n.right, p);
          if ((n.left != null))
          {
            double diff = p[n.axis] - loc[n.axis];
            if (diff < smDist)
              searchSubtree(n.left, p); //search left subtree
          }
        }
      }
    }

    /// <summary>
    /// Compares on X and hands the children to the Y level, which hands on to Z and then back to X.
    /// This fixed cycle relies on addChildren assigning axis (depth mod 3).
    /// </summary>
    private void searchSubtreeX(Node n, Point3D p)
    {
      Point3D loc = pnts[n.point];
      if (p.X < loc.X)
      {
        if (loc.X - p.X < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDistSq = dist;
            smDist = Math.Sqrt(dist);
            nearest = n.point;
          }
        }
        {
          if (n.left != null) searchSubtreeY(n.left, p);
          if ((n.right != null))
          {
            // The far child is searched only when the splitting plane is closer than the best
            // distance found so far.
            double diff = loc.X - p.X;
            if (diff < smDist)
              searchSubtreeY(n.right, p); 
          }
        }
      }
      else
      {
        if (p.X - loc.X < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDist = Math.Sqrt(dist);
            smDistSq = dist;
            nearest = n.point;
          }
        }
        {
          if (n.right != null) searchSubtreeY(n.right, p);
          if ((n.left != null))
          {
            double diff = p.X - loc.X;
            if (diff < smDist)
              searchSubtreeY(n.left, p);
          }
        }
      }
    }

    private void searchSubtreeY(Node n, Point3D p)
    {
      Point3D loc = pnts[n.point];
      if (p.Y < loc.Y)
      {
        if (loc.Y - p.Y < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDistSq = dist;
            smDist = Math.Sqrt(dist);
            nearest = n.point;
          }
        }
        {
          if (n.left != null) searchSubtreeZ(n.left, p);
          if ((n.right != null))
          {
            double diff = loc.Y - p.Y;
            if (diff < smDist)
              searchSubtreeZ(n.right, p);
          }
        }
      }
      else
      {
        if (p.Y - loc.Y < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDist = Math.Sqrt(dist);
            smDistSq = dist;
            nearest = n.point;
          }
        }
        {
          if (n.right != null) searchSubtreeZ(n.right, p);
          if ((n.left != null))
          {
            double diff = p.Y - loc.Y;
            if (diff < smDist)
              searchSubtreeZ(n.left, p); 
          }          
        }

      }
    }

    private void searchSubtreeZ(Node n, Point3D p)
    {
      Point3D loc = pnts[n.point];
      if (p.Z < loc.Z)
      {
        if (loc.Z - p.Z < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDistSq = dist;
            smDist = Math.Sqrt(dist);
            nearest = n.point;
          }
        }
        {
          if (n.left != null) searchSubtreeX(n.left, p);
          if ((n.right != null))
          {
            double diff = loc.Z - p.Z;
            if (diff < smDist)
              searchSubtreeX(n.right, p); 
          }
        }

      }
      else
      {
        if (p.Z - loc.Z < smDist)
        {
          double dist = p.SquareDistanceTo(loc);
          if (dist < smDistSq)
          {
            smDist = Math.Sqrt(dist);
            smDistSq = dist;
            nearest = n.point;
          }
        }
        {
          if (n.right != null) searchSubtreeX(n.right, p);
          if ((n.left != null))
          {
            double diff = p.Z - loc.Z;
            if (diff < smDist)
              searchSubtreeX(n.left, p); 
          }
        }

      }
    }

    /// <summary>
    /// The node takes the median point on the given axis. After findMedian has reordered the list,
    /// positions below list.Count/2 go to the left child and the rest to the right, and the axis
    /// advances by one per level. Children are created only for non-empty lists, so leaves have
    /// null links.
    /// </summary>
    private void addChildren(Node n, List<int> list, int axis, int depth)
    {
      n.axis = axis;
      if (list.Count == 1)
      {
        n.point = list[0];
      }
      else
      {
        int medIndex = median(list, axis);
        n.point = list[medIndex];

        List<int> lft = new List<int>();
        List<int> rgt = new List<int>();
        // The median's own position is skipped so its point is not stored twice.
        for (int i = 0; i < list.Count / 2; i++)
          if (i != medIndex)
            lft.Add(list[i]);
        for (int i = list.Count / 2; i < list.Count; i++)
          if (i != medIndex)

            rgt.Add(list[i]);
        if (lft.Count > 0)
        {
          n.left = new Node();
          addChildren(n.left, lft, (axis + 1) % 3, depth + 1);
        }
        if (rgt.Count > 0)
        {
          n.right = new Node();
          addChildren(n.right, rgt, (axis + 1) % 3, depth + 1);
        }
      }
    }

    /// <summary>
    /// Reorders the list in place and returns a position in it; addChildren uses that position as
    /// the node point and splits the rest around list.Count/2.
    /// </summary>
    public int median(List<int> points, int axis)
    {
      return findMedian(points, 0, points.Count - 1, axis, 0);
    }

    /// <summary>
    /// Randomized quickselect that narrows [min,max] toward position points.Count/2 of the whole
    /// list, not the middle of the current range. px stops at values not below the pivot and py at
    /// values below it, and the pair is swapped until they cross. The recursion then continues on
    /// the side holding that middle position.
    /// </summary>
    private int findMedian(List<int> points, int min, int max, int axis, int depth)
    {
      // Past a recursion depth of 35, a range whose coordinates are all equal returns min, since
      // partitioning such a range makes no progress.
      if (depth > 35)
      {
        bool allEq = true;
        for (int i = min + 1; i <= max; i++)
          if (pnts[points[i]][axis] != pnts[points[min]][axis]) allEq = false;
        if (allEq) return min;
      }

      if (min == max) return min;
      // For a two-element range, the pair is put in order and the middle position of the whole
      // list is returned.
      if (min == max - 1)
      {
        if (pnts[points[min]][axis] > pnts[points[max]][axis])
        {
          int tmp = points[min];
          points[min] = points[max];
          points[max] = tmp;
        }
        return points.Count / 2;
      }

      int ri = min + rnd.Next(max - min + 1);
      double pivot = pnts[points[ri]][axis];
      int px = min;
      int py = max;
      while (px < py)
      {
        while (pnts[points[px]][axis] < pivot) px++;
        while (pnts[points[py]][axis] >= pivot)
        {
          py--;
          // Stops py at -1 when every remaining value is at least the pivot, so the list is never
          // indexed at -1.
          if (py < 0) break;
        }
        if (px < py)
        {
          int tmp = points[px];
          points[px] = points[py];
          points[py] = tmp;
        }
      }
      if (py < points.Count / 2)
        return findMedian(points, px, max, axis, depth + 1);
      else
        return findMedian(points, min, py, axis, depth + 1);
    }

    /// <summary>
    /// A tree node: child links, an index into pnts and the split axis 0, 1 or 2, matching the X,
    /// Y, Z cycle of the search methods.
    /// </summary>
    private class Node
    {
      public Node left, right;
      public int point;
      public int axis;
    }
  }
}
