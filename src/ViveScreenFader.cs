/*
 * Full-screen fade done by changing the alpha of this renderer's material colour. Fades run as
 * coroutines and only one runs at a time. Instance points to the most recently awakened fader, so
 * other code can reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ViveScreenFader : MonoBehaviour
{
    public static ViveScreenFader Instance { get; private set; }

    public bool autoFadeAtStart;

    private Material mat;
    /// <summary>
    /// Only the RGB parts are used. Before SetColor runs, this is the default Color, which is
    /// black.
    /// </summary>
    private Color fadeColor;
    private bool hasFade;

    public void Awake()
    {
        Instance = this;
        mat = GetComponent<Renderer>().material;
    }

    public void Start()
    {
        // Starts fully covered and fades to clear over one second.
        if(autoFadeAtStart == true)
        {
            SoundFader.isFaded = false;
            SetFade(1);
            StartFade(1, 0, 1);
        }            
    }

    public void SetFade(float alpha)
    {
        mat.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
    }

    /// <summary>
    /// Changes the tint but keeps the current alpha, so a fade in progress keeps its opacity.
    /// </summary>
    public void SetColor(Color newColor)
    {
        fadeColor = new Color(newColor.r, newColor.g, newColor.b);
        SetFade(mat.color.a);
    }

    public void StartFade(float from, float to, float time)
    {
        // Requests made while a fade is running are ignored rather than queued.
        if(hasFade == false)
        {
            StartCoroutine(Fade(from, to, time));
        }
    }

    private IEnumerator Fade(float from, float to, float time)
    {
        hasFade = true;
        float timer = 0;
        SetFade(from);

        // With time 1, after 0.25 s the alpha from 1 to 0 is 0.75. A time of zero skips the loop.
        while(timer < time)
        {
            SetFade(Mathf.Lerp(from, to, timer / time));
            timer += Time.deltaTime;
            yield return null;
        }

        // Sets the exact end value, because the last frame of the loop usually stops short of it.
        SetFade(to);

        // After fading to clear, the tint goes back to black for the next fade-in.
        if(to == 0)
        {
            SetColor(Color.black);
        }

        hasFade = false;
    }
}
