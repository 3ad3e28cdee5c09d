/*
 * Greets the player with the chosen level on the start screen and fires OnStart when start is
 * called. In editor mode the canvas is hidden in Start. Once a level name is set, Update rewrites
 * the greeting every frame, in Hungarian when language 0 is selected and in English otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartCanvas : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent OnStart;
    public Text text;

    public GameObject canvas;

    // Start is called before the first frame update
    void Start()
    {
        if (GILES.pb_MonoBehaviourSingleton<SavedUser>.instance.isEditor)
        {
            canvas.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GILES.pb_MonoBehaviourSingleton<SavedUser>.instance.levelName != null)
        {
            if (LanguageSelector.Instance.selectedLang == 0)
            {
                text.text = "Üdvözöljük! Ön a " + GILES.pb_MonoBehaviourSingleton<SavedUser>.instance.levelName + " jelenetet választotta. Kezdéshez nyomja meg a Start gombot";
            }
            else
            {
                text.text = "Welcome! You have chosen the " + GILES.pb_MonoBehaviourSingleton<SavedUser>.instance.levelName + " scene. To start, press the start button!";
            }
        }
    }

    /// <summary>
    /// This lowercase public method is separate from Unity's Start and only invokes the OnStart
    /// event.
    /// </summary>
    public void start()
    {
        OnStart.Invoke();
    }
}
