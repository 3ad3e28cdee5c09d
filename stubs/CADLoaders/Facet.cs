// Stand-in for the CAD loader library (outside package): one triangle of a model with its normal.
using AForge.Math;

namespace BasicLoader.Interface
{
    public struct Facet
    {
        public Vector3 Normal;
        public Vector3 A;
        public Vector3 B;
        public Vector3 C;
    }
}
