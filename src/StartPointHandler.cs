/*
 * Moves the root of the main camera's hierarchy to a random point in a named start group.
 */
using System;
using UnityEngine;

public class StartPointHandler : MonoBehaviour {

    [Serializable]
    public struct StartPointGroup {
        public string name;
        public Transform[] points;
    }

    public StartPointGroup[] startPointGroups;

    public static StartPointHandler Instance { get; private set; }

    private Transform playerSpace;

    public void Awake() {
        Instance = this;
        // The root is cached once in Awake, so a main camera must exist by then.
        playerSpace = Camera.main.transform.root;
    }

    public void SelectStartPoint(string name) {
        for (int i = 0; i < startPointGroups.Length; i++) {
            // Only the first group with a matching name is used; an unknown name leaves the player
            // where it is.
            if (startPointGroups[i].name == name) {
                // The integer Range excludes its upper bound, so any point in the group can be
                // picked.
                playerSpace.position = startPointGroups[i].points[UnityEngine.Random.Range(0, startPointGroups[i].points.Length)].position;
                return;
            }
        }
    }
}
