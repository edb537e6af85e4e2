/*
 * Moves the player rig between ViveWalkPoints. It glides toward the target and turns on motion
 * blur and depth of field for the length of the move. MoveToStartPoint must run before WalkTo,
 * because WalkTo calls OnPlayerExit on the current point. Points show and hide their neighbours,
 * so only the points reachable from where the player stands are visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class ViveWalk : MonoBehaviour
{
    public static ViveWalk Instance { get; private set; }

    public PostProcessVolume effects;

    public ViveWalkPoint CurrentLookTeleportPoint { get; private set; }

    public ViveWalkPoint startPoint;
    public float speedMultiply;
    public AnimationCurve speedCurve;

    private Vector3 currentSpeed;
    private bool hasWalkRoutine;

    private MotionBlur effectBlur;
    private DepthOfField effectDof;

    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        // TryGetSettings leaves the field null when the profile lacks that effect, which is why
        // Walk checks each one before using it.
        effects.profile.TryGetSettings(out effectBlur);
        effects.profile.TryGetSettings(out effectDof);
    }

    public void MoveToStartPoint()
    {
        if (startPoint)
        {
            transform.position = startPoint.transform.position;

            // FindObjectsOfType returns only active objects, so this hides every point that is
            // still visible before the start point shows its neighbours.
            ViveWalkPoint[] allPoints = FindObjectsOfType<ViveWalkPoint>();

            foreach (ViveWalkPoint walkPoint in allPoints)
            {
                walkPoint.HidePoint();
            }

            startPoint.OnPlayerEnter();
            CurrentLookTeleportPoint = startPoint;
        }
    }

    public void WalkTo(ViveWalkPoint target)
    {
        // Requests made while a walk is running are ignored.
        if (hasWalkRoutine == false)
        {
            // Hides the points around the old position, including the target. The target's
            // neighbours are shown again when the walk ends.
            CurrentLookTeleportPoint.OnPlayerExit();
            CurrentLookTeleportPoint = target;
            StartCoroutine(Walk());
        }
    }

    private IEnumerator Walk()
    {
        hasWalkRoutine = true;

        if(effectBlur) effectBlur.enabled.Override(true);
        if(effectDof) effectDof.enabled.Override(true);

        // If the target is within 0.01 units, the loop never runs and the walk ends at once.
        float distanceFull = Vector3.Distance(this.transform.position, CurrentLookTeleportPoint.transform.position);
        float distanceCurrent = distanceFull;

        while (Vector3.Distance(transform.position, CurrentLookTeleportPoint.transform.position) > 0.01f)
        {
            distanceCurrent = Vector3.Distance(transform.position, CurrentLookTeleportPoint.transform.position);
            // Progress runs from 0 to 1 and picks the curve value. The step is curve × full
            // distance × speedMultiply × frame time: with full 10, current 5, curve 1 and
            // multiplier 0.2, that is 2 units per second.
            transform.position = Vector3.MoveTowards(this.transform.position, CurrentLookTeleportPoint.transform.position,
                speedCurve.Evaluate(1 - (distanceCurrent / distanceFull)) * distanceFull * speedMultiply * Time.deltaTime);

            yield return null;
        }

        if (effectBlur) effectBlur.enabled.Override(false);
        if (effectDof) effectDof.enabled.Override(false);

        CurrentLookTeleportPoint.OnPlayerEnter();

        hasWalkRoutine = false;
    }
}
