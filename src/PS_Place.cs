/*
 * A spot that can spawn people and hand out random positions. Both pick a point in a horizontal
 * square of half-size radius around the object. Spawned people face a random horizontal direction,
 * go under the manager's people parent and are registered with PS_SpawnManager.
 */
using UnityEngine;

public class PS_Place : MonoBehaviour
{
    public float radius;
    public bool isSpawnPlace;
    public GameObject[] spawnablePeople;

    public void SpawnNewPerson()
    {
        if (spawnablePeople.Length == 0)
            return;

        int prefabIndex = Random.Range(0, spawnablePeople.Length);

        // An empty slot in the prefab array skips this spawn instead of instantiating nothing.
        if (spawnablePeople[prefabIndex] == null)
            return;
        
        GameObject newPerson = Instantiate(spawnablePeople[prefabIndex],
                                       transform.position + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)) * radius,
                                       Quaternion.LookRotation(new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)), Vector3.up), PS_SpawnManager.Instance.spawnedPeopleParent);
        
        PS_SpawnManager.Instance.RegisterSpawnedPerson(newPerson.GetComponent<PS_AI>());
    }

    public Vector3 GetNewPos()
    {
        return transform.position + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)) * radius;
    }
}
