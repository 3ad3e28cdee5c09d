// Stand-in for the CAD loader library (outside package): a loaded model, as one triangle mesh and,
// for files with several bodies, one part per body.
using System.Collections.Generic;

namespace BasicLoader.Interface
{
    public interface IModel
    {
        List<AForge.Math.Vector3> Vertices { get; }

        List<int> Triangles { get; }

        List<Facet> Facets { get; }

        List<IPart> Parts { get; }
    }
}
