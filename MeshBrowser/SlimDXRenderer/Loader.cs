/*
 * Chooses a loader by file extension (.obj/.OBJ, .off/.OFF, anything else to MeshLoader) and
 * rejects meshes with no points or no triangles. On any exception it shows a message box and
 * returns GeoidSource's radius-10 sphere at the origin, so callers always receive a mesh.
 * Mixed-case extensions such as .Obj fall through to MeshLoader.
 */
using System;
using Framework;
using System.Windows;
using System.IO;

namespace MeshBrowser.SlimDXRenderer
{
  /// <summary>
  /// Class responsible for loading files with 3D models (obj, off and the formats handled by MeshLoader)
  /// </summary>
  public class Loader
  {
    /// <summary>
    /// The core of the function. Detects the file type, and calls the corresponding method
    /// </summary>
    /// <param name="fn">Name of the file to load</param>
    /// <param name="pi">The delegate that is called to inform the user interface about loading progress</param>
    /// <returns>The mesh that is finally drawn onto the screen</returns>

    public TriangleMesh Load(string fn, ProgressInfo pi)
    {
      try
      {
        // Makes the executable's folder the current directory, so a relative fn resolves against
        // that folder.
        Directory.SetCurrentDirectory(System.Windows.Forms.Application.ExecutablePath.Substring(0, System.Windows.Forms.Application.ExecutablePath.LastIndexOf("\\")));
        TriangleMesh mesh = null;
        if (fn.EndsWith(".obj") || fn.EndsWith(".OBJ"))
        {
          ObjLoader objLoader = new ObjLoader();
          objLoader.FlipNormals = true;
          mesh = objLoader.Execute(fn);
        }
        else if (fn.EndsWith(".off") || fn.EndsWith(".OFF"))
        {
          OFFLoader offLoader = new OFFLoader();
          mesh = offLoader.Execute(fn, pi);
        }
        else
        {
          MeshLoader meshLoader = new MeshLoader();
          meshLoader.FileName = fn;
          meshLoader.Progress = pi;
          meshLoader.Execute();
          mesh = meshLoader.Mesh;
        }
        // A null mesh also throws here, which leads to the same fallback sphere.
        if (mesh.Points.Length == 0) throw new Exception();
        if (mesh.Triangles.Length == 0) throw new Exception();
        return mesh;
      }
      catch (Exception)
      {
        System.Windows.Forms.MessageBox.Show("Unable to load file " + fn + ", please contact support@meshbrowser.example to resolve te issue.");
        GeoidSource gs = new GeoidSource();
        gs.Execute(10, new Point3D(0, 0, 0));
        return gs.result;
      }
    }
  }
}
