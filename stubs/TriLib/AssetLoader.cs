// Stand-in for TriLib (outside package): its model reading. STL goes through the CAD loaders' STL
// parser, glTF and glb through SharpGLTF (placed by their nodes); the triangles become one mesh on the
// model's object, mirrored on x (winding turned) from the files' right-handed axes into the engine's
// left-handed ones. Other formats are not read here and leave the object without a mesh.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BasicLoader;
using SharpGLTF.Schema2;
using UnityEngine;
using Mesh = UnityEngine.Mesh;
using Point = System.Numerics.Vector3;

namespace TriLibCore
{
    public static class AssetLoader
    {
        /// <summary>
        /// Reads the model in the data, in the format of its file name's extension, onto the object.
        /// </summary>
        public static void LoadModel(byte[] data, string fileName, GameObject model)
        {
            List<Point> points = new List<Point>();
            List<int> triangles = new List<int>();
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".stl":
                    var stl = STLLoader.ParserFactory.Create().Parse(LoaderFactory.CreateStreamLoader(new MemoryStream(data)));
                    points.AddRange(stl.Vertices.Select(v => new Point(v.X, v.Y, v.Z)));
                    triangles.AddRange(stl.Triangles);
                    break;
                case ".gltf":
                case ".glb":
                    var files = new Dictionary<string, ArraySegment<byte>> { [fileName] = data };
                    ModelRoot gltf = ReadContext.CreateFromDictionary(files, false).ReadSchema2(fileName);
                    foreach (Node node in Node.Flatten(gltf.DefaultScene).Where(n => n.Mesh != null))
                        foreach (MeshPrimitive primitive in node.Mesh.Primitives)
                        {
                            triangles.AddRange(primitive.GetTriangleIndices().SelectMany(t => new[] { t.A, t.B, t.C }).Select(i => points.Count + i));
                            points.AddRange(primitive.GetVertexAccessor("POSITION").AsVector3Array().Select(p => Point.Transform(p, node.WorldMatrix)));
                        }
                    break;
                default:
                    return;
            }
            // Reversing the list turns each triangle's winding too.
            triangles.Reverse();
            Vector3[] vertices = points.Select(p => new Vector3(-p.X, p.Y, p.Z)).ToArray();
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = fileName, indexFormat = vertices.Length > 65535 ? UnityEngine.Rendering.IndexFormat.UInt32 : UnityEngine.Rendering.IndexFormat.UInt16, vertices = vertices, triangles = triangles.ToArray() };
            model.AddComponent<MeshRenderer>();
        }
    }
}
