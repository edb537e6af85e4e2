/*
 * Opens and closes a single or double door by turning its pivots smoothly when an object tagged
 * PlayerBody enters or leaves the trigger, within the limits set by useCondition. Every open or
 * close request stops any running UseDoor coroutine and starts a new one toward targetAngle. The
 * door plays its open sound when it starts from fully closed and its close sound when it comes to
 * rest closed. In FixOpenUntilUserTrigger mode the door stays open until the player enters it or
 * looks at it for over two seconds; it then closes and becomes Locked.
 */
using System.Collections;

using UnityEngine;

public class DoorAutoUse : MonoBehaviour {

    public enum DoorUseCondition {
        TwoWay, OnlyFront, OnlyBack, Locked, FixOpen, FixOpenUntilUserTrigger
    }

    public Transform doorPivotL;
    public Transform doorPivotR;
    public AudioSource soundSource;

    public DoorUseCondition useCondition;
    public AudioClip soundOpen;
    public AudioClip soundClose;
    public float maxOpenAngle;
    public float smooth;

    private float currentAngle;
    private float targetAngle;
    /// <summary>
    /// SmoothDampAngle keeps its speed here, and restarts keep it too, so a door that reverses
    /// mid-swing carries on from its current speed.
    /// </summary>
    private float velocityAngle;

    private Coroutine routineUseDoor;

    /// <summary>
    /// Seconds of unbroken looking at the door, reset as soon as the view moves away.
    /// </summary>
    private float lookCloseDoorTimer;

    [SerializeField]
    private bool Reverse;

    public void Update() {
        if(useCondition != DoorUseCondition.FixOpenUntilUserTrigger) {
            return;
        }
        CloseDoorAtLookAt();
    }

    public void OnTriggerEnter(Collider other) {
        if(other.tag != "PlayerBody") {
            return;
        }

        if (useCondition != DoorUseCondition.TwoWay) {
            if(useCondition == DoorUseCondition.Locked || useCondition == DoorUseCondition.FixOpen) {
                return;
            }

            if(useCondition == DoorUseCondition.FixOpenUntilUserTrigger) {
                useCondition = DoorUseCondition.Locked;
                ForceCloseDoor();
                return;
            }

            // A Dot of zero or more means the player is on the forward side of the door or level
            // with its plane; OnlyFront opens only in that case and OnlyBack only in the mirror
            // case, so a value of exactly 0 passes both.
            Vector3 dirToPlayer = (other.transform.position - transform.position).normalized;

            if (useCondition == DoorUseCondition.OnlyFront) {
                if (Vector3.Dot(transform.forward, dirToPlayer) < 0.0f) {
                    return;
                }
            }

            if (useCondition == DoorUseCondition.OnlyBack) {
                if (Vector3.Dot(-transform.forward, dirToPlayer) < 0.0f) {
                    return;
                }
            }
        }

        targetAngle = maxOpenAngle;

        // Stopping the old coroutine first means only one routine writes currentAngle at a time.
        if (routineUseDoor != null) {
            StopCoroutine(routineUseDoor);
        }
        routineUseDoor = StartCoroutine(UseDoor());
    }

    public void OnTriggerExit(Collider other) {
        if (other.tag != "PlayerBody") {
            return;
        }

        // OnlyFront and OnlyBack doors close on exit, whichever side the player leaves by.
        if (useCondition == DoorUseCondition.Locked || useCondition == DoorUseCondition.FixOpen) {
            return;
        }

        targetAngle = 0.0f;

        if (routineUseDoor != null) {
            StopCoroutine(routineUseDoor);
        }
        routineUseDoor = StartCoroutine(UseDoor());
    }

    public void ForceOpenDoor() {
        targetAngle = maxOpenAngle;

        if (routineUseDoor != null) {
            StopCoroutine(routineUseDoor);
        }
        routineUseDoor = StartCoroutine(UseDoor());
    }

    public void ForceCloseDoor() {
        targetAngle = 0.0f;

        if (routineUseDoor != null) {
            StopCoroutine(routineUseDoor);
        }
        routineUseDoor = StartCoroutine(UseDoor());
    }

    public IEnumerator UseDoor() {

        // The open sound plays only on a swing from fully closed to full open, so reversing
        // mid-swing does not play it again.
        if(targetAngle == maxOpenAngle && currentAngle == 0.0f && soundSource != null && soundOpen != null) {
            soundSource.PlayOneShot(soundOpen);
        }

        while (currentAngle != targetAngle) {
            currentAngle = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref velocityAngle, smooth);
            // SmoothDampAngle only approaches its target, so snapping within 0.5 degrees lets the
            // loop end.
            if (Mathf.Abs(currentAngle - targetAngle) < 0.5f) {
                currentAngle = targetAngle;
            }

            if (doorPivotL) {
                // With maxOpenAngle 90 and Reverse false, the left pivot goes to y 90 and the
                // right to y -90, so the leaves open mirror-wise; x and z are kept.
                doorPivotL.localRotation = Quaternion.Euler(doorPivotL.localRotation.eulerAngles.x, currentAngle * (Reverse ? -1 : 1), doorPivotL.localRotation.eulerAngles.z);
            }

            if (doorPivotR) {
                doorPivotR.localRotation = Quaternion.Euler(doorPivotR.localRotation.eulerAngles.x, -currentAngle * (Reverse ? -1 : 1), doorPivotR.localRotation.eulerAngles.z);
            }

            yield return null;
        }
        if (targetAngle == 0.0f && currentAngle == 0.0f && soundSource != null && soundClose != null) {
            soundSource.PlayOneShot(soundClose);
        }
        routineUseDoor = null;
        yield break;
    }

    private void CloseDoorAtLookAt() {
        Vector3 dirToDoor = (transform.position - Camera.main.transform.position).normalized;
        // The door counts as looked at when it lies within 30 degrees of the camera's forward
        // direction.
        if (Vector3.Angle(dirToDoor, Camera.main.transform.forward) < 30.0f) {
            lookCloseDoorTimer += Time.deltaTime;
        }
        else {
            lookCloseDoorTimer = 0.0f;
        }
        // After more than 2 seconds of looking, the door locks and closes, and Update returns
        // early from then on.
        if (lookCloseDoorTimer > 2.0f) {
            useCondition = DoorUseCondition.Locked;
            ForceCloseDoor();
        }
    }
}
