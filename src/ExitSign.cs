/*
 * Places and drives one exit sign. Initialize applies the per-mode entry for the selected
 * scenario. When this sign's ID is in the active scenario's wrong-turn list, it also shows the
 * standard cross and the stop texture. FindExitWayMultiple walks the walkable exit points whose
 * obstacles are all disabled and asks FindExitWay whether the nav agent's first path leg runs
 * along the sign's signed direction. The resulting isShowPath picks an animated arrow or a
 * mode-specific cross, moves slot 1 of the arrow renderer between its saved emissive material and
 * NonEmissive, and sets the way or stop texture.
 */
using System.Collections;
using UnityEngine;

public class ExitSign : MonoBehaviour
{
    /// <summary>
    /// Compared with each WrongTurnInitID entry of the active scenario in Initialize.
    /// </summary>
    public int ID;
    /// <summary>
    /// One placement per mode: Initialize uses the first entry whose type matches the mode and
    /// applies its active flag and world position.
    /// </summary>
    [System.Serializable]
    public class ModeProperties
    {
        public ScenarioHandler.ScenarioType type;
        public bool isActive;
        public Vector3 Position;
    }
    public ModeProperties[] PropArray;
    public enum ExitSignDirection {Front, Back, Left, Right}
    [Header("References")]
    public MeshRenderer rendererSignArrow;
    public UnityEngine.AI.NavMeshAgent navAgent;
    public Texture2D emissionTextureWay;
    public Texture2D emissionTextureStop;
    [Header("Settings")]
    public bool isActiveSign;
    /// <summary>
    /// Indexes the direction table in FindExitWay, so the enum order matters: Front maps to
    /// -forward, Back to forward, Left to right, Right to -right.
    /// </summary>
    public ExitSignDirection signedDirection;
    /// <summary>
    /// Written only by FindExitWay and cleared at the start of each search.
    /// </summary>
    public bool isShowPath { get; private set; }
    /// <summary>
    /// Only used to let the first FindExitWayMultiple call pass without a search.
    /// </summary>
    int iterations;

    /// <summary>
    /// Stays null until a cross is first shown; once set, an arrow can put slot 1 back.
    /// </summary>
    Material startMaterial;


    public SignAnim Arrow;
    public SignAnim Cross;
    public SignAnim CrossStandard;

    [Header("Materials")]
    public Material NonEmissive;
    public bool  isClickable;
    /// <summary>
    /// Set by the cross methods; when no path is shown and the sign is not clickable, true selects
    /// the stop texture.
    /// </summary>
    bool Fader;

    public void Initialize()
    {
        // Undefinied uses the Standard entry; any mode not listed leaves placement unchanged.
        switch (ScenarioHandler.Instance.CurrentlySelectedMode)
        {
            case ScenarioHandler.ScenarioType.Undefinied:
            case ScenarioHandler.ScenarioType.Standard:

                // If no entry matches, the active state and position keep their scene values.
                for (int i = 0; i < PropArray.Length; i++)
                {
                    if (PropArray[i].type.Equals(ScenarioHandler.ScenarioType.Standard))
                    {
                        gameObject.SetActive(PropArray[i].isActive);
                        transform.position = PropArray[i].Position;
                        break;
                    }
                }

                break;

            case ScenarioHandler.ScenarioType.Matrix:

                for (int i = 0; i < PropArray.Length; i++)
                {
                    if (PropArray[i].type.Equals(ScenarioHandler.ScenarioType.Matrix))
                    {
                        gameObject.SetActive(PropArray[i].isActive);
                        transform.position = PropArray[i].Position;
                        break;
                    }
                }

                break;
        }


        // A listed ID starts this sign with the standard cross and the stop texture; break ends
        // the scan at the first match.
        if (ScenarioHandler.Instance.activeScenario.WrongTurnInitID != null)
        {
            foreach (int wrongTurnID in ScenarioHandler.Instance.activeScenario.WrongTurnInitID)
            {
                if (wrongTurnID.Equals(ID))
                {
                    Arrow.gameObject.SetActive(false);
                    Cross.gameObject.SetActive(false);
                    CrossStandard.gameObject.SetActive(true);
                    CrossStandard.SetStandardCross();

                    // Reading materials gives this renderer's own material instances, so only this
                    // sign's face changes.
                    rendererSignArrow.materials[1].SetTexture("_MainTex", emissionTextureStop);
                    rendererSignArrow.materials[1].SetTexture("_EmissionMap", emissionTextureStop);
                    break;
                }
            }

        }

    }

