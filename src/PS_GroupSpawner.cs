/*
 * Instantiates random group prefabs in rows along the object's forward axis, one row per frame.
 * Each row is shifted sideways by up to rowWidth either way. Every Animator in a new group is
 * disabled and then re-enabled after a random delay of up to animRestartRandomTime seconds, which
 * staggers their start.
 */
using System.Collections;
using UnityEngine;

public class PS_GroupSpawner : MonoBehaviour
{
    const float animRestartRandomTime = 3f;

    [Header("Groups")]
    public GameObject[] prefabsGroup;

    [Header("Spawn place")]
    public float length;
    public float rowDistance;
    public float rowWidth;

    public void Start()
    {
        StartCoroutine(CreateGroups());
    }

    IEnumerator CreateGroups()
    {
        // The row count is truncated, and the loop includes it. For example, length 10 and
        // rowDistance 3 give rowCount 3, so four groups are placed at 0, 3, 6 and 9.
        int rowCount = (int)(length / rowDistance);

        for (int i = 0; i <= rowCount; i++)
        {
            GameObject newGroup = Instantiate(prefabsGroup[Random.Range(0, prefabsGroup.Length)], transform);
            newGroup.transform.position = transform.position +
                                           transform.right * Random.Range(-1f, 1f) * rowWidth +
                                           transform.forward * i * rowDistance;
            foreach (Animator animator in newGroup.GetComponentsInChildren<Animator>())
            {
                animator.enabled = false;
                StartCoroutine(RestartAnimWithRandomDelay(animator));
            }
            
            // Waiting one frame per row spreads the instantiation cost over frames.
            yield return null;
        }
    }

    IEnumerator RestartAnimWithRandomDelay(Animator animator)
    {
        yield return new WaitForSeconds(Random.value * animRestartRandomTime);
        animator.enabled = true;
    }
}
