/*
 * Drives a wandering pedestrian. Start snaps the object onto the navmesh, turns on walking and
 * picks a destination 8 units in front of a random place. Each physics step feeds the agent's
 * local velocity to the animator, and picks a new target once the agent is within stopDistance of
 * it or has had no path for longer than maxPathlessWaitTime. DisableAI stops the agent, animator
 * and this component, then pushes the child rigidbodies forward.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class PS_AI : MonoBehaviour
{
    public float stopDistance = 1f;
    public float maxPathlessWaitTime = 10f;

    NavMeshAgent person;
    Animator personMovement;

    Vector3 currentTargetPos;

    float pathlessWaitStartTime;

    public void Start()
    {
        InitializeAI();

        personMovement = GetComponent<Animator>();
        personMovement.SetBool("Walk", true);

        RequestNewTargetPos();
    }

    public void FixedUpdate()
    {
        if (!person.hasPath)
        {
            // The wait is measured from the last step that had a path or the last target request.
            // With the default 10, more than 10 s without a path asks for a new target.
            if (Time.time - pathlessWaitStartTime > maxPathlessWaitTime)
                RequestNewTargetPos();
            return;
        }

        pathlessWaitStartTime = Time.time;

        Vector3 localVelocity = transform.InverseTransformVector(person.velocity);
        // Dividing by walkSpeed normalises the blend inputs, e.g. a local forward speed of 0.75
        // with walkSpeed 1.5 gives 0.5.
        personMovement.SetFloat("WalkDirection", localVelocity.z / PS_Config.walkSpeed);
        personMovement.SetFloat("WalkSide", localVelocity.x / PS_Config.walkSpeed);

        // Projecting onto the ground plane ignores height, so slopes or raised targets don't stop
        // the arrival check.
        if (Vector3.ProjectOnPlane(currentTargetPos - transform.position, Vector3.up).magnitude < stopDistance)
            RequestNewTargetPos();
    }

    public void DisableAI()
    {
        person.enabled = false;
        personMovement.enabled = false;
        // Stops FixedUpdate, so the disabled agent is asked for no more targets.
        enabled = false;

        Rigidbody[] parts = GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody part in parts)
        {
            part.isKinematic = false;
            // The agent's speed is applied as an instant velocity change, so the parts keep moving
            // forward.
            part.AddForce(transform.forward * person.speed, ForceMode.VelocityChange);
        }
    }

    void InitializeAI()
    {
        NavMeshHit hit;

        // This samples the closest navmesh point within 25 units in area mask 1; the agent is
        // fetched and enabled only when one is found.
        if (NavMesh.SamplePosition(transform.position, out hit, 25f, 1))
        {
            transform.position = hit.position;
            person = GetComponent<NavMeshAgent>();
            person.enabled = true;
        } 
    }

    void RequestNewTargetPos()
    {
        Transform randomTargetPlace = RandomizePlaces.Instance.GetRandomPlace(0.6f);
        currentTargetPos = randomTargetPlace.position + randomTargetPlace.forward * 8f;

        person.SetDestination(currentTargetPos);
        pathlessWaitStartTime = Time.time;
    }
}
