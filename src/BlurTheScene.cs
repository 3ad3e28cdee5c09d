/*
 * Shows a blurred overlay while an external process runs and removes it on request. showBlur turns
 * on the canvas, fades the blur in over half a second, sets the command text and cycles three
 * sound indicators until the process exits. hideBlur fades out and then turns the canvas off.
 * Every frame, Update moves the heights of the Elements bars toward random targets. Start stores
 * the component in the static Instance so other code can reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlurTheScene : MonoBehaviour
{

    public GameObject canvas;
    public GameObject blurImage;
    public GameObject blurImage2;
    public GameObject blur;
    
    public GameObject Sound2;
    public GameObject Sound3;
    public GameObject Sound4;
    
    public GameObject[] Elements;

    public GameObject OtherElements;
    
    /// <summary>
    /// The starting value is overwritten in Update before it is used.
    /// </summary>
    private float random = 40f;

    public static BlurTheScene Instance;
    public Text Command;
    private Coroutine fade;
    
    // Start is called before the first frame update
    public void Start()
    {
        Instance = this;
    }

    // Update is called once per frame
    public void Update()
    {
        for (int i = 0; i < Elements.Length; i++)
        {
            // A new target between 10 and 200 is drawn every frame. The Lerp moves the height part
            // of the way toward it, about a sixth of the gap per frame at 60 fps, which makes the
            // bars jitter.
            random = Random.Range(10f,200f);
            Vector2 v = Elements[i].GetComponent<RectTransform>().sizeDelta;
            v.y = Mathf.Lerp(v.y, random, Time.deltaTime * 10);
            Elements[i].GetComponent<RectTransform>().sizeDelta = v;
        }
    }

    private void OnDisable()
    {
    }

    public void showBlur(System.Diagnostics.Process p,string text)
    {
        canvas.SetActive(true);
        OtherElements.SetActive(true);
        // The running fade is stopped before a new one starts, so two SetAlpha coroutines never
        // write the alpha at once. The field fade always holds the latest one.
        if (fade != null) StopCoroutine(fade);
        fade = StartCoroutine(SetAlpha(0,1f, false));
        // The Speaker coroutine is not stored, so it runs until p exits whether or not hideBlur is
        // called.
        StartCoroutine(Speaker(p));
        Command.text = text;
    }
    
    public void hideBlur()
    {
        OtherElements.SetActive(false);
        if (fade != null) StopCoroutine(fade);
        fade = StartCoroutine(SetAlpha(1,0f,true));
    }

    private IEnumerator SetAlpha(float startAlpha, float endAlpha, bool hide)
    {
        Debug.Log("szia");
        
        yield return null;
        float time = 0;
        float duration = 0.5f;
        CanvasGroup canvasGroup = blurImage.GetComponent<CanvasGroup>();
        Material blurMaterial = blur.GetComponent<Image>().material;
        Color color = blurImage2.GetComponent<Image>().material.GetColor("_Color");
        // On the last frame, time / duration can pass 1, but Mathf.Lerp clamps t, so the alpha
        // lands exactly on endAlpha. _BumpAmt follows the alpha across 0 to 10.
        while (time <= duration)
        {
            time += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, time / duration);
            blurMaterial.SetFloat("_BumpAmt",canvasGroup.alpha * 10f);
            // Up to 155 of 255, written back to the second image's material.
            color.a = canvasGroup.alpha * 155f / 255f;
            blurImage2.GetComponent<Image>().material.SetColor("_Color", color);
            yield return null;
        }

        // The canvas is turned off only after a fade-out finishes, so the fade stays visible.
        if (hide) canvas.SetActive(false);
    }

    private IEnumerator Speaker(System.Diagnostics.Process p)
    {
        // Each pass turns on indicators 2, 3 and 4 one at a time, 0.5 s apart, then turns all
        // three off and waits 0.5 s, which gives a cycle of about 2 s. HasExited is checked only
        // between passes.
        while (!p.HasExited)
        {
            if (!Sound2.activeInHierarchy)
            {
                Sound2.SetActive(true); 
                yield return new WaitForSeconds(0.5f);
            }
            if (!Sound3.activeInHierarchy)
            {
                Sound3.SetActive(true); 
                yield return new WaitForSeconds(0.5f);
            }
            if (!Sound4.activeInHierarchy)
            {
                Sound4.SetActive(true); 
                yield return new WaitForSeconds(0.5f);
            }
                
            if (Sound2.activeInHierarchy && Sound3.activeInHierarchy && Sound4.activeInHierarchy)
            {
                Sound2.SetActive(false);
                Sound3.SetActive(false);
                Sound4.SetActive(false);
                yield return new WaitForSeconds(0.5f);
            }   
            
        }
    }
}
