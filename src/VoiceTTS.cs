/*
 * Declares an empty MonoBehaviour that has no fields or methods.
 */
using UnityEngine;
using UnityEngine.Networking;


public class VoiceTTS : MonoBehaviour
{
}
