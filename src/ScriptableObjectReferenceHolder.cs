/*
 * Keeps the first instance alive across scene loads and stores an array of ScriptableObject
 * references on it. Any later copy destroys itself.
 */
using UnityEngine;

public class ScriptableObjectReferenceHolder : MonoBehaviour
{
    public static ScriptableObjectReferenceHolder Instance;

    public ScriptableObject[] References;

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
