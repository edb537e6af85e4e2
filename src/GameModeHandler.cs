/*
 * Scores the exit-sign exercise. CountExitSignMatches counts sign colliders whose isMatch is true,
 * hides their helper arrows, and shows arrows on the others once showHelperArrow is on.
 * UpdateTextOnUI shows the current count and switches arrows on from the third check onward. It
 * ends the exercise with the success sound and buttons when exactly 10 signs match, and otherwise
 * plays the failure sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModeHandler : MonoBehaviour
{
    public static GameModeHandler Instance { get; private set; }

    public Text statText;
    public GameObject baseText;
    public GameObject finishText;
    public GameObject checkBtn;
    public GameObject backToMenuBtn;
    public bool showHelperArrow;

    public AudioSource gameModeAudio;
    public AudioClip negativeCheckSound;
    public AudioClip positiveCheckSound;

    private ExitSignCollider[] exitSignsColldier;
    private int matchSigns;
    /// <summary>
    /// Counts UpdateTextOnUI calls and is reset to 0 on success.
    /// </summary>
    private int checkCounter;

    public void Awake()
    {
        Instance = this;
        exitSignsColldier = FindObjectsOfType<ExitSignCollider>();
    }

    public void CountExitSignMatches()
    {
        matchSigns = 0;
        foreach (var item in exitSignsColldier)
        {
            if (item.isMatch)
            {
                matchSigns++;
                item.helperArrow.SetActive(false);
            }
            if(!item.isMatch && showHelperArrow)
            {
                item.helperArrow.SetActive(true);
            }
        }

        Debug.Log("Match signs: " + matchSigns.ToString("00") + " / " + exitSignsColldier.Length.ToString("00"));
    }

    public void UpdateTextOnUI()
    {
        // Written before the recount below, so it shows the count from the last sign toggle, for
        // example "Match signs: 07 / 10".
        statText.text = "Match signs: " + matchSigns.ToString("00") + " / " + exitSignsColldier.Length.ToString("00");

        checkCounter++;

        if(checkCounter >= 3)
        {
            showHelperArrow = true;
            CountExitSignMatches();
        }

        // The finish check uses the fixed number 10, not the number of sign colliders found.
        if (matchSigns == 10)
        {
            gameModeAudio.PlayOneShot(positiveCheckSound);
            checkCounter = 0;
            baseText.SetActive(false);
            finishText.SetActive(true);
            checkBtn.SetActive(false);
            backToMenuBtn.SetActive(true);
        }else
        {
            gameModeAudio.PlayOneShot(negativeCheckSound);
        }
    }
}
