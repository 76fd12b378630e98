/*
 * Reads a text STL file into a DataSet. ReadFile scans for "facet normal" and "outer loop" lines.
 * At each loop it reads the next three lines as corner points, and StoreVertexAndGetTriangle turns
 * them into a triangle of shared vertex indices, using verticesHash so that equal points get one
 * index. Normals are collected only to check that every triangle had one. After the scan, a
 * DataSet sized from the counts is built and filled by writeDataToDataSet.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Collections;
using System.Globalization;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
    /// <summary>
    /// Class is used for reading stl triangle mesh file format.
    /// </summary>
    public class ReaderStl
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
        /// Stores all cells normals.
        /// </summary>
        private ArrayList cellNormalsArray = new ArrayList();
        /// <summary>
        /// Stores all cells.
        /// </summary>
        private ArrayList cellArray = new ArrayList();
        /// <summary>
        /// Stores vertices and indexes to achive O(n) time complexity.
        /// </summary>
        private Hashtable verticesHash = new Hashtable();
        /// <summary>
        /// Is used to determine or describe current line from the input file, so user
        /// can find any error in this file.
        /// </summary>
        private int actualLine = 0;

        /// <summary>
        /// Reads data from StlFile and store them in returned dataset.
        /// </summary>
        /// <param name="fileName">Input file name.</param>
        /// <returns>Dataset with data from input file.</returns>
        public DataSet ReadFile(string fileName)
        {
            // Each file starts from no vertices, cells or lines, so a reader can be used again.
            numberOfVertices = actualLine = 0;
            cellNormalsArray.Clear();
            cellArray.Clear();
            verticesHash.Clear();
            StreamReader streamReader = new StreamReader(fileName);
            string line = null;
            int numberOfLoops = 0;
            try
            {
                // Reads data from file, until end of input file.
                while ((line = streamReader.ReadLine()) != null)
                {
                    actualLine++;
                    line = line.Trim();
                    // Upper-casing makes the keyword checks case-insensitive, and numbers with an
                    // upper-case exponent such as "1E-3" still parse.
                    line = line.ToUpper();
                    if (line.StartsWith("FACET NORMAL"))
                    {
                        // Read cells normals.
                        cellNormalsArray.Add(ReadNormal3D(line));
                    }
                    else
                        if (line.StartsWith("OUTER LOOP"))
                    {
                        // Read triangle vertices from file.
                        numberOfLoops++;
                        // ReadTriangleVertex consumes the three point lines itself, so they never
                        // reach the keyword checks above.
                        ReadTriangleVertex(ref streamReader);
                    }
                }
            }
            catch
            {
                streamReader.Close();
                // Any parse failure or missing line is reported with actualLine, which also counts
                // the point lines read inside ReadTriangleVertex.
                throw new Exception("Error in input file on line " + actualLine + ".");
            }
            // Closes input stream.
            streamReader.Close();
            // numberOfCells is the number of "facet normal" lines read.
            cellNormalsArray.TrimToSize();
            numberOfCells = cellNormalsArray.Count;
            // Tests if all cells have normals.
            if (numberOfCells != numberOfLoops)
            {
                // A facet without a normal line, or a normal without an "outer loop", makes the
                // two counts differ.
                streamReader.Close();
                throw new Exception("Error in input file - different number of triangles and triangles normals.");
            }
            // numberOfVertices now holds the number of distinct points that were given an index.
            dataSet = new DataSet(numberOfVertices, numberOfCells, 0);
            // Writes data from 2 ArrayLists to dataSet.
            try
            {
                writeDataToDataSet();
            }
            catch
            {
                streamReader.Close();
                throw new Exception("Unexpected error in input file. Check input file structure.");
                
            }
            return dataSet;
        }

        /// <summary>
        /// Retruns 3D point from input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Point3D from input line.</returns>
        private Point3D ReadPoint3D(string line)
        {
            // Tokens are packed to the front and the last three are parsed, so the leading
            // "VERTEX" keyword is skipped. The last token becomes Y and the middle one Z, so
            // "vertex 1 2 3" gives (1, 3, 2).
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
                double.Parse(p[j - 1], numbInfo),
                double.Parse(p[j - 2], numbInfo));
        }

        /// <summary>
        /// Retruns 3D vector fromat input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Normal3D from input line.</returns>
        private Point3D ReadNormal3D(string line)
        {
            // Uses the same token handling as ReadPoint3D but keeps the file's order, so "facet
            // normal 0 0 1" gives (0, 0, 1).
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
        /// Reads vertices from file and store them in Hashtable, so there are no duplicates.
        /// </summary>
        /// <param name="line">Input file (with pointer on next line).</param>
        private void ReadTriangleVertex(ref StreamReader streamReader)
        {
            // The three lines after "outer loop" must be the corner points, with no blank lines
            // between them. At end of file ReadLine returns null, Trim throws, and ReadFile
            // reports the line.
            String line;
            Point3D vertex1;
            Point3D vertex2;
            Point3D vertex3;
            Triangle triangle;
            // Read first vertex
            line = streamReader.ReadLine().Trim();
            actualLine++;
            vertex1 = ReadPoint3D(line);
            // Read second vertex
            line = streamReader.ReadLine().Trim();
            actualLine++;
            vertex2 = ReadPoint3D(line);
            // Read third vertex
            line = streamReader.ReadLine().Trim();
            actualLine++;
            // After the third point is read, the corners are passed on as first, third, second,
            // which reverses the winding of each triangle.
            vertex3 = ReadPoint3D(line);
            // Stores data to dictionary.
            triangle = StoreVertexAndGetTriangle(vertex1, vertex3, vertex2);
            // Adds triangle to array.
            cellArray.Add(triangle);
        }

        /// <summary>
        /// Stores vetex and its index to the Hashtable, so there are no duplicates and returns triangle with 
        /// indexes of vertices.
        /// </summary>
        /// <param name="vertex1">First vertex.</param>
        /// <param name="vertex2">Second vertex.</param>
        /// <param name="vertex3">Third vertex.</param>
        /// <returns>Triangle, which will be added to cellArray.</returns>
        private Triangle StoreVertexAndGetTriangle(Point3D vertex1, Point3D vertex2, Point3D vertex3)
        {
            // A point already in verticesHash reuses its index. A new point gets the next free
            // index, numberOfVertices, which then grows by one. Example: the triangles (A, B, C)
            // and (B, C, D) give (0, 1, 2) and (1, 2, 3), with numberOfVertices at 4.
            Triangle triangle = new Triangle(0,0,0);
            // Is this first vertice?
            if (numberOfVertices == 0 && !vertex1.Equals(vertex2) && !vertex1.Equals(vertex3) && !vertex2.Equals(vertex3))
            {
                // The first triangle adds all three points directly; one with two equal points
                // takes the path below instead.
                verticesHash.Add(vertex1,0);
                verticesHash.Add(vertex2, 1);
                verticesHash.Add(vertex3, 2);
                numberOfVertices = 3;
                triangle.V1 = 0;
                triangle.V2 = 1;
                triangle.V3 = 2;
                return triangle;
            }
            // Tests if the vertices are stored in Hastable or not.
            if (verticesHash.ContainsKey(vertex1))
            {
                triangle.V1 = (int)verticesHash[vertex1];
            }
            else
            {
                verticesHash.Add(vertex1, numberOfVertices);
                triangle.V1 = numberOfVertices;
                numberOfVertices++;
            }
            if (verticesHash.ContainsKey(vertex2))
            {
                triangle.V2 = (int)verticesHash[vertex2];
            }
            else
            {
                verticesHash.Add(vertex2, numberOfVertices);
                triangle.V2 = numberOfVertices;
                numberOfVertices++;
            }
            if (verticesHash.ContainsKey(vertex3))
            {
                triangle.V3 = (int)verticesHash[vertex3];
            }
            else
            {
                verticesHash.Add(vertex3, numberOfVertices);
                triangle.V3 = numberOfVertices;
                numberOfVertices++;
            }
            return triangle;
        }

        /// <summary>
        /// Writes all needed data to dataSet, which will be returned by readFile method.
        /// </summary>
        private void writeDataToDataSet()
        {
            int i = 0;
            // Writes vertices.
            foreach(Point3D vertex in verticesHash.Keys)
            {
                // Hashtable enumeration order is arbitrary, so each vertex is stored at the index
                // held as its value rather than at its position in the enumeration. Triangles keep
                // their file order.
                dataSet.AddVertex((int)verticesHash[vertex], vertex);
            }
            // Writes cells.
            i = 0;
            foreach (Triangle element in cellArray)
            {
                dataSet.AddTriangle(i, element);
                i++;
            }
        }
    }
}
