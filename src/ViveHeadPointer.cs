/*
 * Gaze selection: a ray from this transform picks a VivePointerTarget, and looking at it for
 * activationTime seconds clicks it. Hover enter and exit are sent as the target under the ray
 * changes, and the optional visualizer image fills to show progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViveHeadPointer : MonoBehaviour
{
    public float activationTime;
    public LayerMask pointerMask;
    public float pointerMaxDistance;
    public Image visualizer;
    
    /// <summary>
    /// The target currently hovered, or null. Together with timer, it holds dwell progress across
    /// frames.
    /// </summary>
    private VivePointerTarget currentTarget;
    private float timer = 0;

    public void Update()
    {
        if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hitInfo, pointerMaxDistance, pointerMask))
        {
            if (hitInfo.collider.gameObject.GetComponent<VivePointerTarget>())
            {
                // Moving straight from one target to another ends the old hover and resets
                // progress before the new hover begins.
                if (currentTarget != hitInfo.collider.gameObject.GetComponent<VivePointerTarget>())
                {
                    if (currentTarget != null)
                    {
                        currentTarget.OnPointerHoverExit();
                        timer = 0;

                        if (visualizer)
                        {
                            visualizer.fillAmount = 0;
                        }
                    }
                    currentTarget = hitInfo.collider.gameObject.GetComponent<VivePointerTarget>();
                    currentTarget.OnPointerHoverEnter();
                }

                timer += Time.deltaTime;

                if (visualizer)
                {
                    // Fill is the share of the dwell time that has passed: with activationTime 2,
                    // one second gives 0.5.
                    visualizer.fillAmount = timer / activationTime;
                }

                // The timer resets after a click, so looking for longer clicks again every
                // activationTime seconds.
                if (timer >= activationTime)
                {
                    hitInfo.collider.gameObject.GetComponent<VivePointerTarget>().OnPointerClick();
                    timer = 0;

                    if (visualizer)
                    {
                        visualizer.fillAmount = 0;
                    }
                }
            }
            else
            {
                // The ray hit something that is not a target, which counts as leaving the current
                // target.
                if (currentTarget != null)
                {
                    currentTarget.OnPointerHoverExit();
                    timer = 0;

                    if (visualizer)
                    {
                        visualizer.fillAmount = 0;
                    }

                    currentTarget = null;
                }
            }
        }
        else
        {
            // The ray hit nothing within range, so the hover ends in the same way.
            if (currentTarget != null)
            {
                currentTarget.OnPointerHoverExit();
                timer = 0;

                if (visualizer)
                {
                    visualizer.fillAmount = 0;
                }

                currentTarget = null;
            }
        }
    }
}
