// Stand-in for the SteamVR SDK (Valve.VR, its InteractionSystem, SteamVR_Controller, SteamVR_LoadLevel): controllers read the host's state in Engine.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Valve.VR
{
    public enum EVRButtonId { k_EButton_Axis0 = 32 }
}

namespace Valve.VR.InteractionSystem
{
    public class Hand : MonoBehaviour
    {
        public SteamVR_Controller.Device controller
        {
            get { return Engine.TrackedHands.Contains(this) ? new SteamVR_Controller.Device(this) : null; }
        }
    }

    public class TeleportArea : MonoBehaviour
    {
    }
}

public class SteamVR_Controller
{
    public class Device
    {
        readonly Valve.VR.InteractionSystem.Hand hand;

        internal Device(Valve.VR.InteractionSystem.Hand hand)
        {
            this.hand = hand;
        }

        public bool GetHairTrigger()
        {
            return Engine.HeldTriggers.Contains(hand);
        }

        public bool GetHairTriggerDown()
        {
            return Engine.TriggerDown(hand);
        }

        public void TriggerHapticPulse(ushort durationMicroSec, Valve.VR.EVRButtonId buttonId)
        {
            // Only records the pulse on the host; the SDK makes the controller vibrate.
            Engine.LastHapticPulse = durationMicroSec;
            Engine.LastHapticButton = buttonId;
        }
    }
}

public class SteamVR_LoadLevel : MonoBehaviour
{
    public string levelName;

    public void Trigger()
    {
        SceneManager.LoadScene(levelName);
    }
}
