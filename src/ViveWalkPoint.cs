/*
 * A node in a walk graph. It draws gizmos for its links and shows or hides its connected points as
 * the player arrives or leaves. Arrivals and departures go through the ViveWalk singleton.
 */
using UnityEngine;

public class ViveWalkPoint : MonoBehaviour
{
    public ViveWalkPoint[] connectedPoints;

    public void OnDrawGizmosSelected()
    {
        // The sphere and lines are drawn one unit above the point so they are easier to see.
        Gizmos.DrawSphere(transform.position + Vector3.up * 1, 0.5f);

        foreach(ViveWalkPoint point in connectedPoints)
        {
            if (point != null)
            {
                Gizmos.DrawLine(transform.position + Vector3.up * 1, point.transform.position + Vector3.up * 1);
            }
        }
    }

    public void WalkPlayerToThis()
    {
        // Needs ViveWalk.Instance to exist; the walk is ignored while another is running.
        ViveWalk.Instance.WalkTo(this);
    }

    /// <summary>
    /// The point the player stands on hides itself, and only its connected points become visible.
    /// Null links are skipped.
    /// </summary>
    public void OnPlayerEnter()
    {
        foreach (ViveWalkPoint point in connectedPoints)
        {
            if (point != null)
            {
                point.ShowPoint();
            }
        }
        HidePoint();
    }

    /// <summary>
    /// Hides every connected point and this point itself.
    /// </summary>
    public void OnPlayerExit()
    {
        foreach (ViveWalkPoint point in connectedPoints)
        {
            if (point != null)
            {
                point.HidePoint();
            }
        }
        HidePoint();
    }

    public void ShowPoint()
    {
        gameObject.SetActive(true);
    }

    public void HidePoint()
    {
        gameObject.SetActive(false);
    }
}
