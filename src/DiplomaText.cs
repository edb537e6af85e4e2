/*
 * Shows the LoadTimer result as minutes and seconds; for example, 125.6 rounds to 126 and is shown
 * as "02:06".
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DiplomaText : MonoBehaviour
{
    public void Start()
    {
        float sec = Mathf.Round(AppManager.Instance.LoadTimer());
        float min = Mathf.Floor(sec / 60);
        float rest = sec % 60;
        GetComponent<Text>().text = min.ToString("00") + ":" + Mathf.RoundToInt(rest).ToString("00");
    }
}
