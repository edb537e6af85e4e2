/*
 * Asset of timing, loop, fade-mode and sprite values that each SignAnim reads through Settings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Valsano/AnimSettings")]
public class SignAnimationSettings : ScriptableObject 
{
	public float startDelay;
	public float endDelay;
	public float speedTime;
	public bool Loop = true;
	public float delayBetweenFade;
	public bool JustFade;
	public Sprite [] Arrows;
}
