using System.Text;
using UnityEngine;
using Valve.VR;

[RequireComponent(typeof(SteamVR_TrackedObject))]

public class TrackerFinder : MonoBehaviour
{
	private bool setupOk;
	private SteamVR_TrackedObject svrto;

	private void Start()
	{
		svrto = GetComponent<SteamVR_TrackedObject>();

		StringBuilder tons = new StringBuilder(128);
		ETrackedPropertyError tpe = ETrackedPropertyError.TrackedProp_Success;

		for (uint i = 0; i < 17u; ++i)
		{
			tons.Clear();
			// Start gives up if OpenVR isn't running; Update keeps retrying each frame until a
			// tracker is found.
			if (OpenVR.System == null) return;
			OpenVR.System.GetStringTrackedDeviceProperty(i, ETrackedDeviceProperty.Prop_RenderModelName_String, tons, 128, ref tpe);
			if (OpenVR.System.GetTrackedDeviceClass(i) == ETrackedDeviceClass.GenericTracker)
			{
				Debug.Log(tons.ToString());
				svrto.index = (SteamVR_TrackedObject.EIndex)(int)i;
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

		StringBuilder tons = new StringBuilder(128);
		ETrackedPropertyError tpe = ETrackedPropertyError.TrackedProp_Success;

		for (uint i = 0; i < 17u; ++i)
		{
			tons.Clear();
			if (OpenVR.System == null) { }
			else
			{
				OpenVR.System.GetStringTrackedDeviceProperty(i, ETrackedDeviceProperty.Prop_RenderModelName_String, tons, 128, ref tpe);

				// Also accepts devices whose render model name contains "tracker_vive".
				if (OpenVR.System.GetTrackedDeviceClass(i) == ETrackedDeviceClass.GenericTracker || tons.ToString().Contains("tracker_vive"))
				{
					Debug.Log(tons.ToString());
					svrto.index = (SteamVR_TrackedObject.EIndex)(int)i;
					setupOk = true;
					break;
				}
			}
		}
	}
}
