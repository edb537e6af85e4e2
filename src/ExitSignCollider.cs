/*
 * Lets the player flip an exit sign by pulling the trigger while a SteamVR hand is inside its
 * trigger volume. Each flip swaps the texture on the sign's second material and records whether
 * the new state matches its ExitSign's isShowPath, then asks GameModeHandler to recount all
 * matches.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Valve.VR.InteractionSystem;

public class ExitSignCollider : MonoBehaviour
{
    public bool isMatch { get; private set; }

    public Renderer exitSignRenderer;
    public Texture enabledTexture;
    public Texture disabledTexture;
 
    public GameObject helperArrow;

    /// <summary>
    /// Holds the last hand that entered; any tagged hand leaving clears it, even if it is not the
    /// stored one.
    /// </summary>
    private Hand playerHand;
    private bool enabledSign = true;
       
    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PlayerHand"))
        {
            if(other.GetComponent<Hand>() != null)
            {
                playerHand = other.GetComponent<Hand>();
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("PlayerHand"))
        {
            if (other.GetComponent<Hand>() != null && playerHand != null)
            {
                playerHand = null;
            }
        }
    }

    public void Update()
    {
        if (playerHand == null)
            return;

        if (!playerHand.controller.GetHairTriggerDown())
            return;

        if (enabledSign)
        {
            // Index 1 requires the renderer to have at least two materials.
            exitSignRenderer.materials[1].mainTexture = disabledTexture;
            enabledSign = false;
        }else
        {
            exitSignRenderer.materials[1].mainTexture = enabledTexture;
            enabledSign = true;
        }
        CheckMatch();
        GameModeHandler.Instance.CountExitSignMatches();
    }

    public void CheckMatch()
    {
        // A sign matches when it is lit exactly when its ExitSign shows the path, for example
        // isShowPath true and enabledSign true.
        isMatch = GetComponent<ExitSign>().isShowPath == enabledSign;
    }
}
