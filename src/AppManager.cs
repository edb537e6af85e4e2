/*
 * Keeps one app-wide object alive across scene loads and gives other scripts scene navigation,
 * fading, quitting and an in-memory key/value store. Visited scene build indices sit on a stack,
 * so the Cancel button can go back a scene, return to the menu, fire an event or quit. Scene loads
 * and quitting fade a loading image first, or a Vive screen fader when no image is set. Awake
 * hands the stack and store from any earlier instance to the new one before destroying the old
 * one, so state survives scene changes. A coroutine polls network reachability at a fixed
 * interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR.InteractionSystem;

public class AppManager : MonoBehaviour
{
    /// <summary>
    /// Chooses what the Cancel button does in Update; None does nothing.
    /// </summary>
    public enum returnType { None, MenuScene, LastScene, Event, Quit}

    [Header("Back Button")]
    public returnType backCommandMethod;
    public UnityEngine.Events.UnityEvent backCommandOnInvoke;

    [Header("Loading Screen")]
    public Image loadingScreen;
    public RectTransform loadingIcon;
    public float fadeTime = 1;
    /// <summary>
    /// Seconds waited before a Vive fade, used only on the Vive path when a load goes through
    /// LoadSceneWithDelay.
    /// </summary>
    public float viveLoadDelay;

    [Header("Network connection")]
    public NetworkReachability networkReachabilityType;
    public float networkReachabilityUpdateInterval = 60f;


    public int selectedLanguage = 0;

    public static AppManager Instance = null;
    public bool networkIsReachable { get; private set; }

    /// <summary>
    /// Build indices of requested scenes, with the current one on top; Awake seeds it with 0, and
    /// LoadLastScene never pops the last entry, so Peek always has a value.
    /// </summary>
    private Stack lastLoadedScenes;
    private bool useViveLoadDelay = false;

    /// <summary>
    /// Held only in memory, with untyped values, so readers must cast what they get back.
    /// </summary>
    private Dictionary<string, object> savedObjects;

    /// <summary>
    /// When an older instance exists, the newest one takes over its stack and store and destroys
    /// the older object, so the newest object's inspector settings win while the navigation history
    /// carries on.
    /// </summary>
    public void Awake()
    {
        // Singleton
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            lastLoadedScenes = new Stack();
            savedObjects = new Dictionary<string, object>();
        }
        if (Instance != this)
        {
            // Copy from old instance
            lastLoadedScenes = Instance.lastLoadedScenes;
            savedObjects = Instance.savedObjects;
            Destroy(Instance.gameObject);
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        if (lastLoadedScenes.Count == 0)
            lastLoadedScenes.Push(0);

        // Check network connection
        if (networkReachabilityType != NetworkReachability.NotReachable)
            StartCoroutine(UpdateNetworkReachability());
        
        // Load UI fade out
        if (loadingScreen)
            StartCoroutine(UnFade());
    }

    public void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            switch (backCommandMethod)
            {
                case returnType.LastScene:
                    LoadLastScene();
                    break;
                case returnType.MenuScene:
                    LoadScene(0);
                    break;
                case returnType.Event:
                    backCommandOnInvoke.Invoke();
                    break;
                case returnType.Quit:
                    QuitApp();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Returns 0 when nothing is stored under "LevelFinishTime"; the unboxing cast throws if the
    /// stored value is not a boxed float.
    /// </summary>
    public float LoadTimer()
    {
        object _value = LoadData("LevelFinishTime");
        if (_value == null)
        {
            return 0;
        }
        else
        {
            return (float)_value;
        }
    }

    public void LoadScene(int index)
    {
        // Pushes only when the index differs from the top, so reloading the current scene does not
        // grow the history: with [0,3], LoadScene(3) leaves it unchanged and LoadScene(5) gives
        // [0,3,5].
        if ((int)lastLoadedScenes.Peek() != index)
            lastLoadedScenes.Push(index);

        // Order of preference: loading-image fade, then a ViveScreenFader found in the scene, then
        // an immediate load with no fade.
        if (loadingScreen)
        {
            StartCoroutine(FadeAndLoad(index));
        }
        else if(FindObjectOfType<ViveScreenFader>())
        {
            StartCoroutine(FadeViveAndLoad(index));
        }
        else
        {
            SceneManager.LoadScene(index);
        }
    }

    public void LoadSceneWithDelay(int index)
    {
        // FadeViveAndLoad reads this flag; it has no effect when the loading-image path is taken.
        useViveLoadDelay = true;
        LoadScene(index);
    }

    /// <summary>
    /// Pops the current scene and loads the one below it, which LoadScene does not push again
    /// because it now equals the top: [0,3,5] becomes [0,3] and scene 3 loads. With a single entry
    /// it does nothing.
    /// </summary>
    public void LoadLastScene()
    {
        if (lastLoadedScenes.Count == 1)
            return;

        lastLoadedScenes.Pop();
        LoadScene((int)lastLoadedScenes.Peek());
    }

    public void ReloadCurrentScene()
    {
        if (lastLoadedScenes.Count == 0)
            return;

        LoadScene((int)lastLoadedScenes.Peek());
    }

    /// <summary>
    /// Returns the last requested index, which during a fade may not be loaded yet.
    /// </summary>
    public int GetCurrentSceneIndex()
    {
        return (int)lastLoadedScenes.Peek();
    }

    public void GoToURL(string url)
    {
        Application.OpenURL(url);
    }

    public void QuitApp()
    {
        if (!loadingScreen)
        {
            Application.Quit();
        }
        else
        {
            StartCoroutine(FadeAndQuit());
        }
    }

    /// <summary>
    /// Overwrites an existing id or adds a new one; a stored null makes LoadData unable to tell it
    /// apart from a missing id.
    /// </summary>
    public void SaveData(string id, object data)
    {
        if (savedObjects.ContainsKey(id))
        {
            savedObjects[id] = data;
        }
        else
        {
            savedObjects.Add(id, data);
        }
    }

    public object LoadData(string id)
    {
        if (savedObjects.ContainsKey(id))
        {
            return savedObjects[id];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// An unknown id is ignored.
    /// </summary>
    public void DeleteData(string id)
    {
        if (savedObjects.ContainsKey(id))
        {
            savedObjects.Remove(id);
        }
    }

    #region FadeImages
    /// <summary>
    /// Lowers alpha by deltaTime/fadeTime each frame, so a full fade from 1 takes about fadeTime
    /// seconds (about 60 frames at 60 fps with fadeTime 1). The image is then deactivated so it
    /// does not block the view.
    /// </summary>
    IEnumerator UnFade()
    {
        loadingScreen.gameObject.SetActive(true);
        if (loadingIcon)
            loadingIcon.gameObject.SetActive(false);

        while(loadingScreen.color.a > 0)
        {
            loadingScreen.color = new Color(loadingScreen.color.r, loadingScreen.color.g, loadingScreen.color.b, loadingScreen.color.a - Time.deltaTime / fadeTime);

            yield return null;
        }

        loadingScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades to opaque, then shows the icon and loads asynchronously. If the loaded scene holds
    /// another AppManager, that instance's Awake destroys this object and runs its own UnFade.
    /// </summary>
    IEnumerator FadeAndLoad(int levelIndex)
    {
        loadingScreen.gameObject.SetActive(true);
        while (loadingScreen.color.a < 1)
        {
            loadingScreen.color = new Color(loadingScreen.color.r, loadingScreen.color.g, loadingScreen.color.b, loadingScreen.color.a + Time.deltaTime / fadeTime);
       
            yield return null;
        }
        if (loadingIcon)
            loadingIcon.gameObject.SetActive(true);
        
        AsyncOperation async = SceneManager.LoadSceneAsync(levelIndex);
        while (!async.isDone)
        {
            if (loadingIcon)
                loadingIcon.Rotate(Vector3.back * 30);
            yield return null;
        }
    }

    /// <summary>
    /// Optionally waits viveLoadDelay, marks sound as faded, fades the headset view from 0 to 1
    /// over fadeTime, and only then loads the scene synchronously.
    /// </summary>
    IEnumerator FadeViveAndLoad(int levelIndex)
    {
        if (useViveLoadDelay)
            yield return new WaitForSeconds(viveLoadDelay);

        SoundFader.isFaded = true;
        ViveScreenFader.Instance.StartFade(0, 1, fadeTime);
        yield return new WaitForSeconds(fadeTime);

        SceneManager.LoadScene(levelIndex);
    }

    /// <summary>
    /// Same fade-to-opaque as FadeAndLoad, then quits; Application.Quit has no effect inside the
    /// Unity editor.
    /// </summary>
    IEnumerator FadeAndQuit()
    {
        loadingScreen.gameObject.SetActive(true);
        while (loadingScreen.color.a < 1)
        {
            loadingScreen.color = new Color(loadingScreen.color.r, loadingScreen.color.g, loadingScreen.color.b, loadingScreen.color.a + Time.deltaTime / fadeTime);
         
            yield return null;
        }

        Application.Quit();
    }
    #endregion

    #region Networks
    /// <summary>
    /// Compares enum order (NotReachable &lt; ReachableViaCarrierDataNetwork &lt;
    /// ReachableViaLocalAreaNetwork). With a LAN setting only Wi-Fi or LAN counts; with a carrier
    /// setting both count.
    /// </summary>
    IEnumerator UpdateNetworkReachability()
    {
        while (true)
        {
            networkIsReachable = Application.internetReachability >= networkReachabilityType;
            Debug.Log(networkIsReachable);
            yield return new WaitForSeconds(networkReachabilityUpdateInterval);
        }
    }
    #endregion

    /// <summary>
    /// Subscribing and unsubscribing are paired so a destroyed instance leaves no handler on
    /// sceneLoaded.
    /// </summary>
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
    {

    }
}
