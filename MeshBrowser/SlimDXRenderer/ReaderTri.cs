/*
 * Reads a sectioned TRI text file into a DataSet. ReadFile first scans for two header lines
 * carrying the triangle and vertex counts and allocates the DataSet from them. It then dispatches
 * on bracketed section titles to readers that each consume lines until they have the count for
 * their section. Vertices, triangles and vertex normals are stored; triangle normals and
 * neighbours are parsed and checked but not kept. The counts, dataSet and actualLine are shared
 * fields, so sections are read only after the header counts are known.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Globalization;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
    /// <summary>
    /// Class is used for reading TRI triangular mesh file format.
    /// </summary>
    public class ReaderTri
    {
        /// <summary>
        /// Number of cells.
        /// </summary>
        private int numberOfCells = 0;
        /// <summary>
        /// Number of vertices.
        /// </summary>
        private int numberOfVertices = 0;
        /// <summary>
        /// DataSet is used for storing imported data.
        /// </summary>
        private DataSet dataSet;
        /// <summary>
        /// Is used to determine or describe current line from the input file, so user
        /// can find and repair probable error in this file.
        /// </summary>
        private int actualLine = 0;
        /// <summary>
        /// Message of the error found in the input file.
        /// </summary>
        private string exception = null;

        /// <summary>
        /// Called by the vertex and triangle readers with the fraction of the file read so far.
        /// </summary>
        private ProgressInfo progress;

        /// <summary>
        /// Reads data from TriFile and store them in returned dataset.
        /// </summary>
        /// <param name="fileName">Input file name.</param>
        /// <returns>Dataset with data from input file.</returns>
        public DataSet ReadFile(string fileName, ProgressInfo progress)
        {
            this.progress = progress;
            // A reader used again counts lines and keeps messages for the new file only.
            actualLine = 0;
            exception = null;
            StreamReader streamReader = new StreamReader(fileName);
            string line = null;

            // One bit for each count still missing, 0x02 for triangles and 0x01 for vertices. Each
            // count line clears its own bit, so a repeated line leaves the other bit set; the
            // header scan stops when both are cleared.
            byte ok = 0x03;
            try
            {
                // Reads file header from the begining.
                while ((line = streamReader.ReadLine()) != null)
                {
                    actualLine++;
                    line = line.Trim();
                    line = line.ToUpper();
                    // The line is trimmed first, and IndexOf > 0 requires the phrase after the
                    // first column. "# NUMBER OF TRIANGLES: 12" is counted, while "NUMBER OF
                    // TRIANGLES: 12" at column 0 is not. IntNumber then reads the last token, 12.
                    if (line.IndexOf("NUMBER OF TRI") > 0)
                    {
                        numberOfCells = IntNumber(line);
                        ok &= 0x01;
                    }
                    else if (line.IndexOf("NUMBER OF VER") > 0)
                    {
                        numberOfVertices = IntNumber(line);
                        ok &= 0x02;
                    }
                    if (ok == 0)
                    {
                        // Counts above the file's byte length cannot fit in the file, so they are
                        // rejected before the DataSet is allocated.
                        if (numberOfVertices < 0 || numberOfCells < 0 ||
                            numberOfVertices > streamReader.BaseStream.Length ||
                            numberOfCells > streamReader.BaseStream.Length)
                        {
                            exception = "Invalid file format - number of triangles and/or number of vertices is out of range.";
                            throw new Exception("Invalid file format - number of triangles and/or number of vertices is out of range.");
                        }
                        dataSet = new DataSet(numberOfVertices, numberOfCells, 0);
                        break;
                    }
                }
                if (ok != 0)
                {
                    exception = "Invalid file format - can't find number of triangles and/or number of vertices.";
                    throw new Exception("Invalid file format - can't find number of triangles and/or number of vertices.");
                }

                // Section titles are matched after trimming and upper-casing, and other lines
                // between sections are skipped. Each section reader stops right after its last
                // item, so this loop then finds the next title.
                while ((line = streamReader.ReadLine()) != null)
                {
                    actualLine++;
                    line = line.Trim();
                    line = line.ToUpper();
                    if (line == "[VERTICES]")
                    {
                        ReadVertices(ref streamReader);
                        continue;
                    }
                    if (line == "[TRIANGLES]")
                    {
                        ReadTriangles(ref streamReader);
                        continue;
                    }
                    if (line == "[TRIANGLES' NORMALS]")
                    {
                        ReadTrianglesNormals(ref streamReader);
                        continue;
                    }
                    if (line == "[VERTICES' NORMALS]")
                    {
                        ReadVerticesNormals(ref streamReader);
                        continue;
                    }
                    if (line == "[TRIANGLES' NEIGHBOURS]")
                    {
                        ReadTrianglesNeighbours(ref streamReader);
                        continue;
                    }
                }
                
            }
            catch (Exception)
            {
                // A message stored by one of the checks takes priority. Anything else, such as a
                // parse failure, is reported against actualLine.
                streamReader.Close();
                if (exception == null)
                {
                    throw new Exception("Error in input file on line " + actualLine + ".");
                }
                else
                {
                    throw new Exception(exception);
                }
            }
            // Closes input stream.
            streamReader.Close();
            return dataSet;
        }

        /// <summary>
        /// Returns int value from input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Int value.</returns>
        private int IntNumber(string line)
        {
            // Splits on space, colon and tab and parses the last token, so "NUMBER OF VERTICES: 8"
            // gives 8.
            string[] p = line.Split(" :\t".ToCharArray());
            return int.Parse(p[(p.Length - 1)]);
        }

        /// <summary>
        /// Retruns 3D point from input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>3D point.</returns>
        private Point3D ReadPoint3D(string line)
        {
            // Non-empty tokens are packed forward and the last three are parsed, so a line may
            // begin with an index or label. Example: "0: 1.5 2 3" gives (1.5, 2, 3).
            int j = 0;
            System.Globalization.NumberFormatInfo numbInfo = new System.Globalization.NumberFormatInfo();
            numbInfo.CurrencyDecimalSeparator = ".";
            string[] p = line.Split(" :\t".ToCharArray());
            for (int i = 0; i < p.Length; i++)
                if (p[i].Trim() != "")
                {
                    p[j++] = p[i];
                }
            return new Point3D(double.Parse(p[j - 3], numbInfo),
                double.Parse(p[j - 2], numbInfo),
                double.Parse(p[j - 1], numbInfo));
        }

        /// <summary>
        /// Retruns 3D vector fromat input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>3D vector.</returns>
        private Point3D ReadNormal3D(string line)
        {
            int j = 0;
            System.Globalization.NumberFormatInfo numbInfo = new System.Globalization.NumberFormatInfo();
            numbInfo.CurrencyDecimalSeparator = ".";
            string[] p = line.Split(" :\t".ToCharArray());
            for (int i = 0; i < p.Length; i++)
                if (p[i].Trim() != "")
                {
                    p[j++] = p[i];
                }
            return new Point3D(double.Parse(p[j - 3], numbInfo),
                double.Parse(p[j - 2], numbInfo),
                double.Parse(p[j - 1], numbInfo));
        }

        /// <summary>
        /// Returns triangle neighbors from input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Array of neighbors.</returns>
        private int[] ReadTriangleNeighbor(string line)
        {
            // Takes the last three tokens as integers, so a leading triangle number is skipped.
            // Example: "4 1 7 9" gives {1, 7, 9}.
            int j = 0;
            string[] p = line.Split(" :\t".ToCharArray());
            for (int i = 0; i < p.Length; i++)
                if (p[i].Trim() != "")
                {
                    p[j++] = p[i];
                }
            return new int[]{int.Parse(p[j-3]),
                int.Parse(p[j-2]),
                int.Parse(p[j-1])};
        }

        /// <summary>
        /// Returns triangle from input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Triangle from input line.</returns>
        private Triangle ReadTriangle(string line)
        {
            // Takes the last three tokens as corner indices, so "5 0 1 2" gives the triangle (0,
            // 1, 2).
            int j = 0;
            string[] p = line.Split(" :\t".ToCharArray());
            for (int i = 0; i < p.Length; i++)
                if (p[i].Trim() != "")
                {
                    p[j++] = p[i];
                }
            return new Triangle(int.Parse(p[j - 3]), int.Parse(p[j - 2]), int.Parse(p[j - 1]));
        }

        /// <summary>
        /// Read vertices coordinates until the expected number of vertices or End of File.
        /// </summary>
        /// <param name="streamReader">Input file (with pointer on next line).</param>
        private void ReadVertices(ref StreamReader streamReader)
        {
            String line;
            Point3D vertex;
            int actualNumberOfVertices = 0;
            // Blank lines are skipped and do not count. Reading stops once numberOfVertices points
            // are stored, and end of file ends it early without an error.
            while ((line = streamReader.ReadLine()) != null)
            {
                actualLine++;
                line = line.Trim();
                if(line != "")
                {
                    vertex = ReadPoint3D(line);
                    dataSet.AddVertex(actualNumberOfVertices, vertex);
                    if (++actualNumberOfVertices == numberOfVertices)
                    {
                        return;
                    }
                    if (actualLine % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
        }

        /// <summary>
        /// Read faces vertices indexes until the expected number of faces or End of File.
        /// </summary>
        /// <param name="streamReader">Input file (with pointer on next line).</param>
        private void ReadTriangles(ref StreamReader streamReader)
        {
            String line;
            Triangle cell;
            int actualNumberOfCells = 0;
            while ((line = streamReader.ReadLine()) != null)
            {
                actualLine++;
                line = line.Trim();
                if(line != "")
                {
                    cell = ReadTriangle(line);
                    // Every corner index must lie in 0..numberOfVertices-1, and a triangle is
                    // rejected before it is stored.
                    if ((cell.V1 < 0) || (cell.V1 >= numberOfVertices) ||
                        (cell.V2 < 0) || (cell.V2 >= numberOfVertices) ||
                        (cell.V3 < 0) || (cell.V3 >= numberOfVertices))
                    {
                        exception = "Error in input file on line " + actualLine + " - index is greater then number of vertices.";
                        throw new Exception("Error in input file on line " + actualLine + " - index is greater then number of vertices.");
                    }
                    dataSet.AddTriangle(actualNumberOfCells, cell);
                    if (++actualNumberOfCells == numberOfCells)
                    {
                        return;
                    }
                    if (actualLine % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
        }

        /// <summary>
        /// Read normals of all triangles.
        /// </summary>
        /// <param name="streamReader">Input file (with pointer on next line).</param>
        private void ReadTrianglesNormals(ref StreamReader streamReader)
        {
            String line;
            Point3D normalVector;
            int actualNumberOfNormalVectors = 0;
            while ((line = streamReader.ReadLine()) != null)
            {
                actualLine++;
                line = line.Trim();
                if(line != "")
                {
                    // Parsing the vector checks the line's format, but the value is not kept.
                    normalVector = ReadNormal3D(line);
                    if (++actualNumberOfNormalVectors == numberOfCells)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Read normals of all vertices.
        /// </summary>
        /// <param name="streamReader">Input file (with pointer on next line).</param>
        private void ReadVerticesNormals(ref StreamReader streamReader)
        {
            String line;
            Point3D normalVector;
            int actualNumberOfNormalVectors = 0;
            while ((line = streamReader.ReadLine()) != null)
            {
                actualLine++;
                line = line.Trim();
                if (line != "")
                {
                    normalVector = ReadNormal3D(line);
                    // Each normal is stored at the index of the vertex read in the same position
                    // of the vertices section.
                    dataSet.AddVertexNormal(actualNumberOfNormalVectors, normalVector);
                    if (++actualNumberOfNormalVectors == numberOfVertices)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Read all neighbors of cells.
        /// </summary>
        /// <param name="streamReader">Input file (with pointer on next line).</param>
        private void ReadTrianglesNeighbours(ref StreamReader streamReader)
        {
            String line;
            int[] trianglesNeighbours;
            int actualNumberOfNeighbours = 0;
            while ((line = streamReader.ReadLine()) != null)
            {
                actualLine++;
                line = line.Trim();
                if(line != "")
                {
                    trianglesNeighbours = ReadTriangleNeighbor(line);
                    // Only values above numberOfCells are rejected, and the neighbour indices are
                    // not kept.
                    if ((trianglesNeighbours[0] > numberOfCells) ||
                        (trianglesNeighbours[1] > numberOfCells) ||
                        (trianglesNeighbours[2] > numberOfCells))
                    {
                        exception = "Error in input file on line " + actualLine + " - index is greater then number of vertices.";
                        throw new Exception("Error in input file on line " + actualLine + " - index is greater then number of vertices.");
                    }
                    if (++actualNumberOfNeighbours == numberOfCells)
                    {
                        return;
                    }
                }
            }
        }
    }
}
