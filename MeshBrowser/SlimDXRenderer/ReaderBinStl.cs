/*
 * Reads a binary STL mesh into a DataSet and merges vertices that repeat between triangles.
 * ReadFile skips the 80-byte header and reads the triangle count. For each 50-byte record it reads
 * past the normal, reads three corner points and skips the 2 trailing bytes.
 * StoreVertexAndGetTriangle gives each distinct point an index through verticesHash and builds an
 * index triangle, which cellArray keeps in file order. Only after the whole file is read is the
 * DataSet sized from the final vertex count and filled by writeDataToDataSet.
 */
using System;
using System.Collections;
using System.IO;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
    // StereoLitography file format
    public class ReaderBinStl
    {
        /// <summary>
        /// numberOfCells is the triangle count from the header; numberOfVertices counts distinct
        /// points and is also the next free vertex index.
        /// </summary>
        int numberOfCells = 0;
        int numberOfVertices = 0;
        DataSet dataSet;
        ArrayList cellNormalsArray = new ArrayList();
        ArrayList cellArray = new ArrayList();
        /// <summary>
        /// Maps each point to its vertex index; points equal under Point3D's Equals and hash code
        /// share one entry, which is how shared corners collapse to one vertex.
        /// </summary>
        Hashtable verticesHash = new Hashtable();

        ProgressInfo progress;

        public DataSet ReadFile(string fileName, ProgressInfo progress)
        {
            // Clears the merge state so the same reader can load another file without carrying
            // over indices.
            this.progress = progress;
            numberOfVertices = 0;
            cellArray.Clear();
            verticesHash.Clear();
            FileStream fis = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            BinaryReader binReader = new BinaryReader(fis);

            // sprava dat v nove verzi binarneho formatu STL pre liboventu
            // ----------------------------------------------------------------
            // 80 znakov - nazov suboru 
            // 4 byty    - pocet buniek
            // 50 byteov - normala + vertikalne suradnice bunky (3 x (3x4)) + 2 prazdne znaky
            //                   .                          .
            //                   .                          .
            //                   .                          .
            //                   .                          .
            //                   50 byteov - normala + vertikalne suradnice bunky (3 x (3x4)) + 2 prazdne znaky                       
            // ----------------------------------------------------------------
            try
            {
                binReader.BaseStream.Position = 80;
                // pocet buniek v subore
                numberOfCells = (int)binReader.ReadUInt32();
                for (int i = 0; i < numberOfCells; i++)
                {
                    ReadTriangleNormal(binReader);
                    ReadTriangleVertex(binReader);
                    // Skipping the two trailing bytes makes each record start exactly 50 bytes
                    // after the previous one.
                    binReader.BaseStream.Position += 2;
                }
            }
            catch
            {
                // Any failure in the loop, such as a file ending before the declared number of
                // records, is reported with the stream position reached.
                long where = binReader.BaseStream.Position;
                fis.Close();
                throw new Exception("Error in input file on byte " + where + ".");
            }
            fis.Close();

            // The DataSet is created only now because the distinct vertex count is known only
            // after every triangle has been merged.
            dataSet = new DataSet(numberOfVertices, numberOfCells, 0);

            try
            {
                writeDataToDataSet();
            }
            catch
            {
                binReader.Close();
                throw new Exception("Unexpected error in input file. Check input file structure.");
            }

            return dataSet;
        }

        private void ReadTriangleNormal(BinaryReader binReader)
        {
            // Reading the three floats moves the stream past the 12-byte normal so that the vertex
            // reads start at the first corner.
            Point3D normal = new Point3D(binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle());
        }

        private void ReadTriangleVertex(BinaryReader binReader)
        {
            Point3D v1 = new Point3D(binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle());
            Point3D v2 = new Point3D(binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle());
            Point3D v3 = new Point3D(binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle());

            // The second and third corners are passed swapped, so the stored triangle has the
            // opposite winding from the file.
            Triangle triangle = StoreVertexAndGetTriangle(v1, v3, v2);
            cellArray.Add(triangle);

            // Reports progress once per 10000 triangles, as the fraction of the file's bytes
            // consumed so far.
            if (cellArray.Count % 10000 == 0)
                progress((double)binReader.BaseStream.Position / (double)binReader.BaseStream.Length);
        }

        private Triangle StoreVertexAndGetTriangle(Point3D vertex1, Point3D vertex2, Point3D vertex3)
        {
            Triangle triangle = new Triangle(0, 0, 0);

            // Fast path for a first triangle with three distinct corners, which get indices 0, 1
            // and 2. A first triangle with repeated corners goes through the general path below,
            // where repeated corners share one index.
            if (numberOfVertices == 0 && !vertex1.Equals(vertex2) && !vertex1.Equals(vertex3) && !vertex2.Equals(vertex3))
            {
                verticesHash.Add(vertex1, 0);
                verticesHash.Add(vertex2, 1);
                verticesHash.Add(vertex3, 2);
                numberOfVertices = 3;
                triangle.V1 = 0;
                triangle.V2 = 1;
                triangle.V3 = 2;
                return triangle;
            }

            // Example: after A, B, C are stored as 0, 1, 2, a triangle B, C, D reuses 1 and 2,
            // gives D index 3 and leaves numberOfVertices at 4.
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

        private void writeDataToDataSet()
        {
            int i = 0;

            // Hashtable order is arbitrary, but each point is written at its stored index, so the
            // result does not depend on enumeration order.
            foreach (Point3D theKey in verticesHash.Keys)
            {
                dataSet.AddVertex((int)verticesHash[theKey], theKey);
            }

            i = 0;
            // Triangles are numbered in the order they were read.
            foreach (Triangle t in cellArray)
            {
                dataSet.AddTriangle(i, t);
                i++;
            }
        }
    }
}
