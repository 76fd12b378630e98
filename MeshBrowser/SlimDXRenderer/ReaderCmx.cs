/*
 * Reads the car model meshes from a Live for Speed CMX file into one DataSet. ReadFile checks the
 * "LFSCMX" tag and a model-type byte, reads the texture-vector, node and object counts from fixed
 * header offsets, and skips the fixed-size records those counts describe. It then walks the
 * objects twice. ReadNumberOfVerticesAndCells only totals vertices and triangles so the DataSet
 * can be sized. After rewinding to the first object, AddObjectToDataSet stores each object's
 * vertices, normals and triangles. Running counters carry across objects, so all objects share one
 * vertex and triangle numbering.
 */
using System;
using System.IO;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
    // 3D format for the race simulator Live for Speed
    public class ReaderCmx
    {
        int numberOfCells = 0;
        int numberOfVertices = 0;
        /// <summary>
        /// indexOfVertex and indexOfTriangle are the next global slots in the DataSet and keep
        /// counting across objects.
        /// </summary>
        int indexOfVertex = 0;
        int indexOfTriangle = 0;
        DataSet dataSet;

        public DataSet ReadFile(string fileName)
        {
            // Resets all counters so a second call on the same instance starts from zero.
            numberOfCells = numberOfVertices = indexOfVertex = indexOfTriangle = 0;
            FileStream fis = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            BinaryReader binReader = new BinaryReader(fis);

            byte[] buff = new Byte[6];
            int numberOfTextureVecs = 0;
            int numberOfNodes = 0;
            int numberOfObjects = 0;
            int positionOfFirstObject = 0;

            binReader.Read(buff, 0, 6);
            if (parseString(buff, 0, 6) != "LFSCMX")
            {
                fis.Close();
                throw new Exception("Input file isn't original Live for Speed .cmx file.");
            }
            binReader.BaseStream.Position = 9;
            // The byte at offset 9 must be 1 for the file to be accepted as a car model.
            if (binReader.BaseStream.ReadByte() != 1)
            {
                fis.Close();
                throw new Exception("Input file isn't car model.");
            }

            try
            {
                binReader.BaseStream.Position = 68;
                numberOfTextureVecs = (binReader.ReadInt32());

                binReader.BaseStream.Position = 76;
                numberOfNodes = binReader.ReadInt32();

                binReader.BaseStream.Position = 80;
                numberOfObjects = binReader.ReadInt32();

                // After the int at 80 the stream is at 84. Texture vectors take 72 bytes each and
                // nodes 20 each, so 2 textures and 3 nodes put the first object at 84+144+60=288.
                binReader.BaseStream.Position += numberOfTextureVecs * 72 + numberOfNodes * 20;
                positionOfFirstObject = (int)binReader.BaseStream.Position;

                ReadNumberOfVerticesAndCells(binReader, numberOfObjects);
                // The rewind is needed because the counting pass left the stream after the last
                // object.
                binReader.BaseStream.Position = positionOfFirstObject;

                dataSet = new DataSet(numberOfVertices, numberOfCells, 0);
                for (int i = 0; i < numberOfObjects; i++)
                {
                    AddObjectToDataSet(binReader);
                }
            }
            catch (Exception)
            {
                // Short reads and out-of-range triangle indices both end up here and are reported
                // with the stream position.
                long where = binReader.BaseStream.Position;
                fis.Close();
                throw new Exception("Error in input file on byte " + where + ".");
            }

            fis.Close();
            return dataSet;
        }

        private string parseString(byte[] buff, int start, int maxLength)
        {
            string s = "";
            // Copies one byte per char until a zero byte or maxLength bytes, so an unterminated
            // "LFSCMX" yields exactly 6 characters.
            for (int i = start; i < start + maxLength; i++)
            {
                if (buff[i] == 0)
                    break;
                s += ((char)buff[i]).ToString();
            }

            return s;
        }

        private void ReadNumberOfVerticesAndCells(BinaryReader binReader, int numberOfObjects)
        {
            int lod1LodsCount, surfaceVectCount, trianglesCount;

            for (int i = 0; i < numberOfObjects; i++)
            {
                binReader.BaseStream.Position += 20;
                lod1LodsCount = binReader.ReadInt16();
                surfaceVectCount = binReader.ReadInt16();
                trianglesCount = binReader.ReadInt16();
                // Skips the same layout that AddObjectToDataSet reads: 2 padding bytes, 8 bytes
                // per LOD entry, 36 per vertex and 8 per triangle, landing on the next object
                // header.
                binReader.BaseStream.Position += 2 + lod1LodsCount * 8 + surfaceVectCount * 36 + trianglesCount * 8;
                numberOfVertices += surfaceVectCount;
                numberOfCells += trianglesCount;
            }
        }

        private int ReadVertexIndex(BinaryReader binReader, int nulthyVertex, int surfaceVectCount)
        {
            int index = binReader.ReadInt16();
            // Indices are local to the object and must lie in 0..surfaceVectCount-1. The exception
            // is caught in ReadFile and reported with the stream position.
            if (index < 0 || index >= surfaceVectCount)
                throw new InvalidDataException("Triangle vertex index out of range.");
            // Example: if earlier objects held 4 vertices, nulthyVertex is 4 and local index 2
            // becomes global vertex 6.
            return nulthyVertex + index;
        }

        private void AddObjectToDataSet(BinaryReader binReader)
        {
            int lod1LodsCount, surfaceVectCount, trianglesCount;
            Point3D vertCoords = new Point3D(0, 0, 0);
            Point3D vertNormalCoords = new Point3D(0, 0, 0);
            Triangle triangle = new Triangle(0, 0, 0);
            int nulthyVertex = 0;

            binReader.BaseStream.Position += 20;
            lod1LodsCount = binReader.ReadInt16();
            surfaceVectCount = binReader.ReadInt16();
            trianglesCount = binReader.ReadInt16();
            binReader.BaseStream.Position += 2;

            binReader.BaseStream.Position += lod1LodsCount * 8;
            // Records where this object's vertices start in the global numbering, so that its
            // triangle indices can be translated.
            nulthyVertex = indexOfVertex;
            for (int i = 0; i < surfaceVectCount; i++)
            {
                // Each 36-byte vertex record holds three int32 coordinates and three float normal
                // components, followed by 12 bytes that are skipped.
                vertCoords.X = binReader.ReadInt32();
                vertCoords.Y = binReader.ReadInt32();
                vertCoords.Z = binReader.ReadInt32();
                dataSet.AddVertex(indexOfVertex, vertCoords);

                vertNormalCoords.X = binReader.ReadSingle();
                vertNormalCoords.Y = binReader.ReadSingle();
                vertNormalCoords.Z = binReader.ReadSingle();
                dataSet.AddVertexNormal(indexOfVertex, vertNormalCoords);

                binReader.BaseStream.Position += 12;

                indexOfVertex++;
            }
            // Each 8-byte triangle record holds three int16 local indices, followed by 2 bytes
            // that are skipped.
            for (int i = 0; i < trianglesCount; i++)
            {
                triangle.V1 = ReadVertexIndex(binReader, nulthyVertex, surfaceVectCount);
                triangle.V2 = ReadVertexIndex(binReader, nulthyVertex, surfaceVectCount);
                triangle.V3 = ReadVertexIndex(binReader, nulthyVertex, surfaceVectCount);
                dataSet.AddTriangle(indexOfTriangle, triangle);
                binReader.BaseStream.Position += 2;
                indexOfTriangle++;
            }
        }
    }
}
