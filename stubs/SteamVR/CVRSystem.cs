// Stand-in for the OpenVR runtime interface (outside package): the tracked-device table, which
// the host fills in place of a VR runtime.
using System.Text;

namespace Valve.VR
{
    public class CVRSystem
    {
        public const int MaxDeviceCount = 64;

        public readonly ETrackedDeviceClass[] deviceClass = new ETrackedDeviceClass[MaxDeviceCount];
        public readonly string[] renderModelName = new string[MaxDeviceCount];
        public readonly EDeviceActivityLevel[] activityLevel = new EDeviceActivityLevel[MaxDeviceCount];

        /// <summary>
        /// Only the render model name is known; the value is cut to the buffer size and its length
        /// returned.
        /// </summary>
        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            string value = unDeviceIndex < MaxDeviceCount && prop == ETrackedDeviceProperty.Prop_RenderModelName_String ? renderModelName[unDeviceIndex] ?? "" : "";
            if (value.Length >= unBufferSize)
            {
                value = value.Substring(0, (int)unBufferSize - 1);
            }
            pchValue.Clear().Append(value);
            pError = ETrackedPropertyError.TrackedProp_Success;
            return (uint)value.Length;
        }

        public ETrackedDeviceClass GetTrackedDeviceClass(uint unDeviceIndex)
        {
            return unDeviceIndex < MaxDeviceCount ? deviceClass[unDeviceIndex] : ETrackedDeviceClass.Invalid;
        }

        public EDeviceActivityLevel GetTrackedDeviceActivityLevel(uint unDeviceId)
        {
            return unDeviceId < MaxDeviceCount ? activityLevel[unDeviceId] : EDeviceActivityLevel.k_EDeviceActivityLevel_Idle;
        }
    }
}
