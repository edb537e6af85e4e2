/*
 * Keeps the crowd near spawnMaxCount. Start gathers child PS_Place components, keeps those flagged
 * as spawn places, creates a "People" parent, then runs a loop. Every spawnInterval seconds the
 * loop spawns one person at the next spawn place in turn while under the limit, or removes the
 * oldest registered person while over it. Places register what they spawn, and only registered
 * people are destroyed. GetNewPlace picks a random place other than the current one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PS_SpawnManager : MonoBehaviour
{
    public static PS_SpawnManager Instance;

    public int spawnMaxCount;
    public float spawnInterval;

    [HideInInspector] public Transform spawnedPeopleParent;
    [HideInInspector] public PS_Place[] places;

    List<PS_Place> spawnPlaces;
    List<PS_AI> spawnedPeople;

    public void Awake()
    {
        // Set in Awake so places can reach the manager during the spawn loop started in Start.
        Instance = this;
    }

    public void Start()
    {
        spawnPlaces = new List<PS_Place>();
        spawnedPeople = new List<PS_AI>();
        places = GetComponentsInChildren<PS_Place>();

        for (int i = 0; i < places.Length; i++)
            if (places[i].isSpawnPlace)
                spawnPlaces.Add(places[i]);

        spawnedPeopleParent = new GameObject("People").transform;
        spawnedPeopleParent.parent = transform;

        StartCoroutine(SpawnUpdate());
    }

    // --- Logic ---

    public void RegisterSpawnedPerson(PS_AI newPerson)
    {
        spawnedPeople.Add(newPerson);
    }

    public void DeleteSpawnedPerson(PS_AI deletablePerson)
    {
        if (spawnedPeople.Contains(deletablePerson))
        {
            spawnedPeople.Remove(deletablePerson);
            Destroy(deletablePerson.gameObject);
        }
    }

    public PS_Place GetNewPlace(PS_Place currentPlace)
    {
        // When currentPlace is null or destroyed, any place can be chosen.
        if (!currentPlace)
            return places[Random.Range(0, places.Length)];

        List<PS_Place> listOfPlaces = places.ToList();
        
        if (listOfPlaces.Contains(currentPlace))
            listOfPlaces.Remove(currentPlace);

        return listOfPlaces[Random.Range(0, listOfPlaces.Count)];
    }

    IEnumerator SpawnUpdate()
    {
        int nextPlaceIndex = 0;

        while (true)
        {
            // The count only rises when the spawned prefab registers itself through its place.
            if (spawnedPeople.Count < spawnMaxCount)
            {
                spawnPlaces[nextPlaceIndex].SpawnNewPerson();
                // This steps round-robin through the spawn places, e.g. with 3 places the indices
                // run 0, 1, 2, 0.
                nextPlaceIndex = (int)Mathf.Repeat(nextPlaceIndex + 1, spawnPlaces.Count);
            }

            // At most one person, the earliest registered, is removed per tick.
            if (spawnedPeople.Count > spawnMaxCount)
                DeleteSpawnedPerson(spawnedPeople[0]);

            yield return new WaitForSeconds(spawnInterval);
        } 
    }
}
