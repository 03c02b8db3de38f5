/*
 * Plays the hand sprite animation when BodyAnimationOver is called.
 */
using UnityEngine;

public class PassCardGodOfWealthAnimation : MonoBehaviour
{
	public UISpriteAnimation				m_HandUISpriteAnimation;

	public void BodyAnimationOver()
	{
		m_HandUISpriteAnimation.Play ();
	}
}
