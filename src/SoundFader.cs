/*
 * Fades all game audio: the static isFaded is shared by every instance, and each frame moves
 * AudioListener.volume toward 0 or 1 at fadeSpeed per second.
 */
using UnityEngine;

public class SoundFader : MonoBehaviour
{
    public static bool isFaded;
    public float fadeSpeed;

    public void Start()
    {
        UnfadeSounds();
    }

    public void Update()
    {
        AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, isFaded ? 0.0f : 1.0f, Time.deltaTime * fadeSpeed);
    }
    public void FadeSounds()
    {
        isFaded = true;
    }

    public void UnfadeSounds()
    {
        isFaded = false;
    }
}
