/*
 * F5 switches a security-camera view on and off. While it is on, a coroutine checks every 2.5
 * seconds for the listed cameras that have the player (the main camera) on screen with nothing on
 * raycastMask in between. It turns on only the closest of those, shows it on the display, and
 * hides everything when none qualifies. All cameras render into one shared texture, created in
 * Awake at a fraction of the screen size. Each frame the overlay texts show the local date and
 * time while the display is visible.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CCTVHandler : MonoBehaviour
{
    public static CCTVHandler Instance { get; private set; }

    public List<Camera> cameras;
    public LayerMask raycastMask;
    public RawImage display;
    public Text displayTextCamera;
    public Text displayTextDate;
    public Text displayTextTime;
    /// <summary>
    /// The divisor is 2 raised to the enum value: Full 1, Half 2, Quarter 4, Eight 8.
    /// </summary>
    public RenderTextureSize displayResolution;
    public Animator animatorFeedback;

    private bool isSecureCamerasActive;
    private Coroutine updateRoutine;
    /// <summary>
    /// The main camera's position stands for the player in the visibility tests.
    /// </summary>
    private Transform player;
    private RenderTexture rendTex;

    public enum RenderTextureSize {Full, Half, Quarter, Eight }

    public void Awake()
    {
        Instance = this;
        player = Camera.main.transform;

        // Create render texture
        int size = (int)Mathf.Pow(2, (int)displayResolution);
        // Quarter on a 1920x1080 screen gives size 4 and a 480x270 texture with a 24-bit depth
        // buffer and no alpha.
        rendTex = new RenderTexture(Screen.width / size, Screen.height / size, 24, RenderTextureFormat.RGB565);
        display.texture = rendTex;

        // Config cameras
        foreach (Camera cam in cameras)
        {
            // Sharing one target works because StartCamera keeps at most one camera active.
            cam.targetTexture = rendTex;
        }
    }

    public void OnDestroy()
    {
        // Render textures are not released with the object, so this one is destroyed explicitly.
        Destroy(rendTex);
        rendTex = null;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            // The null checks on updateRoutine keep the coroutine from starting twice or being
            // stopped when it is not running. The early returns skip the clock update on the
            // toggling frame.
            isSecureCamerasActive = !isSecureCamerasActive;
            if (isSecureCamerasActive)
            {
                if (updateRoutine == null)
                {
                    updateRoutine = StartCoroutine(UpdateCameraVisibility());

                    if (animatorFeedback)
                        animatorFeedback.SetBool("CCTV_IsOn", true);
                    return;
                }
            }
            else
            {
                if (updateRoutine != null)
                {
                    StopCoroutine(updateRoutine);
                    StopAllCameras();
                    updateRoutine = null;

                    if (animatorFeedback)
                        animatorFeedback.SetBool("CCTV_IsOn", false);
                    return;
                }
            }
        }

        if(isSecureCamerasActive && display.gameObject.activeSelf)
        {
            System.DateTime time = System.DateTime.Now;
            displayTextDate.text = time.Date.Year.ToString("0000") + "/" + time.Date.Month.ToString("00") + "/" + time.Date.Day.ToString("00");
            displayTextTime.text = time.TimeOfDay.Hours.ToString("00") + ":" + time.TimeOfDay.Minutes.ToString("00") + ":" + time.TimeOfDay.Seconds.ToString("00");
        }
    }

    IEnumerator UpdateCameraVisibility()
    {
        // Ends on its own once the flag is cleared, although Update also stops it explicitly.
        while (isSecureCamerasActive)
        {
            //Find cameras in player view
            List<Camera> possibleCameras = new List<Camera>();
            List<Camera> visibleCameras = new List<Camera>();
            foreach (Camera cam in cameras)
            {
                Vector3 screenPoint = cam.WorldToScreenPoint(player.position);
                // A depth of zero or less means the player is behind the camera.
                if (screenPoint.z <= 0)
                    continue;
                if (!cam.pixelRect.Contains(screenPoint))
                    continue;
                possibleCameras.Add(cam);
            }

            //Raycast cameras against player
            foreach (Camera cam in possibleCameras)
            {
                // The ray starts on the near plane along the camera's forward axis and stops
                // exactly at the player, so any hit on raycastMask along that segment counts as
                // blocked.
                Vector3 origin = cam.transform.position + cam.transform.forward * (cam.nearClipPlane);
                if (!Physics.Raycast(origin, (player.position - origin).normalized, Vector3.Distance(origin, player.position), raycastMask))
                {
                    visibleCameras.Add(cam);
                }
            }

            //Find closest camera
            if (visibleCameras.Count > 1)
            {
                // Sorts ascending by camera-to-player distance, so element 0 is the closest
                // unblocked camera.
                visibleCameras = visibleCameras.OrderBy(x => Vector3.Distance(x.transform.position, player.position)).ToList();
            }

            //Set output
            if (visibleCameras.Count >= 1)
            {
                StartCamera(visibleCameras[0]);
            }
            else
            {
                StopAllCameras();
            }

            yield return new WaitForSeconds(2.5f);
        }
    }

    private void StartCamera(Camera selectedCam)
    {
        foreach (Camera cam in cameras)
        {
            cam.gameObject.SetActive(cam == selectedCam);
        }
        display.gameObject.SetActive(true);

        // The label uses the zero-based list index, so the third camera in the list shows "CAMERA
        // 2".
        displayTextCamera.text = "CAMERA " + cameras.IndexOf(selectedCam);
    }

    private void StopAllCameras()
    {
        foreach (Camera cam in cameras)
            cam.gameObject.SetActive(false);
        display.gameObject.SetActive(false);
    }
}
