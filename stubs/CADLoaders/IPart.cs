// Stand-in for the CAD loader library (outside package): one body of a model, a triangle mesh in
// the body's own space placed by Position and Rotation.
using System.Collections.Generic;
using AForge.Math;

namespace BasicLoader.Interface
{
    public interface IPart
    {
        List<Vector3> Vertices { get; }

        List<int> Triangles { get; }

        Vector3 Position { get; }

        Matrix3x3 Rotation { get; }
    }
}
