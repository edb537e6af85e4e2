/*
 * Ends the level once: on PlayerBody entry it saves RiskTimer's time, triggers the load and
 * disables itself.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    public SteamVR_LoadLevel loadManager;

    public void OnTriggerEnter(Collider other)
    {
        if (enabled && other.tag == "PlayerBody")
        {
            if(RiskTimer.Instance == null)
            {
                return;
            }

            RiskTimer.Instance.SaveTimer();
            loadManager.Trigger();
            this.enabled = false;
        }
    }
}
