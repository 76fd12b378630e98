/*
 * Parses a PLY file into a DataSet. ReadFile walks the text header line by line, reading the
 * vertex and face element counts, the body encoding and the byte layout of each vertex and face
 * record, and then passes the rest of the file to either the text readers or the binary readers.
 * All helpers share the fields numberOfVertices, numberOfCells, dataSet, nfi, currentLine and
 * exception, so the header must be read before any body reader runs. A failure anywhere is
 * rethrown with the specific message stored in exception, or with a message naming currentLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Globalization;
using Framework;

namespace MeshBrowser.SlimDXRenderer
{
    /// <summary>
    /// Class is used for reading PLY triangular mesh file format.
    /// </summary>
    public class ReaderPly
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
        /// Number format info is used for parsing decimals.
        /// </summary>
        private System.Globalization.NumberFormatInfo nfi;
        /// <summary>
        /// Is used to determine or describe current line from the input file, so user
        /// can find and repair probable error in this file.
        /// </summary>
        private int currentLine = 0;
        /// <summary>
        /// Message of the error found in the input file.
        /// </summary>
        private string exception = null;

        /// <summary>
        /// Callback passed to ReadFile. The body readers call it with the fraction of the
        /// underlying stream consumed so far, a value from 0 to 1.
        /// </summary>
        private ProgressInfo progress;

        /// <summary>
        /// File format.
        /// </summary>
        private enum Format
        {
            /// <summary>
            /// ASCII.
            /// </summary>
            ascii = 0,
            /// <summary>
            /// Big endian.
            /// </summary>
            binary_big_endian = 1,
            /// <summary>
            /// Little endian.
            /// </summary>
            binary_little_endian = 2
        }

        /// <summary>
        /// Position in file while parsing.
        /// </summary>
        private enum ReadingStage
        {
            /// <summary>
            /// Header lines that belong to neither element leave the stage at none, so their
            /// property lines add nothing to either record layout.
            /// </summary>
            none = 0,
            /// <summary>
            /// Property lines seen in this stage make up the vertex record layout and piList.
            /// </summary>
            vertex = 1,
            /// <summary>
            /// Property lines seen in this stage make up the face record layout.
            /// </summary>
            face = 2
        }

        /// <summary>
        /// Returns size of type based on type name in bytes.
        /// </summary>
        /// <param name="typeName">Type name.</param>
        /// <returns>Type size.</returns>
        private int TypeSize(string typeName)
        {
            // Gives the byte widths of the PLY scalar names used on face property lines. Any other
            // name yields 0 and so adds nothing to the face record size. Example: "property list
            // uchar int vertex_indices" gives 1 for the count and 4 for each index.
            switch (typeName)
            {
                case "char":
                    return 1;
                case "uchar":
                    return 1;
                case "int8":
                    return 1;
                case "uint8":
                    return 1;
                case "short":
                    return 2;
                case "ushort":
                    return 2;
                case "int16":
                    return 2;
                case "uint16":
                    return 2;
                case "int":
                    return 4;
                case "uint":
                    return 4;
                case "int32":
                    return 4;
                case "uint32":
                    return 4;
                case "float":
                case "float32":
                    return 4;
                case "double":
                case "float64":
                    return 8;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reads data from PlyFile and store them in returned dataset.
        /// </summary>
        /// <param name="fileName">Input file name.</param>
        /// <returns>Dataset with data from input file.</returns>
        public DataSet ReadFile(string fileName, ProgressInfo progress)
        {
            // Kept in a field so the text and binary body readers can report progress without it
            // being passed to each of them.
            this.progress = progress;

            // A new NumberFormatInfo is culture-invariant, so text such as "0.25" parses the same
            // whatever the machine's locale is.
            nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            // A reader used again counts lines and keeps messages for the new file only.
            currentLine = 0;
            exception = null;

            // Latin-1 reads one character per byte, so the header's byte count below holds for
            // any comment characters.
            StreamReader streamReader = new StreamReader(fileName, System.Text.Encoding.GetEncoding("iso-8859-1"));
            string line = null;

            // Counts down the two element lines still missing. "element vertex" and "element face"
            // each subtract one, and the header is accepted only when the count reaches 0.
            byte ok = 0x02;
            Format format = Format.ascii;

            ReadingStage readingStage = ReadingStage.none;

            // vertexDataLength is the byte size of one whole vertex record. vertexCoordinateLength
            // is the width of the first vertex property, which is used for x, y and z.
            int vertexDataLength = 0;
            int vertexCoordinateLength = 0;
            // These hold the widths of the face list count and of each list item. The discard
            // totals sum the scalar face properties that come before and after the list.
            int listLengthLength = 0;
            int listItemLength = 0;
            int discardBytesBefore = 0;
            int discardBytesAfter = 0;
            // Running byte count of the header. It becomes the offset at which binary vertex data
            // starts.
            int verticesBytes = 0;

            try
            {

                List<PropertyInfo> piList = new List<PropertyInfo>();
                // Reads file header from the begining.
                while ((line = streamReader.ReadLine()) != null && !line.StartsWith("end_header"))
                {
                    currentLine++;
                    // Adds the line plus one byte for its newline; "\r\n" line ends are added
                    // before the binary body is read. Example: "ply" adds 4 and "format
                    // binary_little_endian 1.0" adds 32.
                    verticesBytes += line.Length + 1;
                    if (line.StartsWith("element ver"))
                    {
                        // IntNumber takes the last token, so "element vertex 8" sets 8 vertices.
                        // The stage switch makes the following property lines describe vertices.
                        numberOfVertices = IntNumber(line);
                        readingStage = ReadingStage.vertex;
                        ok--;
                    }
                    else if (line.StartsWith("element fac"))
                    {
                        numberOfCells = IntNumber(line);
                        readingStage = ReadingStage.face;
                        ok--;
                    }
                    else if (line.StartsWith("format"))
                    {
                        // The second space-separated token names the body encoding. Any value
                        // other than the two binary names is treated as ascii.
                        string[] formats = line.Split(' ');
                        if (formats[1] == "binary_big_endian")
                        {
                            format = Format.binary_big_endian;
                        }
                        else if (formats[1] == "binary_little_endian")
                        {
                            format = Format.binary_little_endian;
                        }
                        else
                        {
                            format = Format.ascii;
                        }
                    }
                    else if (line.StartsWith("element"))
                    {
                        // Any other element, for example edges, stops its property lines from
                        // being counted into the vertex or face records.
                        readingStage = ReadingStage.none;
                    }
                    else
                        if (line.StartsWith("property"))
                        {
                            switch (readingStage)
                            {
                                case ReadingStage.vertex:
                                    {
                                        // Splitting on single spaces puts the type at s[1] and the
                                        // name at s[2], as in "property float x".
                                        string[] s = line.Split(' ');
                                        // Only the first vertex property sets the coordinate
                                        // width. The binary reader takes x, y and z as the first
                                        // three values of that width in every record.
                                        if (vertexDataLength == 0)
                                        {
                                            switch (s[1])
                                            {
                                                case "float":
                                                    vertexCoordinateLength = 4;
                                                    break;
                                                case "float32":
                                                    vertexCoordinateLength = 4;
                                                    break;
                                                case "double":
                                                    vertexCoordinateLength = 8;
                                                    break;
                                                case "float64":
                                                    vertexCoordinateLength = 8;
                                                    break;


                                            }
                                        }
                                        // Each vertex property adds its byte width to the record
                                        // size and adds a PropertyInfo with the matching .NET type
                                        // to piList. Example: float x, y, z plus uchar red, green,
                                        // blue gives a 15-byte record and six entries. Type names
                                        // not listed here add neither bytes nor an entry.
                                        switch (s[1])
                                        {
                                            case "float":
                                                vertexDataLength += 4;
                                                piList.Add(new PropertyInfo(s[2], typeof(float)));
                                                break;
                                            case "float32":
                                                vertexDataLength += 4;
                                                piList.Add(new PropertyInfo(s[2], typeof(float)));
                                                break;
                                            case "double":
                                                vertexDataLength += 8;
                                                piList.Add(new PropertyInfo(s[2], typeof(double)));
                                                break;
                                            case "float64":
                                                vertexDataLength += 8;
                                                piList.Add(new PropertyInfo(s[2], typeof(double)));
                                                break;
                                            case "uint":
                                                vertexDataLength += 4;
                                                piList.Add(new PropertyInfo(s[2], typeof(uint)));
                                                break;
                                            case "uint32":
                                                vertexDataLength += 4;
                                                piList.Add(new PropertyInfo(s[2], typeof(uint)));
                                                break;
                                            case "int":
                                                vertexDataLength += 4;
                                                piList.Add(new PropertyInfo(s[2], typeof(int)));
                                                break;
                                            case "int32":
                                                vertexDataLength += 4;
                                                piList.Add(new PropertyInfo(s[2], typeof(int)));
                                                break;
                                            case "ushort":
                                                vertexDataLength += 2;
                                                piList.Add(new PropertyInfo(s[2], typeof(ushort)));
                                                break;
                                            case "uint16":
                                                vertexDataLength += 2;
                                                piList.Add(new PropertyInfo(s[2], typeof(ushort)));
                                                break;
                                            case "short":
                                                vertexDataLength += 2;
                                                piList.Add(new PropertyInfo(s[2], typeof(short)));
                                                break;
                                            case "int16":
                                                vertexDataLength += 2;
                                                piList.Add(new PropertyInfo(s[2], typeof(short)));
                                                break;
                                            case "uchar":
                                                vertexDataLength++;
                                                piList.Add(new PropertyInfo(s[2], typeof(byte)));
                                                break;
                                            case "uint8":
                                                vertexDataLength++;
                                                piList.Add(new PropertyInfo(s[2], typeof(byte)));
                                                break;
                                            case "char":
                                                vertexDataLength++;
                                                piList.Add(new PropertyInfo(s[2], typeof(sbyte)));
                                                break;
                                            case "int8":
                                                vertexDataLength++;
                                                piList.Add(new PropertyInfo(s[2], typeof(sbyte)));
                                                break;
                                        }

                                        break;
                                    }
                                case ReadingStage.face:
                                    {
                                        string[] s = line.Split(' ');
                                        // In "property list uchar int vertex_indices", s[2] is the
                                        // count type and s[3] the item type. A scalar property
                                        // counts toward the bytes skipped before the list until a
                                        // list with a known item type has been seen, and toward
                                        // the bytes skipped after it from then on.
                                        if (s[1].Equals("list"))
                                        {
                                            listLengthLength += TypeSize(s[2]);
                                            listItemLength += TypeSize(s[3]);
                                        }
                                        else
                                        {
                                            if (listItemLength == 0)
                                                discardBytesBefore += TypeSize(s[1]);
                                            else
                                                discardBytesAfter += TypeSize(s[1]);
                                        }
                                        break;
                                    }
                            }
                        }

                    // Tests if file header was correct.
                    if (ok == 0)
                    {
                        // A file can't hold more elements than it has bytes, so counts above the
                        // stream length are rejected before a DataSet of that size is allocated.
                        if (numberOfVertices < 0 || numberOfCells < 0 ||
                            numberOfVertices > streamReader.BaseStream.Length ||
                            numberOfCells > streamReader.BaseStream.Length)
                        {
                            exception = "Invalid file format - number of triangles and/or number of vertices is out of range.";
                            throw new Exception("Invalid file format - number of triangles and/or number of vertices is out of range.");
                        }
                        // This block runs on every header line once both counts are known. Each
                        // run builds a new DataSet sharing the same piList, so vertex properties
                        // declared later still reach the DataSet that is finally kept.
                        dataSet = new DataSet(numberOfVertices, numberOfCells, 0);
                        dataSet.vertexPropertyInfoList = piList;
                    }
                }
                // The loop stops on the "end_header" line without counting it, so its bytes are
                // added here. After this step verticesBytes is the offset of the first body byte
                // in a file of "\n" line ends.
                verticesBytes += line.Length + 1;
                // A nonzero value means the vertex or the face element line was missing.
                if (ok != 0)
                {
                    exception = "Invalid file format - can't find number of triangles and/or number of vertices.";
                    throw new Exception("Invalid file format - can't find number of triangles and/or number of vertices.");
                }

                // Text bodies are read line by line from the same StreamReader. Binary bodies are
                // read through a BinaryReader over its base stream.
                if (format == Format.ascii)
                {
                    ReadVertices(ref streamReader);
                    ReadFaces(ref streamReader);
                }
                else
                {
                    // The header byte count is passed because the StreamReader has already
                    // buffered past the header, so the base stream position cannot mark where the
                    // body starts. A "\r\n" after "ply" adds one byte to each header line.
                    streamReader.BaseStream.Position = 3;
                    if (streamReader.BaseStream.ReadByte() == '\r' && streamReader.BaseStream.ReadByte() == '\n')
                        verticesBytes += currentLine + 1;
                    ReadVerticesBinary(ref streamReader,
                        format,
                        vertexDataLength,
                        vertexCoordinateLength,
                        numberOfVertices,
                        verticesBytes,
                        dataSet.vertexPropertyInfoList);
                    // ReadFacesBinary continues from where the vertex loop left the base stream,
                    // so face records must follow the vertex records directly.
                    ReadFacesBinary(ref streamReader, format, numberOfCells, listLengthLength, listItemLength, discardBytesBefore, discardBytesAfter);
                }
            }
            catch (Exception e)
            {
                // A message stored by one of the checks takes priority. Otherwise the error is
                // reported against the last line counted, and the caught exception is kept as the
                // inner exception.
                streamReader.Close();
                if (exception == null)
                {
                    throw new Exception("Error in input file on line " + currentLine + ".", e);
                }
                else
                {
                    throw new Exception(exception, e);
                }
            }
            // Closes input stream.
            streamReader.Close();
            return dataSet;
        }

        /// <summary>
        /// Returns int value from given line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Int value from input line.</returns>
        private int IntNumber(string line)
        {
            // Splits on space, colon and tab and parses the last token, so both "element vertex 8"
            // and "count: 8" give 8. A trailing separator leaves an empty last token, which
            // int.Parse rejects.
            string[] values = line.Split(" :\t".ToCharArray());
            return int.Parse(values[(values.Length - 1)]);
        }

        /// <summary>
        /// Retruns 3D point from input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Point3D from input line.</returns>
        private Point3D ReadPoint3D(string line)
        {
            // Non-empty tokens are packed to the front of the array and the first three are parsed
            // with nfi, so later tokens such as colours are ignored. Example: "1.0  2.5 -3 255"
            // gives (1.0, 2.5, -3).
            string[] values = line.Split(" :\t".ToCharArray());
            int j = 0;
            for (int i = 0; i < values.Length; i++)
                if (values[i].Trim() != "")
                {
                    values[j++] = values[i];
                }
            return new Point3D(double.Parse(values[0], nfi),
                double.Parse(values[1], nfi),
                double.Parse(values[2], nfi));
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
            // Blank lines are skipped and do not count. The loop returns as soon as the declared
            // number of vertices is stored, which leaves the reader on the first face line.
            // Reaching end of file first returns without an error.
            while ((line = streamReader.ReadLine()) != null)
            {
                currentLine++;
                line = line.Trim();
                if (line != "")
                {
                    vertex = ReadPoint3D(line);
                    dataSet.AddVertex(actualNumberOfVertices, vertex);
                    if (++actualNumberOfVertices == numberOfVertices)
                    {
                        return;
                    }
                    // Progress is sent every 10000 lines. The base stream position includes bytes
                    // the reader has buffered ahead, so the fraction can run ahead of parsing.
                    if (currentLine % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
        }


        /// <summary>
        /// Returns triangle from input line.
        /// </summary>
        /// <param name="line">Input line.</param>
        /// <returns>Triangle from input line.</returns>
        private Triangle ReadFace(string line)
        {
            int j = 0;
            string[] values = line.Split(" :\t".ToCharArray());
            for (int i = 0; i < values.Length; i++)
                if (values[i].Trim() != "")
                    values[j++] = values[i];
            // The first token is the number of indices that follow, and each index must lie in
            // 0..numberOfVertices-1. Example: "3 4 5 6" yields the triangle (4, 5, 6).
            int count = int.Parse(values[0]);
            int[] indexes = new int[count];
            for (int i = 0; i < count; i++)
            {
                indexes[i] = int.Parse(values[i + 1]);
                if (indexes[i] < 0 || indexes[i] >= numberOfVertices)
                {
                    exception = "Error in input file on line " + currentLine + " - index is greater then number of vertices.";
                    throw new Exception("Error in input file on line " + currentLine + " - index is greater then number of vertices.");
                }
            }
            // Only the first three indices are used, so the quad "4 0 1 2 3" becomes the triangle
            // (0, 1, 2). A count below three leaves indexes[2] out of range, and ReadFile reports
            // the line.
            return new Triangle(indexes[0], indexes[1], indexes[2]);
        }


        /// <summary>
        /// Read faces vertices indexes until the expected number of faces or End of File.
        /// </summary>
        /// <param name="streamReader">Input file (with pointer on next line).</param>
        private void ReadFaces(ref StreamReader streamReader)
        {
            String line;
            Triangle cell;
            int actualNumberOfCells = 0;
            // Uses the same blank-line skipping and stop-at-count rule as ReadVertices.
            while ((line = streamReader.ReadLine()) != null)
            {
                currentLine++;
                line = line.Trim();
                if (line != "")
                {
                    cell = ReadFace(line);
                    dataSet.AddTriangle(actualNumberOfCells, cell);
                    if (++actualNumberOfCells == numberOfCells)
                    {
                        break;
                    }
                    if (currentLine % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
            // Unlike ReadVertices, a file that ends before numberOfCells faces are read fails
            // here.
            if (actualNumberOfCells != numberOfCells)
            {
                exception = "Error in input file - number of cells and/or vertices doesn't match.";
                throw new Exception("Error in input file - number of cells and/or vertices doesn't match.");
            }

        }

        /// <summary>
        /// Range check shared by the binary face readers. face is the zero-based face number shown
        /// in the message.
        /// </summary>
        private void CheckVertexIndex(int index, int face)
        {
            if (index < 0 || index >= numberOfVertices)
            {
                exception = "Error in input file - face " + face + " has a vertex index out of range.";
                throw new Exception(exception);
            }
        }

        /// <summary>
        /// Returns a new array holding original[pos..pos+3] in reverse order, so that BitConverter
        /// reads a big-endian value correctly on a little-endian machine. Example: the big-endian
        /// float 1.0, bytes 3F 80 00 00, comes out as 00 00 80 3F.
        /// </summary>
        private byte[] reverse4(byte[] original, int pos)
        {
            byte[] reverted = new byte[4];
            for (int i = 0; i < 4; ++i)
                reverted[i] = original[pos + 3 - i];
            return reverted;
        }

        /// <summary>
        /// Same as reverse4, for 2-byte values.
        /// </summary>
        private byte[] reverse2(byte[] original, int pos)
        {
            byte[] reverted = new byte[2];
            for (int i = 0; i < 2; ++i)
                reverted[i] = original[pos + 1 - i];
            return reverted;
        }

        /// <summary>
        /// Same as reverse4, for 8-byte values.
        /// </summary>
        private byte[] reverse8(byte[] original, int pos)
        {
            byte[] reverted = new byte[8];
            for (int i = 0; i < 8; ++i)
                reverted[i] = original[pos + 7 - i];
            return reverted;
        }


        /// <summary>
        /// Reads vertexCount fixed-size records of vertexDataLength bytes each. x, y and z come
        /// from the start of each record as float or double, according to vertexCoordinateLength.
        /// Any other width leaves them at 0.
        /// </summary>
        private void ReadVerticesBinary(ref StreamReader streamReader, Format format, int vertexDataLength, int vertexCoordinateLength, int vertexCount, int headerLength, List<PropertyInfo> piList)
        {
            BinaryReader binaryReader = new BinaryReader(streamReader.BaseStream);
            // The base stream is repositioned to the end of the header because the StreamReader
            // read ahead. Its buffered text is not used from here on.
            binaryReader.BaseStream.Seek(headerLength, SeekOrigin.Begin);
            if (format == Format.binary_big_endian)
            {
                for (int i = 0; i < vertexCount; ++i)
                {
                    // At end of stream ReadBytes returns fewer bytes. BitConverter then fails on
                    // the short record, and ReadFile reports the error.
                    byte[] vertexData = binaryReader.ReadBytes(vertexDataLength);
                    double[] coord = new double[3];

                    if (vertexCoordinateLength == 4)
                    {
                        coord[0] = BitConverter.ToSingle(reverse4(vertexData, 0), 0);
                        coord[1] = BitConverter.ToSingle(reverse4(vertexData, 4), 0);
                        coord[2] = BitConverter.ToSingle(reverse4(vertexData, 8), 0);
                        ReadProps(i, vertexData, 12);
                    }
                    else if (vertexCoordinateLength == 8)
                    {
                        coord[0] = BitConverter.ToDouble(reverse8(vertexData, 0), 0);
                        coord[1] = BitConverter.ToDouble(reverse8(vertexData, 8), 0);
                        coord[2] = BitConverter.ToDouble(reverse8(vertexData, 16), 0);
                        ReadProps(i, vertexData, 24);
                    }
                    dataSet.AddVertex(i, new Point3D(coord[0], coord[1], coord[2]));
                    // Progress is reported at vertex 0, 10000, 20000 and so on.
                    if (i % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
            else
            {
                for (int i = 0; i < vertexCount; ++i)
                {
                    byte[] vertexData = binaryReader.ReadBytes(vertexDataLength);
                    double[] coord = new double[3];
                    if (vertexCoordinateLength == 4)
                    {
                        coord[0] = BitConverter.ToSingle(vertexData, 0);
                        coord[1] = BitConverter.ToSingle(vertexData, 4);
                        coord[2] = BitConverter.ToSingle(vertexData, 8);
                        // Bytes after the coordinates start at offset 12 for floats and 24 for
                        // doubles. ReadProps copies them into the per-vertex attribute arrays.
                        ReadProps(i, vertexData, 12);

                    }
                    else if (vertexCoordinateLength == 8)
                    {
                        coord[0] = BitConverter.ToDouble(vertexData, 0);
                        coord[1] = BitConverter.ToDouble(vertexData, 8);
                        coord[2] = BitConverter.ToDouble(vertexData, 16);
                        ReadProps(i, vertexData, 24);
                    }
                    dataSet.AddVertex(i, new Point3D(coord[0], coord[1], coord[2]));
                    if (i % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
        }

        /// <summary>
        /// Copies one byte into slot i of each array in dataSet.vertexAttrs, taking the bytes in
        /// order from buffer starting at pos, and returns the offset after the last byte used.
        /// Example: with float x, y, z and three attribute arrays, bytes 12, 13 and 14 of vertex 7
        /// go to index 7 of the first, second and third array. Without attribute arrays nothing is
        /// copied and pos comes back unchanged.
        /// </summary>
        private int ReadProps(int i, byte[] buffer, int pos)
        {
            if (dataSet.vertexAttrs != null)
            {
                for (int j = 0; j < dataSet.vertexAttrs.Length; ++j)
                {
                    byte[] b = (byte[])dataSet.vertexAttrs[j];
                    b[i] = buffer[pos];
                    ++pos;
                }
                return pos;
            }
            return pos;
        }

        /// <summary>
        /// Reads faceCount records laid out as the header declared: skipped scalar bytes, the list
        /// count, the list items, then more skipped bytes. Example: "property list uchar int
        /// vertex_indices" alone gives 1 + 3 × 4 = 13 bytes per face. The count is decoded for
        /// widths 1 and 2 and the items for widths 2 and 4; other widths leave them at 0.
        /// </summary>
        private void ReadFacesBinary(ref StreamReader streamReader, Format format, int faceCount, int listLengthLength, int ListItemLength, int discardBytesBefore, int discardBytesAfter)
        {
            // There is no seek here. The reader continues from wherever ReadVerticesBinary left
            // the base stream.
            BinaryReader binaryReader = new BinaryReader(streamReader.BaseStream);
            if (format == Format.binary_big_endian)
            {
                for (int i = 0; i < faceCount; ++i)
                {
                    if (discardBytesBefore > 0) binaryReader.ReadBytes(discardBytesBefore);
                    byte[] faceData1 = binaryReader.ReadBytes(listLengthLength);
                    int listLength = 0;
                    if (listLengthLength == 1) listLength = faceData1[0];
                    if (listLengthLength == 2) listLength = BitConverter.ToUInt16(reverse2(faceData1, 0), 0);
                    int[] indexes = new int[listLength];

                    byte[] faceData2 = binaryReader.ReadBytes(listLength * ListItemLength);
                    if (discardBytesAfter > 0) binaryReader.ReadBytes(discardBytesAfter);
                    for (int j = 0; j < listLength; ++j)
                    {
                        // Items are read as unsigned values and cast to int, so values above
                        // int.MaxValue turn negative and CheckVertexIndex rejects them.
                        if (ListItemLength == 2) indexes[j] = BitConverter.ToUInt16(reverse2(faceData2, j * ListItemLength), 0);
                        else if (ListItemLength == 4) indexes[j] = (int)BitConverter.ToUInt32(reverse4(faceData2, j * ListItemLength), 0);
                        CheckVertexIndex(indexes[j], i);
                    }
                    // Only the first three list items form the triangle. A list shorter than three
                    // makes the indexing fail, and ReadFile reports the error.
                    dataSet.AddTriangle(i, new Triangle(indexes[0], indexes[1], indexes[2]));
                    if (i % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
            else
            {
                // Little-endian records are decoded by BitConverter directly, without reversing
                // bytes.
                for (int i = 0; i < faceCount; ++i)
                {
                    if (discardBytesBefore > 0) binaryReader.ReadBytes(discardBytesBefore);
                    byte[] faceData1 = binaryReader.ReadBytes(listLengthLength);
                    int listLength = 0;
                    if (listLengthLength == 1) listLength = faceData1[0];
                    if (listLengthLength == 2) listLength = BitConverter.ToUInt16(faceData1, 0);
                    int[] indexes = new int[listLength];

                    byte[] faceData2 = binaryReader.ReadBytes(listLength * ListItemLength);
                    if (discardBytesAfter > 0) binaryReader.ReadBytes(discardBytesAfter);
                    for (int j = 0; j < listLength; ++j)
                    {
                        if (ListItemLength == 2) indexes[j] = BitConverter.ToUInt16(faceData2, j * ListItemLength);
                        else if (ListItemLength == 4) indexes[j] = (int)BitConverter.ToUInt32(faceData2, j * ListItemLength);
                        CheckVertexIndex(indexes[j], i);
                    }
                    dataSet.AddTriangle(i, new Triangle(indexes[0], indexes[1], indexes[2]));
                    if (i % 10000 == 0)
                        progress((double)streamReader.BaseStream.Position / (double)streamReader.BaseStream.Length);
                }
            }
        }
    }
}
