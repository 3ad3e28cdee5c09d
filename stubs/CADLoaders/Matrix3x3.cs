// Stand-in for AForge.NET's math library (outside package), as the CAD loaders use it: a 3x3
// rotation matrix, Vrc being row r, column c.
namespace AForge.Math
{
    public struct Matrix3x3
    {
        public float V00, V01, V02;
        public float V10, V11, V12;
        public float V20, V21, V22;

        public static Matrix3x3 Identity => new Matrix3x3 { V00 = 1, V11 = 1, V22 = 1 };

        /// <summary>
        /// Angles in radians of the rotation R = Ry(yaw) * Rx(pitch) * Rz(roll). At pitch ±90°
        /// yaw and roll turn about the same axis; roll is then 0.
        /// </summary>
        public void ExtractYawPitchRoll(out float yaw, out float pitch, out float roll)
        {
            float sinPitch = System.Math.Clamp(-V12, -1f, 1f);
            pitch = (float)System.Math.Asin(sinPitch);
            if (System.Math.Abs(sinPitch) > 0.99999f)
            {
                yaw = (float)System.Math.Atan2(-V20, V00);
                roll = 0f;
            }
            else
            {
                yaw = (float)System.Math.Atan2(V02, V22);
                roll = (float)System.Math.Atan2(V10, V11);
            }
        }
    }
}
