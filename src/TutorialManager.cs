/*
 * Holds the tutorial's inspector references and private progress fields. It has no methods, so
 * none of the flags or timers change here. holdTime is internal, so Unity does not serialize it,
 * and it stays at 2 unless code sets it.
 */
using GILES;
using UnityEngine;
using UnityEngine.SceneManagement;


public class TutorialManager : MonoBehaviour
{
    internal float holdTime = 2f;
    public GameObject player;
    public GameObject cube;
    public GameObject Table;
    public GameObject clone;
    public GameObject target;
    Vector3 playerOriginalPos;
    Vector3 playerOriginalRot;
    bool isHighlight;
    bool first;
    bool second;
    bool third;
    bool fourth;
    bool rotated;
    bool activated;
    bool once;
    bool attachedToHand;
    GameObject ProgressCanvas;
    float currTime;
    public Material highlightMaterial;
    public Material originalHighlight;
    bool inProgress;
    Transform originalProgressParent;
    Camera VRCamera;
    float realTime;
    bool endOfProcess;
}
