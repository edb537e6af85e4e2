using UnityEngine;
using CurvedUI;
using Valve.VR.InteractionSystem;

//! Binds HMD controller input to UI raycast control's input of this curvedUI canvas's input. Without this, you have to provide pointer position by yourself or you won't have any input for this canvas.
public class CurvedUI_Raycaster : MonoBehaviour
{
    Hand userHand;
    CurvedUILaserBeam laser;

    public void Awake()
    {
        userHand = GetComponentInParent<Hand>();
        laser = GetComponent<CurvedUILaserBeam>();
    }

    public void Update()
    {
        // The laser is shown only while a hand with a controller exists. Otherwise the canvas gets
        // no ray.
        if (userHand == null || userHand.controller == null)
        {
            if (laser && laser.enabled == true)
                laser.enabled = false;
            return;
        }
        else
        {
            if (laser && laser.enabled == false)
                laser.enabled = true;

                Ray handRay = new Ray(transform.position, transform.forward);
                CurvedUIInputModule.CustomControllerRay = handRay;
                // The hair trigger acts as the UI click button.
                CurvedUIInputModule.CustomControllerButtonDown = userHand.controller.GetHairTrigger();
            }
    }
}
