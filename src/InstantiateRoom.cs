/*
 * Fills four sets of room slots. For each slot transform it picks a random prefab from the list of
 * matching size and instantiates it at the slot's position and rotation, with no parent.
 */
using UnityEngine;

public class InstantiateRoom : MonoBehaviour
{
    [Header("RoomPrefabs")]
    public GameObject[] smallRoomPrefabs;
    public GameObject[] mediumRoomPrefabs;
    public GameObject[] bigRoomPrefabs;
    public GameObject[] conferenceRoomPrefabs;

    [Header("RoomPlaces")]
    public Transform[] smallRoomPositions;
    public Transform[] mediumRoomPositions;
    public Transform[] bigRoomPositions;
    public Transform[] conferenceRoomPositions;

    /// <summary>
    /// Runs once per scene load, so each load can give a different layout.
    /// </summary>
    public void Start()
    {
        InstantiateRooms();
    }

    public void InstantiateRooms()
    {
        for(int i = 0; i < smallRoomPositions.Length; i ++)
        {
            // Integer Random.Range excludes the max, so with three prefabs the index is 0, 1 or 2.
            int roomIndex = Random.Range(0, smallRoomPrefabs.Length);

            Instantiate(smallRoomPrefabs[roomIndex], smallRoomPositions[i].transform.position, smallRoomPositions[i].transform.rotation);
        }

        // Same pick-and-place for medium, then big and conference slots; the number of prefabs and
        // the number of slots in each size are independent.
        for (int i = 0; i < mediumRoomPositions.Length; i++)
        {
            int roomIndex = Random.Range(0, mediumRoomPrefabs.Length);

            Instantiate(mediumRoomPrefabs[roomIndex], mediumRoomPositions[i].transform.position, mediumRoomPositions[i].transform.rotation);
        }

        for (int i = 0; i < bigRoomPositions.Length; i++)
        {
            int roomIndex = Random.Range(0, bigRoomPrefabs.Length);

            Instantiate(bigRoomPrefabs[roomIndex], bigRoomPositions[i].transform.position, bigRoomPositions[i].transform.rotation);
        }

        for (int i = 0; i < conferenceRoomPositions.Length; i++)
        {
            int roomIndex = Random.Range(0, conferenceRoomPrefabs.Length);

            Instantiate(conferenceRoomPrefabs[roomIndex], conferenceRoomPositions[i].transform.position, conferenceRoomPositions[i].transform.rotation);
        }
    }
}
