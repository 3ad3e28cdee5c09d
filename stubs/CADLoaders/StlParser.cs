// Stand-in for the CAD loader library (outside package): reads STL files, binary (80-byte header,
// triangle count, 50 bytes per triangle) or ASCII (solid / facet normal / vertex). Every triangle
// gets its own three vertices. An ASCII file with several solids also gets one part per solid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using AForge.Math;
using BasicLoader;
using BasicLoader.Interface;
using CADLoader;

namespace STLLoader
{
    public class StlParser : IParser
    {
        public CADType Type => CADType.STL;

        public IModel Parse(StreamLoader loader)
        {
            MemoryStream memory = new MemoryStream();
            loader.Stream.CopyTo(memory);
            byte[] data = memory.ToArray();
            Model model = new Model();
            if (data.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(data, 80) == data.Length)
            {
                ReadBinary(data, model);
            }
            else
            {
                ReadAscii(Encoding.ASCII.GetString(data), model);
            }
            return model;
        }

        private static void ReadBinary(byte[] data, Model model)
        {
            uint count = BitConverter.ToUInt32(data, 80);
            for (int offset = 84; count > 0; count--, offset += 50)
            {
                AddFacet(model, null, ReadVector(data, offset), ReadVector(data, offset + 12), ReadVector(data, offset + 24), ReadVector(data, offset + 36));
            }
        }

        private static Vector3 ReadVector(byte[] data, int offset)
        {
            return new Vector3(BitConverter.ToSingle(data, offset), BitConverter.ToSingle(data, offset + 4), BitConverter.ToSingle(data, offset + 8));
        }

        /// <summary>
        /// Only the keywords solid, normal and vertex matter; a facet is complete at its third
        /// vertex.
        /// </summary>
        private static void ReadAscii(string text, Model model)
        {
            string[] tokens = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            List<Part> solids = new List<Part>();
            Part solid = null;
            Vector3 normal = new Vector3();
            Vector3[] corners = new Vector3[3];
            int corner = 0;
            for (int i = 0; i < tokens.Length; i++)
            {
                switch (tokens[i].ToLowerInvariant())
                {
                    case "solid":
                        solid = new Part();
                        solids.Add(solid);
                        break;
                    case "normal" when i + 3 < tokens.Length:
                        normal = ReadVector(tokens, i + 1);
                        corner = 0;
                        i += 3;
                        break;
                    case "vertex" when i + 3 < tokens.Length:
                        corners[corner++] = ReadVector(tokens, i + 1);
                        i += 3;
                        if (corner == 3)
                        {
                            AddFacet(model, solid, normal, corners[0], corners[1], corners[2]);
                            corner = 0;
                        }
                        break;
                }
            }
            if (solids.Count > 1)
            {
                model.Parts.AddRange(solids);
            }
        }

        private static Vector3 ReadVector(string[] tokens, int index)
        {
            return new Vector3(ReadFloat(tokens[index]), ReadFloat(tokens[index + 1]), ReadFloat(tokens[index + 2]));
        }

        private static float ReadFloat(string token)
        {
            return float.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static void AddFacet(Model model, Part part, Vector3 normal, Vector3 a, Vector3 b, Vector3 c)
        {
            model.Facets.Add(new Facet { Normal = normal, A = a, B = b, C = c });
            AddTriangle(model.Vertices, model.Triangles, a, b, c);
            if (part != null)
            {
                AddTriangle(part.Vertices, part.Triangles, a, b, c);
            }
        }

        private static void AddTriangle(List<Vector3> vertices, List<int> triangles, Vector3 a, Vector3 b, Vector3 c)
        {
            triangles.Add(vertices.Count);
            vertices.Add(a);
            triangles.Add(vertices.Count);
            vertices.Add(b);
            triangles.Add(vertices.Count);
            vertices.Add(c);
        }
    }
}
