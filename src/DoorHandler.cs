/*
 * Finds a door by name in an inspector array and changes how it reacts: its DoorAutoUse condition,
 * whether its NavMeshObstacle is enabled, and a forced close or open when the new condition calls
 * for it. Only the first door with a matching name is changed, and unknown names do nothing.
 */
using UnityEngine;

public class DoorHandler : MonoBehaviour
{
    public static DoorHandler Instance { get; private set; }

    public Door[] doors;

    /// <summary>
    /// Copies of this struct sit in the array, but its fields are component references, so writes
    /// through doors[i] reach the components themselves.
    /// </summary>
    [System.Serializable]
    public struct Door
    {
        public string name;
        public DoorAutoUse playerAutoUse;
        public UnityEngine.AI.NavMeshObstacle navigationObstacle;
    }

    public void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sets Locked, enables the obstacle so nav agents route around the door, and forces the door
    /// shut.
    /// </summary>
    public void LockDoor(string name)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            if (doors[i].name == name)
            {
                doors[i].playerAutoUse.useCondition = DoorAutoUse.DoorUseCondition.Locked;
                if (doors[i].navigationObstacle)
                {
                    doors[i].navigationObstacle.enabled = true;
                }
                doors[i].playerAutoUse.ForceCloseDoor();
                break;
            }
        }
    }

    /// <summary>
    /// Index 0 goes through UnlockDoor; any other value is cast straight to DoorUseCondition. The
    /// obstacle stays enabled for every condition except TwoWay and FixOpen. Locked forces the door
    /// closed, while FixOpen and FixOpenUntilUserTrigger force it open.
    /// </summary>
    public void LockDoor(string name, int useConditionIndex)
    {
        if(useConditionIndex == 0)
        {
            UnlockDoor(name);
        }
        else
        {
            for (int i = 0; i < doors.Length; i++)
            {
                if (doors[i].name == name)
                {
                    doors[i].playerAutoUse.useCondition = (DoorAutoUse.DoorUseCondition)useConditionIndex;
                    if (doors[i].navigationObstacle)
                    {
                        doors[i].navigationObstacle.enabled = doors[i].playerAutoUse.useCondition != DoorAutoUse.DoorUseCondition.TwoWay && doors[i].playerAutoUse.useCondition != DoorAutoUse.DoorUseCondition.FixOpen;
                    }

                    if(doors[i].playerAutoUse.useCondition == DoorAutoUse.DoorUseCondition.Locked)
                        doors[i].playerAutoUse.ForceCloseDoor();
                    if (doors[i].playerAutoUse.useCondition == DoorAutoUse.DoorUseCondition.FixOpen || doors[i].playerAutoUse.useCondition == DoorAutoUse.DoorUseCondition.FixOpenUntilUserTrigger)
                        doors[i].playerAutoUse.ForceOpenDoor();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sets TwoWay and disables the obstacle without moving the door, so it stays open or closed as
    /// it was.
    /// </summary>
    public void UnlockDoor(string name)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            if (doors[i].name == name)
            {
                doors[i].playerAutoUse.useCondition = DoorAutoUse.DoorUseCondition.TwoWay;
                if (doors[i].navigationObstacle)
                {
                    doors[i].navigationObstacle.enabled = false;
                }
                break;
            }
        }
    }
}
