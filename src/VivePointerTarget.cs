/*
 * Receives hover and click calls from the head pointer and passes them on as UnityEvents. It also
 * drives a hover highlight through the material's _FresnelPower value.
 */
using UnityEngine;
using UnityEngine.Events;

public class VivePointerTarget : MonoBehaviour
{
    public UnityEvent onPointerHoverEnter;
    public UnityEvent onPointerHoverExit;
    public UnityEvent onPointerClick;

    private Material myMaterial;

    private float fillRateTarget;
    private float fillRate;

    public void Awake()
    {
        // Creates any missing events, so the Invoke calls below never meet a null.
        if (onPointerHoverEnter == null)
        {
            onPointerHoverEnter = new UnityEvent();
        }
        if (onPointerHoverExit == null)
        {
            onPointerHoverExit = new UnityEvent();
        }
        if (onPointerClick == null)
        {
            onPointerClick = new UnityEvent();
        }

        // Reading Renderer.material gives this object its own material copy, so the highlight
        // affects only this object. A Renderer must be on the same object.
        myMaterial = GetComponent<Renderer>().material;
    }

    public void OnPointerHoverEnter()
    {
        onPointerHoverEnter.Invoke();
        fillRateTarget = 1;
    }
    public void OnPointerHoverExit()
    {
        onPointerHoverExit.Invoke();
        fillRateTarget = 0;
        // The highlight drops at once on exit but builds up gradually on enter.
        fillRate = 0;
    }
    public void OnPointerClick()
    {
        onPointerClick.Invoke();
    }

    public void Update()
    {
        // fillRate moves at one unit per second, so the full highlight takes one second. Power
        // goes from 2 to 0, so 0.5 gives 1.
        fillRate = Mathf.MoveTowards(fillRate, fillRateTarget, Time.deltaTime);

        if (myMaterial.HasProperty("_FresnelPower"))
        {
            myMaterial.SetFloat("_FresnelPower", Mathf.Lerp(2, 0, fillRate));
        }
    }
}
