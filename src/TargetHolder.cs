/*
 * Carries a single public integer, targetIndex, with no behaviour of its own.
 */
using UnityEngine;

public class TargetHolder : MonoBehaviour
{
    public int targetIndex;
}
