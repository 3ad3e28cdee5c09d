using UnityEngine;

/// <summary>
/// After the level ends, shows restartTarget; looking at it for gazeTime seconds replays the level.
/// </summary>
public class GazeRestarter : MonoBehaviour
{
    public GameObject restartTarget;
    public float gazeTime = 2f;

    bool ended;
    float watched;

    public void OnLevelEnded()
    {
        ended = true;
        watched = 0;
        restartTarget.SetActive(true);
    }

    void Update()
    {
        if (!ended)
        {
            return;
        }

        watched = GazePickupHelper.instance.target == restartTarget ? watched + Time.deltaTime : 0;
        if (watched >= gazeTime)
        {
            ended = false;
            restartTarget.SetActive(false);
            ReplayLogic.instance.ReplayLevel();
        }
    }
}
