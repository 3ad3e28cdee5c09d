// Stand-in for the CAD loader library (outside package): a body a parser fills.
using System.Collections.Generic;
using AForge.Math;
using BasicLoader.Interface;

namespace BasicLoader
{
    public class Part : IPart
    {
        public List<Vector3> Vertices { get; } = new List<Vector3>();

        public List<int> Triangles { get; } = new List<int>();

        public Vector3 Position { get; set; }

        public Matrix3x3 Rotation { get; set; } = Matrix3x3.Identity;
    }
}
