// Stand-in for the CAD loader library (outside package): the model a parser fills.
using System.Collections.Generic;
using AForge.Math;
using BasicLoader.Interface;

namespace BasicLoader
{
    public class Model : IModel
    {
        public List<Vector3> Vertices { get; } = new List<Vector3>();

        public List<int> Triangles { get; } = new List<int>();

        public List<Facet> Facets { get; } = new List<Facet>();

        public List<IPart> Parts { get; } = new List<IPart>();
    }
}
