/*
 * Declares an empty MonoBehaviour with no fields or behaviour yet.
 */
using UnityEngine;
using System.Net.Sockets;

public class TanodaServer : MonoBehaviour
{
}