    public IEnumerator FindExitWayMultiple()
    {
        // The first call only sets iterations to 1 and ends; each later call runs the search
        // below.
        if (iterations == 0) { iterations++; }
        else
        {

        // Starts from no path, then waits one frame before reading the exit points.
        isShowPath = false;
        yield return null;

        // Because the loop ends once isShowPath is true, the first matching exit decides, and a
        // later miss cannot clear it.
        for (int i = 0; i < ExitSignHandler.Instance.exitPoints.Length && !isShowPath; i++)
        {
            // Exits marked not walkable, or with any enabled NavMeshObstacle, are skipped.
            if (!ExitSignHandler.Instance.exitPoints[i].isWalkable) continue;

            bool allObstaclesAreDisabled = true;

            for (int j = 0; j < ExitSignHandler.Instance.exitPoints[i].Obstacles.Length; j++)
            {
                if (ExitSignHandler.Instance.exitPoints[i].Obstacles[j].GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled)
                {
                    allObstaclesAreDisabled = false;
                    break;
                }
            }
            if (allObstaclesAreDisabled)
            {
                // StartCoroutine needs an active object, so an inactive sign skips the path check
                // and keeps isShowPath false.
                if (gameObject.activeInHierarchy)
                {
                    yield return StartCoroutine(FindExitWay(ExitSignHandler.Instance.exitPoints[i].point.position));

                }

            }
        }

        // A sign without an Arrow only gets the texture and collider steps below.
        if (Arrow != null)
        {
            if (isShowPath)
            {
                Arrow.gameObject.SetActive(true);
                Cross.gameObject.SetActive(false);
                CrossStandard.gameObject.SetActive(false);

                Arrow.StartAnim();

                // Puts back the emissive face saved when the first cross swapped in NonEmissive.
                if (startMaterial != null)
                {
                    Material[] tempMaterials = rendererSignArrow.materials;
                    tempMaterials[1] = startMaterial;
                    rendererSignArrow.materials = tempMaterials;
                    ExitSignEmissionOn();
                }
            }
            else
            {
                // Standard and Undefinied show the standard cross; Matrix shows the adaptive
                // cross.
                switch (ScenarioHandler.Instance.CurrentlySelectedMode)
                {
                    case ScenarioHandler.ScenarioType.Undefinied:
                    case ScenarioHandler.ScenarioType.Standard:
                        StandartCross();

                        break;
                    case ScenarioHandler.ScenarioType.Matrix:
                        AdaptiveCross();

                        break;
                }
            }
        }
       
        if (!isClickable)
        {
            // Way texture when a path is shown or Fader is false, stop texture otherwise. Example:
            // a Matrix Front sign with no path sets Fader true and shows stop, while a Left sign
            // shows way.
            rendererSignArrow.materials[1].SetTexture("_MainTex", isShowPath || !Fader ? emissionTextureWay : emissionTextureStop);
            rendererSignArrow.materials[1].SetTexture("_EmissionMap", isShowPath || !Fader ? emissionTextureWay : emissionTextureStop);
        }
            

        // CheckMatch runs only after the arrow, cross and textures have been updated.
        if (this.GetComponent<ExitSignCollider>() != null)
        {
            this.GetComponent<ExitSignCollider>().CheckMatch();
        }


        }
    }

    /// <summary>
    /// Saves slot 1 in startMaterial before its first replacement, so a later arrow can put it back.
    /// </summary>
    private void StandartCross()
    {
        Arrow.gameObject.SetActive(false);
        Cross.gameObject.SetActive(false);
        CrossStandard.gameObject.SetActive(true);

        CrossStandard.StartAnim();

        // Makes a no-path, non-clickable sign use the stop texture.
        Fader = true;
        // materials returns a copy of the array, so slot 1 is edited there and the array is
        // assigned back.
        Material[] tempMaterials = rendererSignArrow.materials;
        if (startMaterial == null) startMaterial = tempMaterials[1];
        tempMaterials[1] = NonEmissive;
        rendererSignArrow.materials = tempMaterials;
    }

    private void AdaptiveCross()
    {
        Arrow.gameObject.SetActive(false);
        Cross.gameObject.SetActive(true);
        CrossStandard.gameObject.SetActive(false);

        Cross.StartAnim();

        // Front and Back signs go dark like the standard cross; Left and Right keep an emissive
        // face.
        if (signedDirection.Equals(ExitSignDirection.Back) || signedDirection.Equals(ExitSignDirection.Front))
        {
            Fader = true;
            Material[] tempMaterials = rendererSignArrow.materials;
            if (startMaterial == null) startMaterial = tempMaterials[1];
            tempMaterials[1] = NonEmissive;
            rendererSignArrow.materials = tempMaterials;
        }
        else
        {
            Fader = false;
            Material[] tempMaterials = rendererSignArrow.materials;
            if (startMaterial == null) startMaterial = tempMaterials[1];
            tempMaterials[1] = NonEmissive;


            // startMaterial was set just above, so slot 1 ends as startMaterial with emission on
            // rather than NonEmissive.
            if (startMaterial != null)
            {
                tempMaterials[1] = startMaterial;
                ExitSignEmissionOn();
            }

            rendererSignArrow.materials = tempMaterials;
        }

    }


    /// <summary>
    /// Sets isShowPath only when a path is found; a failed CalculatePath leaves the earlier value.
    /// </summary>
    public IEnumerator FindExitWay(Vector3 exitPos)
    {
        var path = new UnityEngine.AI.NavMeshPath(); 
        if (!navAgent.CalculatePath(exitPos, path)) yield break; 

        // Direction of the path's first leg from the agent.
        Vector3 directionOne = ( path.corners[1] - path.corners[0] ).normalized; 
        // Unit vector the sign points along, chosen by enum index: Front 0, Back 1, Left 2, Right
        // 3.
        Vector3 directionTwo = new Vector3[] 
        { 
            -transform.forward, 
            transform.forward, 
            transform.right, 
            -transform.right 
        } [(int) signedDirection];  

        // Both vectors are unit length, so a dot above 0.5 means less than 60 degrees apart; a leg
        // 45 degrees off gives about 0.71 (shown), one at 90 degrees gives 0 (not shown).
        isShowPath = Vector3.Dot( directionOne, directionTwo ) > 0.5f; 
    }
    public void ExitSignEmissionOn()
    {
        // (0.5, 1, 0.5) times 2 gives (1, 2, 1) with alpha 2, an HDR green brighter than 1.
        rendererSignArrow.materials[1].SetColor("_EmissionColor", new Color(0.5f, 1, 0.5f) * 2);
    }
    public void ExitSignEmissionOff()
    {
        // Black emission turns the glow off.
        rendererSignArrow.materials[1].SetColor("_EmissionColor", Color.black);
    }
    
}
