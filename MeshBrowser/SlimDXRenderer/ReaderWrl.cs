/*
 * Reads point and coordIndex blocks from a VRML file in two passes. The first pass counts the
 * numbers in each "point [" and "coordIndex [" block to size the DataSet, at three numbers per
 * vertex and four per face. The second pass parses the same blocks and fills the DataSet. Each
 * face must be three indices followed by -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

namespace MeshBrowser.SlimDXRenderer
{
    internal class ReaderWrl
    {
        public DataSet ReadFile(string fileName)
        {
            var sr = new StreamReader(fileName);
            
            int pointsCount = 0;
            int indicesCount = 0;

            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                // Numbers are read from just after the opening bracket, on its line or the lines
                // below, up to the "]". Text after "]" on that line is ignored.
                if (line.Contains("point ["))
                {
                    line = line.Substring(line.IndexOf("point [") + 7);
                    int tmpCount = 0;
                    while (!line.Contains("]"))
                    {
                        tmpCount += line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
                        line = sr.ReadLine();
                    }
                    string tmp = line.Substring(0, line.IndexOf(']'));
                    tmpCount += tmp.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
                    // The blocks' counts add up, as the second pass reads every block.
                    pointsCount += tmpCount / 3;
                }
                if (line.Contains("coordIndex ["))
                {
                    line = line.Substring(line.IndexOf("coordIndex [") + 12);
                    int tmpCount = 0;
                    while (!line.Contains("]"))
                    {
                        tmpCount += line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
                        line = sr.ReadLine();
                    }
                    string tmp = line.Substring(0, line.IndexOf(']'));
                    tmpCount += tmp.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
                    // Example: "0, 1, 2, -1, 2, 3, 0, -1" holds 8 numbers, which gives 2 faces.
                    indicesCount += tmpCount / 4;
                }
            }

            DataSet data = new DataSet(pointsCount, indicesCount, 0);

            sr.Close();
            // Reopening the file restarts reading from the beginning for the parsing pass.
            sr = new StreamReader(fileName);

            int index = 0;
            int cellIndex = 0;
            // Each coordIndex block counts from the first vertex of the point block before it.
            int firstVertex = 0;

            var numbInfo = new System.Globalization.NumberFormatInfo();
            // Numbers are parsed with "." as the decimal separator whatever the current culture.
            numbInfo.NumberDecimalSeparator = ".";

            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                if (line.Contains("point ["))
                {
                    line = line.Substring(line.IndexOf("point [") + 7);
                    var list = new System.Collections.Generic.List<double>();
                    firstVertex = index;
                    while (!line.Contains("]"))
                    {
                        var tokens = line.Split(new char[]{' ', ','}, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var item in tokens)
                            list.Add(double.Parse(item, numbInfo));
                        line = sr.ReadLine();
                    }
                    string tmp = line.Substring(0, line.IndexOf(']'));
                    var lastTokens = tmp.Split(new char[]{' ', ','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in lastTokens)
                        list.Add(double.Parse(item, numbInfo));
                    for (int i = 0; i < list.Count / 3; i++)
                    {
                        // Every third value becomes Z with its sign flipped.
                        data.AddVertex(index, new Framework.Point3D(list[i * 3], list[i * 3 + 1], -list[i * 3 + 2]));
                        index++;
                    }
                }
                if (line.Contains("coordIndex ["))
                {
                    line = line.Substring(line.IndexOf("coordIndex [") + 12);
                    var list = new System.Collections.Generic.List<int>();
                    while (!line.Contains("]"))
                    {
                        var tokens = line.Split(new char[] {' ', ','}, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var item in tokens)
                            list.Add(int.Parse(item));
                        line = sr.ReadLine();
                    }
                    string tmp = line.Substring(0, line.IndexOf(']'));
                    var lastTokens = tmp.Split(new char[] {' ', ','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in lastTokens)
                        list.Add(int.Parse(item));
                    for (int i = 0; i < list.Count / 4; i++)
                    {
                        // Corners are taken as first, third, second, which reverses the winding.
                        // The example above yields (0, 2, 1) and (2, 0, 3).
                        data.AddTriangle(cellIndex, new Framework.Triangle(firstVertex + list[i * 4], firstVertex + list[i * 4 + 2], firstVertex + list[i * 4 + 1]));
                        cellIndex++;
                        // The fourth value of each group must be -1. Otherwise reading stops with
                        // an exception, after that triangle has already been added.
                        if(list[i * 4 + 3] != -1) throw new Exception("General polygon (non-triangle) found in WRL. Cannot continue.");
                    }
                }
            }

            sr.Close();
            return data;
        }
    }
}
