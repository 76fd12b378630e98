/*
 * Reads ASCII OFF files: an "OFF" header, a line of counts, one line per vertex with three
 * coordinates, then one line per face that must be "3 i0 i1 i2". Numbers are parsed with the en-US
 * culture, so a decimal point is read correctly whatever the system locale. Any malformed count,
 * coordinate or index throws an Exception. Progress runs from 0 to 0.5 over vertices and from 0.5
 * to 1 over faces. Execute is the entry point and returns _res.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
  /// <summary>
  /// Receives the fraction of loading done, from 0 to 1.
  /// </summary>
  public delegate void ProgressInfo(double progress);

  public class OFFLoader
  {
    private string _filename = "";
    private bool _reload = false;

    public TriangleMesh _res;

    public string FileName
    {
      get { return _filename; }
      set { _filename = value; }
    }
    public bool Reload
    {
      get { return _reload; }
      set { _reload = value; }
    }

    /// <summary>
    /// Skips blank lines and '#' comment lines. At end of file ReadLine returns null and Trim
    /// throws, so a truncated file fails here.
    /// </summary>
    private string ReadLine(StreamReader sr)
    {
      string tmp;
      do
      {
        tmp = sr.ReadLine().Trim();
      } while ((tmp.Length == 0) || (tmp[0] == '#'));
      return tmp;
    }

    /// <summary>
    /// Loads the OFF file
    /// </summary>
    private void LoadFile(string fileName, ProgressInfo progress)
    {

      _filename = fileName;

      // check file existence
      if (!File.Exists(_filename))
      {
        throw new Exception("File " + _filename + " does not exist.");
      }

      StreamReader sr;
      string line;
      string[] tmpArr;
      int numVerts, numTris;

      System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.GetCultureInfo("en-US");

      // Read at once, so the file is closed again whether it loads or a format error is thrown.
      sr = new StreamReader(new MemoryStream(File.ReadAllBytes(_filename)));
      line = ReadLine(sr);
      // The trimmed line must be exactly "OFF"; a header with counts on the same line is rejected.
      if (!line.Equals(@"OFF")) throw new Exception("Not an OFF file.");
      line = ReadLine(sr);
      // Splits on single spaces without removing empty entries, so the counts must be separated by
      // one space. Any third count is ignored.
      tmpArr = line.Split(new char[] { ' ' });
      if (tmpArr.Length < 2) throw new Exception("Wrong file format.");

      numVerts = int.Parse(tmpArr[0].Trim(), ci);
      numTris = int.Parse(tmpArr[1].Trim(), ci);
      if (numVerts < 0 || numTris < 0) throw new Exception("Wrong file format.");
      // Each vertex and face needs at least one byte, so counts that add up beyond the file length
      // are rejected before the arrays are allocated.
      if ((long)numVerts + (long)numTris > sr.BaseStream.Length) throw new Exception("Wrong file format.");

      _res = new TriangleMesh();

      Point3D[] vertices = new Point3D[numVerts];
      Triangle[] tris = new Triangle[numTris];

      for (int i = 0; i < numVerts; i++)
      {
        //Provides new reading method supporting input vertices separated by space (Not only Marching Cube Algorithm, but many other online converters create OFF files in this way)
        //Also supports multiple spaces and trims new line characters - some files (ball.off, for example), even contain space and new line at the end of the line!
        line = ReadLine(sr);
        tmpArr = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (tmpArr.Length < 3) throw new Exception("Wrong file format.");
        vertices[i] = new Point3D(double.Parse(tmpArr[0].Trim(), ci), double.Parse(tmpArr[1].Trim(), ci), double.Parse(tmpArr[2].Trim(), ci));
        // Reports every 10000 vertices as i/numVerts/2; with 40000 vertices, i = 20000 reports
        // 0.25. The call at i = 0 requires a non-null progress delegate.
        if (i % 10000 == 0)
          progress((double)i / (double)numVerts/2.0);
      }

      //Perform similiar operation as for the vertices. New reading method supports redundant spaces, as well as new line characters
      for (int i = 0; i < numTris; i++)
      {
        line = ReadLine(sr); tmpArr = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int cellType = int.Parse(tmpArr[0], ci);
        // The first token is the face's vertex count; any quad or polygon aborts the whole load.
        if (cellType != 3) throw new Exception("Cells other than triangles are currently not supported.");
        if (tmpArr.Length < 4) throw new Exception("Wrong file format.");
        int i0 = int.Parse(tmpArr[1].Trim(), ci);
        int i1 = int.Parse(tmpArr[2].Trim(), ci);
        int i2 = int.Parse(tmpArr[3].Trim(), ci);
        // Indices are zero-based and must be below numVerts.
        if (i0 < 0 || i0 >= numVerts || i1 < 0 || i1 >= numVerts || i2 < 0 || i2 >= numVerts)
          throw new Exception("Wrong file format.");
        tris[i] = new Triangle(i0, i1, i2);
        if (i % 10000 == 0) progress(0.5 + (double)i / (double)numTris / 2.0);
      }

      // Only points and triangles are assigned; no normals are set here.
      _res.Points = vertices;
      _res.Triangles = tris;
    }

    /// <summary>
    /// Each call reads the file again and replaces both _res and FileName.
    /// </summary>
    public TriangleMesh Execute(string fn, ProgressInfo pi)
    {
      LoadFile(fn, pi);
      return _res;
    }
  }
}
