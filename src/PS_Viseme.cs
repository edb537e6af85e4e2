/*
 * Animates blinking, eye gaze and head turning for a character. Update starts up to three
 * coroutines, keyed on the blinking, targetLooking and randomLooking flags. Each coroutine loops
 * while its flag holds and clears its handle on exit, so Update can start it again later. The
 * looking coroutines only set the headX and lookXY targets. Update then eases toward those targets
 * every frame, by smoothing the animator's LookHorizontal value and moving the eye material's
 * texture offset. Random looking takes priority over target looking.
 */
using System.Collections;
using UnityEngine;

public class PS_Viseme : MonoBehaviour
{
    const float lookTuning = 0.5f;

    [Header("Blinking")]
    public bool blinking = true;
    public float blinkingSpeed = 1f;
    public float blinkingSeparationMin = 2f;
    public float blinkingSeparationMax = 4f;

    [Header("Looking")]
    public float lookingSpeed = 1f;
    [Range(0f, 1f)]
    public float lookingHeadSmooth = 0.4f;
    public bool randomLooking = true;
    public float randomLookingChangeMin = 0.5f;
    public float randomLookingChangeMax = 2f;

    public SkinnedMeshRenderer[] blendRenderers;
    public SkinnedMeshRenderer eyeRenderer;

    public bool targetLooking;
    public Transform targetLookingPos;

    Animator animator;

    float headX;
    Vector2 lookXY;
    float headVelocityX;

    float lastTurnTime;

    Coroutine routineBlinking;
    Coroutine routineTargetLooking;
    Coroutine routineRandomLooking;

    public void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Update()
    {
        if (blinking && routineBlinking == null)
            routineBlinking = StartCoroutine(Blinking());

        // Target looking runs only while random looking is off, so the two never write lookXY at
        // once.
        if (targetLooking && !randomLooking && routineTargetLooking == null)
            routineTargetLooking = StartCoroutine(TargetLooking());

        if (randomLooking && routineRandomLooking == null)
            routineRandomLooking = StartCoroutine(RandomLooking());

        if (targetLooking || randomLooking)
        {
            UpdateHeadDirection();
            UpdateEyeDirection();
        }
    }

    // --- Updates ---

    IEnumerator Blinking()
    {
        while (blinking)
        {
            float timer = 0f;
            // The phase runs from 0 to 1 at blinkingSpeed per second, e.g. blinkingSpeed 1 gives a
            // one-second blink.
            while (timer <= 1f)
            {
                SetBlinking(timer);
                timer += Time.deltaTime * blinkingSpeed;
                yield return null;
            }
            // Phase 1 maps to weight 0, so each blink ends fully open even when the last frame
            // overshot.
            SetBlinking(1f);

            yield return new WaitForSeconds(Random.Range(blinkingSeparationMin, blinkingSeparationMax));
        }
        routineBlinking = null;
    }

    IEnumerator TargetLooking()
    {
        while (targetLooking && !randomLooking)
        {
            Vector3 headVector = transform.InverseTransformDirection(targetLookingPos.position - transform.position);
            Vector3 headDir = headVector.normalized;
            float headAngle = 0;

            // If the target is nearly straight above or below (horizontal offset 0.35 or less),
            // the angle stays 0 and the head is not turned.
            if (Vector3.ProjectOnPlane(headVector, Vector3.up).magnitude > 0.35f)
                headAngle = Mathf.Atan2(headDir.x, headDir.z) * Mathf.Rad2Deg;
            // Angles of 15° or less map to 0 and 180° maps to ±1, signed by side, e.g. 97.5° gives
            // 0.5.
            headX = Mathf.Sign(headAngle) * Mathf.Clamp01(Mathf.InverseLerp(15f, 180f, Mathf.Abs(headAngle)));

            Vector3 lookDir = eyeRenderer.bones[0].InverseTransformDirection((targetLookingPos.position - eyeRenderer.bounds.center).normalized);
            // Clamps the eye offset to ±0.01 horizontally and ±0.005 vertically, the same range
            // RandomLooking uses. For example, lookDir.x of 0.25 becomes 0.5, giving 0.005.
            lookXY = new Vector2(Mathf.Clamp(lookDir.x / lookTuning, -1f, 1f) * 0.01f,
                                 Mathf.Clamp(-lookDir.y / lookTuning, -1f, 1f) * 0.005f);

            yield return null;
        }
        routineTargetLooking = null;
    }

    IEnumerator RandomLooking()
    {
        while (randomLooking)
        {
            lookXY = new Vector2(Random.Range(-0.01f, 0.01f), Random.Range(-0.005f, 0.005f));
            yield return new WaitForSeconds(Random.Range(randomLookingChangeMin, randomLookingChangeMax));
        }
        routineRandomLooking = null;
    }

    void SetBlinking(float phase)
    {
        // The weight rises from 0 to 100 at phase 0.5 and falls back to 0, e.g. phase 0.25 or 0.75
        // gives 50.
        float weight = Mathf.PingPong(phase * 200f, 100f);

        for (int i = 0; i < blendRenderers.Length; ++i)
        {
            // Shapes a mesh lacks return -1 and are skipped below.
            int indexBlinkLeft = blendRenderers[i].sharedMesh.GetBlendShapeIndex("Blink_Left");
            int indexBlinkRight = blendRenderers[i].sharedMesh.GetBlendShapeIndex("Blink_Right");
            int indexSquintLeft = blendRenderers[i].sharedMesh.GetBlendShapeIndex("Squint_Left");
            int indexSquintRight = blendRenderers[i].sharedMesh.GetBlendShapeIndex("Squint_Right");

            if (indexBlinkLeft != -1) blendRenderers[i].SetBlendShapeWeight(indexBlinkLeft, weight);
            if (indexBlinkRight != -1) blendRenderers[i].SetBlendShapeWeight(indexBlinkRight, weight);
            if (indexSquintLeft != -1) blendRenderers[i].SetBlendShapeWeight(indexSquintLeft, weight);
            if (indexSquintRight != -1) blendRenderers[i].SetBlendShapeWeight(indexSquintRight, weight);
        }
    }

    void UpdateHeadDirection()
    {
        // A turn animation fires at most once per 1.5 s, and only past 0.8. With the 15–180°
        // mapping, that is about 147°.
        if (Time.time - lastTurnTime > 1.5f && Mathf.Abs(headX) > 0.8f)
        {
            animator.SetTrigger(Mathf.Sign(headX) == 1 ? "TurnR" : "TurnL");
            lastTurnTime = Time.time;
        }

        // SmoothDamp starts from the animator's current value, and headVelocityX carries the
        // damping speed between frames.
        animator.SetFloat("LookHorizontal", Mathf.SmoothDamp(animator.GetFloat("LookHorizontal"), headX, ref headVelocityX, lookingHeadSmooth));
    }

    void UpdateEyeDirection()
    {
        // The eye moves at most lookingSpeed texture units per second toward lookXY.
        eyeRenderer.material.mainTextureOffset = Vector2.MoveTowards(eyeRenderer.material.mainTextureOffset, lookXY, lookingSpeed * Time.deltaTime);
    }
}
