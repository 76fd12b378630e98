/*
 * Chooses a reader from the file extension and turns its DataSet into a TriangleMesh. Setting
 * FileName only records the path and a byte type code (tri 1, stl 2, ply 3, cmx 4, wrl 5,
 * otherwise 0); nothing is read yet. Execute checks that the file exists, dispatches through
 * ReadFile to the format's reader and converts the result. FileName, and Progress where used, must
 * be set before Execute. newFileSelected turns repeated Execute calls into no-ops until a new
 * FileName is set.
 */
using System;
using Framework;
using System.IO;

namespace MeshBrowser.SlimDXRenderer
{
  /// <summary>
  /// Class designed to support reading various types of files
  /// </summary>
  public class MeshLoader
  {
    //  Input file format and name
    internal byte typeOfFile = 0; internal string nameOfFile = null;

    /// <summary>
    /// Passed only to the tri, binary STL and PLY readers.
    /// </summary>
    private ProgressInfo progress;

    public ProgressInfo Progress
    {
      get { return progress; }
      set { progress = value; }
    }

    //  Switch that ensures we don't try to load the file twice
    internal bool newFileSelected = true;

    //  The file interface will store internal mesh format in this variable
    private DataSet dataSet = null;
    private TriangleMesh mesh = null;

    /// <summary>
    /// Sets the input file to given path and determines its format - the file is not read yet
    /// </summary>
    public string FileName
    {
      get { return nameOfFile; }
      set
      {
        // Only prints a warning and still stores the path; a missing file is caught again in
        // Execute.
        if (!File.Exists(value))
        {
          Console.WriteLine("Invalid file name!");
        }

        byte type;

        // Lowercasing makes ".STL" match as well. A null value fails File.Exists and then throws a
        // NullReferenceException here.
        if ((type = tellFileType(value.ToLower())) == 0)
        {
          Console.WriteLine("Unknown file format!");
        }

        nameOfFile = value;
        typeOfFile = type;

        newFileSelected = true;
      }
    }

    public TriangleMesh Mesh
    {
      get { return mesh; }
      set { mesh = value; }
    }

    /// <summary>
    /// Tries to read the input file name chosen by the format guesser
    /// </summary>

    public void Execute()
    {
      // With type 0 nothing happens and Mesh keeps its previous value, which is null for a new
      // instance.
      if (newFileSelected && typeOfFile != 0)
      {
        // Cleared before reading, so a reader that throws is not retried by a second Execute; only
        // the not-found branch restores the flag.
        newFileSelected = false;

        try
        {
          if (!File.Exists(nameOfFile))
          {
            throw new FileNotFoundException();
          }

          int startTime = Environment.TickCount;
          ReadFile();
          int stopTime = Environment.TickCount;

          Console.WriteLine("File loaded in {0} ms", stopTime - startTime);
        }
        catch (FileNotFoundException)
        {
          newFileSelected = true;
          // A missing file becomes a plain Exception; exceptions from the readers propagate
          // unchanged and skip the conversion below.
          throw new Exception("Input file not found.");
        }

        mesh = dataSet.GetMesh();
      }
    }

    /// <summary>
    /// Appends an Output_file element to config with the path and the numeric type code as
    /// attributes.
    /// </summary>
    public void WriteConfig(System.Xml.XmlElement config)
    {
      System.Xml.XmlElement xmlOutput = config.OwnerDocument.CreateElement("Output_file");
      xmlOutput.SetAttribute("path", nameOfFile);
      xmlOutput.SetAttribute("type", typeOfFile.ToString());
      config.AppendChild(xmlOutput);
    }

    //  Determines the file format based on the file name (0 = unknown)
    private byte tellFileType(string path)
    {
      if (path.EndsWith(".tri"))
      {
        return 1;
      }
      else if (path.EndsWith(".stl"))
      {
        return 2;
      }
      else if (path.EndsWith(".ply"))
      {
        return 3;
      }
      else if (path.EndsWith(".cmx"))
      {
        return 4;
      }
      else if (path.EndsWith(".wrl"))
      {
        return 5;
      }
      else
      {
        return 0;
      }
    }

    //  Switching function to call the corresponding method based on the input file type
    private void ReadFile()
    {
      // Type 0 never reaches this switch from Execute; the default branch leaves dataSet
      // unchanged.
      switch (typeOfFile)
      {
        case 1:
          ReadTriFile();
          break;
        case 2:
          ReadStlFile();
          break;
        case 3:
          ReadPlyFile();
          break;
        case 4:
          ReadCmxFile();
          break;
        case 5:
          ReadWrlFile();
          break;
        default:
          break;
      }
    }

    //  When we finally know we are reading Spirit VP file, we will initialize the reading class
    private void ReadTriFile()
    {
      ReaderTri reader = new ReaderTri();
      dataSet = reader.ReadFile(nameOfFile, progress);
    }

    private void ReadWrlFile()
    {
      ReaderWrl reader = new ReaderWrl();
      dataSet = reader.ReadFile(nameOfFile);
    }

    private void ReadStlFile()
    {
      // The first line decides only between the ASCII and binary readers, which open the file
      // again by name. An empty file gives null from ReadLine and throws on ToLower. A binary
      // header may begin with "solid" too, so such a file of 84 bytes plus 50 per facet counted
      // at byte 80 goes to the binary reader.
      using (StreamReader inputFile = new StreamReader(nameOfFile))
      {
        //  Determine the type of file - first line of the file wil tell us
        String firstLine = inputFile.ReadLine().ToLower();
        long length = inputFile.BaseStream.Length;
        inputFile.BaseStream.Position = 80;
        if (firstLine.StartsWith("solid") && (length < 84 || length != 84 + 50L * new BinaryReader(inputFile.BaseStream).ReadUInt32()))
        {
          ReadAsciiStlFile();
        }
        else
        {
          ReadBinStlFile();
        }
      }
    }

    //  Initialize the reader of STL ASCII files
    private void ReadAsciiStlFile()
    {
      ReaderStl reader = new ReaderStl();
      dataSet = reader.ReadFile(nameOfFile);
    }

    //  If we find out that we are reading binary STL file, we will at last know how to read it
    private void ReadBinStlFile()
    {
      ReaderBinStl reader = new ReaderBinStl();
      dataSet = reader.ReadFile(nameOfFile, progress);
    }

    //  Here we will do the same thing as above but for Ply files
    private void ReadPlyFile()
    {
      ReaderPly reader = new ReaderPly();
      dataSet = reader.ReadFile(nameOfFile, progress);
    }

    //  And here as well
    private void ReadCmxFile()
    {
      ReaderCmx reader = new ReaderCmx();
      dataSet = reader.ReadFile(nameOfFile);
    }

  }
}
