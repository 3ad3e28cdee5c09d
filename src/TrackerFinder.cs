/*
 * Points the SteamVR_TrackedObject at the first generic tracker in device slots 0 to 16. Start
 * scans once and gives up at once if OpenVR is not running. Until a match is found, Update rescans
 * every frame and also accepts devices whose render model name contains "tracker_vive".
 */
using System.Text;
using UnityEngine;
using Valve.VR;

[RequireComponent(typeof(SteamVR_TrackedObject))]

public class TrackerFinder : MonoBehaviour
{
	private bool setupOk;
	private SteamVR_TrackedObject trackedObject;

	private void Start()
	{
		trackedObject = GetComponent<SteamVR_TrackedObject>();

		StringBuilder modelName = new StringBuilder(128);
		ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;

		for (uint i = 0; i < 17u; ++i)
		{
			modelName.Clear();
			if (OpenVR.System == null) return;
			// The model name is read into a 128-character buffer, and the error code is not
			// checked.
			OpenVR.System.GetStringTrackedDeviceProperty(i, ETrackedDeviceProperty.Prop_RenderModelName_String, modelName, 128, ref error);
			if (OpenVR.System.GetTrackedDeviceClass(i) == ETrackedDeviceClass.GenericTracker)
			{
				Debug.Log(modelName.ToString());
				trackedObject.index = (SteamVR_TrackedObject.EIndex)i;
				setupOk = true;
				break;
			}
		}
	}

	private void Update()
	{
		if (setupOk)
		{
			return;
		}

		StringBuilder modelName = new StringBuilder(128);
		ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;

		for (uint i = 0; i < 17u; ++i)
		{
			modelName.Clear();
			// With no OpenVR system every slot is skipped this frame and tried again next frame.
			if (OpenVR.System == null) { }
			else
			{
				OpenVR.System.GetStringTrackedDeviceProperty(i, ETrackedDeviceProperty.Prop_RenderModelName_String, modelName, 128, ref error);

				if (OpenVR.System.GetTrackedDeviceClass(i) == ETrackedDeviceClass.GenericTracker || modelName.ToString().Contains("tracker_vive"))
				{
					Debug.Log(modelName.ToString());
					trackedObject.index = (SteamVR_TrackedObject.EIndex)i;
					setupOk = true;
					break;
				}
			}
		}
	}
}
