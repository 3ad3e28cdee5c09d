/*
 * Keeps one instance across scene loads. The first Awake claims the static slot, marks it
 * DontDestroyOnLoad and renames its object; later copies destroy their whole GameObject.
 */
using UnityEngine;

public class ViveSR_SRworkManager : MonoBehaviour {
    private static ViveSR_SRworkManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
            this.name = "[SRwork_FrameWork]";
        }
        else
        {
            if (this != instance)
                Destroy(this.gameObject);
        }
    }
}
