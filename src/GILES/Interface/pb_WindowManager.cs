/*
 * A MonoBehaviour with no members, usable only as a component attached to a GameObject.
 */
using UnityEngine;

namespace GILES.Interface
{
	public class pb_WindowManager : MonoBehaviour
    {
    }
}
