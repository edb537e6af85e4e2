/*
 * Each frame scales a heartbeat sound's volume and pitch by the player's distance to the main
 * risk.
 */
using UnityEngine;

public class HeartBeatSensor : MonoBehaviour
{
    public Transform playerPosition;
    public AudioSource heartBeatSource;

    public void Update()
    {
        CalculateRiskDistance(RiskHandler.Instance.GetMainRiskPosition());
    }

    public void CalculateRiskDistance(Transform riskPosition)
    {
        float distanceBetween;

        // No risk counts as 40 m, giving volume 0 and pitch 1.
        if (RiskHandler.Instance.GetMainRiskPosition() == null)
        {
            distanceBetween = 40.0f;
        }
        else
        {
            distanceBetween = Vector3.Distance(this.playerPosition.position, riskPosition.transform.position);
        }
        
        // Lerp clamps t; at 10 m volume is 0.75 and pitch 1.35, and from 20 m pitch stays 1.0.
        heartBeatSource.volume = Mathf.Lerp(1.0f, 0.0f, (distanceBetween / 20.0f) * 0.5f);
        heartBeatSource.pitch = Mathf.Lerp(1.7f, 1.0f, (distanceBetween / 20.0f));
    }
}
