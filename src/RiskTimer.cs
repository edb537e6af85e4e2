/*
 * Keeps a static Instance so other code can store the elapsed time under LevelFinishTime.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts time since this component's Start or the last SetTimer and shows it as mm:ss.
/// </summary>
public class RiskTimer : MonoBehaviour {

	public float timer;

	public Text clockText;
	private float actualTime;

	public static RiskTimer Instance = null;

	public void Awake()
	{
		// The first instance to wake stays Instance; later ones do not replace it.
		if (Instance == null)
		{
			Instance = this;
		}
	}
	
	public void Start()
	{
		actualTime = Time.timeSinceLevelLoad;
	}

    private void Update()
    {
		// Without a Text, the timer value also stops updating.
		if (!clockText)
		{
			return;
		}

        timer = Time.timeSinceLevelLoad - actualTime;

        // 125.6 s rounds to 126, giving 2 minutes and 6 seconds, shown as 02:06.
        float rounded = Mathf.Round(timer);
        float minute = Mathf.Floor(rounded / 60);
        float second = rounded % 60;

        clockText.text = minute.ToString("00") + ":" + Mathf.RoundToInt(second).ToString("00");
    }

    public void SetTimer()
    {
        actualTime = Time.timeSinceLevelLoad;
        timer = 0;
    }

	public void SaveTimer()
	{
		AppManager.Instance.SaveData("LevelFinishTime", timer);
	}
}
