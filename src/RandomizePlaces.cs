using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts one distinct prefab on each place. Needs at least as many prefabs as places.
/// </summary>
public class RandomizePlaces : MonoBehaviour {
    public Transform[] places;
    public GameObject[] prefabs;
    public int exitPrefabIndex;

    /// <summary>
    /// Set in Awake so other scripts can use it in Start. The last instance to wake wins.
    /// </summary>
    public static RandomizePlaces Instance { get; private set; } 
    List<GameObject> prefabList;
    Vector3 exitPos;
    int exitPlaceIndex;

    public void Awake() {
        Instance = this;
    }   

    public void Start() {
        //create temporary list back from prefab array, remove things from that list that are instantiated
        prefabList = new List<GameObject>();
        for(int i = 0; i < prefabs.Length; i++) {
            prefabList.Add(prefabs[i]);
        }

        FillUpEmptyPlaces();
        // Runs after FillUpEmptyPlaces, because exitPos is set there and signs inside spawned
        // prefabs exist only after spawning.
        SetupExitSigns();
    }
     
    //take a chance to generate the exit, otherwise a random one that is not the exit
    public Transform GetRandomPlace(float exitChance) {
        if(Random.value < exitChance) {
            return places[exitPlaceIndex];
        }
        else {
            // The max is exclusive, so the index is drawn from places.Length - 1 values and then
            // shifted past exitPlaceIndex. With 5 places and exit 2, draws 0..3 become 0, 1, 3,
            // 4.
            int randomIndex = Random.Range(0, places.Length - 1);
            if(randomIndex >= exitPlaceIndex) {
                randomIndex++;
            }
            return places[randomIndex];
        }
    }

    void FillUpEmptyPlaces() {
        //for every place, take a random prefab, send it on its way, then remove it from the prefab list and go to the next place
        foreach(Transform place in places) {
            int randIndex = Random.Range(0, prefabList.Count);
            GameObject instantiatedPrefab = Instantiate(prefabList[randIndex], place.transform.position, place.rotation);
            // Compares references against the prefab array. exitPos stays zero if the exit prefab
            // is never drawn.
            if(prefabList[randIndex] == prefabs[exitPrefabIndex]) {
                exitPos = instantiatedPrefab.transform.position;
                exitPlaceIndex = System.Array.IndexOf(places, place);
            }
            prefabList.RemoveAt(randIndex);
        }

    }

    void SetupExitSigns() {
        //find all signs, which should be on every door, then tell them about where the exit is
        ExitSign[] exitSigns = FindObjectsOfType<ExitSign>();
        foreach(ExitSign exitSign in exitSigns) {
            StartCoroutine(exitSign.FindExitWay(exitPos));
        }
    }
}
