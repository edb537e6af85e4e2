/*
 * Tests doors, a gaze pointer and a wandering person in built scenes, moving simulated time
 * forward by frames or seconds and reading results from transforms, event counters and the nav
 * agent. The door tests share the handler, leaf and body fields. DoorScene fills them, and WalkTo
 * and Opening then use them, so DoorScene must run first in each of those tests. Door angles are
 * compared to one decimal place.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PhysicsTests : EngineTest
{
    DoorHandler handler;
    /// <summary>
    /// leaf is the pivot whose facing Opening measures, and body is the tagged collider that WalkTo
    /// moves.
    /// </summary>
    Transform leaf, body;

    // A door at the origin facing +z with a 2 m trigger box, and the trainee's body 5 m away on the given side.
    void DoorScene(float bodyZ)
    {
        Engine.Build(() =>
        {
            GameObject door = Make("Door");
            door.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            DoorAutoUse use = door.AddComponent<DoorAutoUse>();
            // The leaf is created with no rotation, so its forward matches the door's +z and
            // Opening reads 0 before anyone arrives.
            use.doorPivotL = leaf = Make("Leaf", default, door.transform).transform;
            use.maxOpenAngle = 90;
            use.smooth = 0.1f;
            handler = Make("Doors").AddComponent<DoorHandler>();
            handler.doors = new[] { new DoorHandler.Door { name = "Office", playerAutoUse = use } };
            GameObject b = Make("Body", new Vector3(0, 0, bodyZ));
            // The door reacts to this tag. The body's 0.5 m deep box overlaps the door's box (z
            // from -1 to 1) at z = ±0.5 but not at ±5.
            b.tag = "PlayerBody";
            b.AddComponent<BoxCollider>().size = new Vector3(0.5f, 2, 0.5f);
            body = b.transform;
        });
        // One frame lets the new components start before any test moves the body.
        Frames(1);
    }

    /// <summary>
    /// Gives 0 when the door is shut and 90 when it is fully open, since maxOpenAngle is 90.
    /// </summary>
    float Opening() => Vector3.Angle(leaf.forward, Vector3.forward);

    void WalkTo(float z)
    {
        body.position = new Vector3(0, 0, z);
        // Two simulated seconds give the leaf time to settle before the caller asserts.
        Seconds(2);
    }

    [Fact]
    public void DoorOpensForTheBodyAndClosesBehindIt()
    {
        DoorScene(5);
        Assert.Equal(0, Opening(), 1);
        WalkTo(0.5f);
        Assert.Equal(90, Opening(), 1);
        // Leaving the trigger alone is expected to swing the leaf shut again.
        WalkTo(5);
        Assert.Equal(0, Opening(), 1);
    }

    [Fact]
    public void LockedDoorStaysShut()
    {
        DoorScene(5);
        // A lock given only the name is expected to keep the door shut even with the body inside
        // the trigger.
        handler.LockDoor("Office");
        WalkTo(0.5f);
        Assert.Equal(0, Opening(), 1);
    }

    [Fact]
    public void OneWayDoorOpensOnlyFromItsSide()
    {
        // The body starts behind the door, on the side that OnlyFront should refuse.
        DoorScene(-5);
        // The use condition is passed as its integer enum value.
        handler.LockDoor("Office", (int)DoorAutoUse.DoorUseCondition.OnlyFront);
        WalkTo(-0.5f);
        Assert.Equal(0, Opening(), 1);
        WalkTo(-5);
        // Moving straight to z = 5 and waiting a frame puts the body in front without passing
        // through the trigger, so the next walk enters from the front.
        body.position = new Vector3(0, 0, 5);
        Frames(1);
        WalkTo(0.5f);
        Assert.Equal(90, Opening(), 1);
    }

    [Fact]
    public void HeadPointerClicksAfterGazeAndExitsWhenGazeLeaves()
    {
        ViveHeadPointer pointer = null;
        VivePointerTarget target = null;
        Engine.Build(() =>
        {
            pointer = Make("Head").AddComponent<ViveHeadPointer>();
            pointer.activationTime = 1;
            pointer.pointerMaxDistance = 10;
            // ~0 sets every bit, so the ray may hit any layer.
            pointer.pointerMask = ~0;
            // The button is 3 m straight ahead of the unrotated head, well inside the 10 m reach,
            // so gaze rests on it from the start.
            GameObject t = Make("Button", new Vector3(0, 0, 3));
            t.AddComponent<BoxCollider>();
            t.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            target = t.AddComponent<VivePointerTarget>();
        });
        int enters = 0, exits = 0, clicks = 0;
        target.onPointerHoverEnter.AddListener(() => enters++);
        target.onPointerHoverExit.AddListener(() => exits++);
        target.onPointerClick.AddListener(() => clicks++);

        // At 0.9 s the gaze has entered but has not reached the 1 s activationTime. By 1.1 s
        // exactly one click has fired.
        Seconds(0.9f);
        Assert.Equal((1, 0, 0), (enters, exits, clicks));
        Seconds(0.2f);
        Assert.Equal((1, 0, 1), (enters, exits, clicks));
        // A 90 degree turn about y points the head along +x, away from the button, and one frame
        // should be enough to raise the exit.
        pointer.transform.rotation = Quaternion.Euler(0, 90, 0);
        Frames(1);
        Assert.Equal((1, 1, 1), (enters, exits, clicks));
    }

    [Fact]
    public void PersonWalksToARandomPlace()
    {
        PS_AI person = null;
        Random.InitState(2); // deals the exit prop to the second place, away from its prefab index
        Engine.Build(() =>
        {
            RandomizePlaces places = Make("Places").AddComponent<RandomizePlaces>();
            // The two places stand 20 m apart on x, each with a prop prefab at the same index.
            places.places = new[] { Make("Exit", new Vector3(10, 0, 0)).transform, Make("Room", new Vector3(-10, 0, 0)).transform };
            places.prefabs = new[] { Make("ExitProp"), Make("RoomProp") };
            // No NavMeshAgent is added by hand, yet the test reads one from the person, so it is
            // expected to come with PS_AI.
            person = Make("Person").AddComponent<PS_AI>();
        });
        // A place's target lies 8 m ahead of it.
        Vector3[] targets = { new Vector3(10, 0, 8), new Vector3(-10, 0, 8) };
        NavMeshAgent agent = person.GetComponent<NavMeshAgent>();
        Frames(2);
        // Under seed 2 the exit prop's clone is expected at the place that GetRandomPlace(1)
        // returns.
        Assert.Equal(GameObject.Find("ExitProp(Clone)").transform.position, RandomizePlaces.Instance.GetRandomPlace(1).position);
        Assert.True(agent.hasPath);
        // Checked to three decimal places on the second frame, once a path exists.
        Assert.Equal(3.5f, agent.velocity.magnitude, 3);

        bool arrived = false;
        // The destination is random, so the loop checks both targets and stops early once either
        // is within stopDistance. It gives up after 500 frames.
        for (int i = 0; i < 500 && !arrived; i++)
        {
            Frames(1);
            foreach (Vector3 t in targets) arrived |= Vector3.Distance(person.transform.position, t) < person.stopDistance;
        }
        Assert.True(arrived);
    }
}
