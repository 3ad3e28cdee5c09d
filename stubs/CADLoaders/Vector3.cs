// Stand-in for AForge.NET's math library (outside package), as the CAD loaders use it: a 3D vector.
namespace AForge.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
