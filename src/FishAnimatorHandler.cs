/*
 * Drives a fish's look through two parallel sets of animators. Unity Animators are steered by an
 * integer "State" parameter and their speed. Spine SkeletonAnimations are steered by animation
 * name on track 0 and their timeScale. Callers use the instance methods, or pass a fish Transform
 * to the static SetState, which finds the handler in that fish. Spine listeners are added and
 * removed by array index.
 */
using System.Collections;
using UnityEngine;

public class FishAnimatorHandler : MonoBehaviour
{
	/// <summary>
	/// Fills the Animator list from children only when the inspector left it empty. The Spine array
	/// gets no such fallback.
	/// </summary>
	private void Awake()
	{
		if (this.m_AnimatorList == null || this.m_AnimatorList.Length == 0)
		{
			this.m_AnimatorList = base.GetComponentsInChildren<Animator>();
		}
	}

	/// <summary>
	/// A null fish is ignored silently. A fish with no handler on itself or its children logs an
	/// error. Otherwise the state is set without looping.
	/// </summary>
	public static void SetState(Transform Fish, EFishAnimaitonState State)
	{
		if (Fish == null)
		{
			return;
		}
		FishAnimatorHandler componentInChildren = Fish.GetComponentInChildren<FishAnimatorHandler>();
		if (componentInChildren == null)
		{
			Debug.LogError("FishAnimatorHandler SetState ObjectName: " + Fish.name + " FishAnimatorHandler is null!");
			return;
		}
		componentInChildren.SetState(State, false);
	}

	/// <summary>
	/// Every Animator gets the enum's number as "State". Every skeleton gets the enum member's name
	/// as the animation on track 0.
	/// </summary>
	public void SetState(EFishAnimaitonState State, bool isLoop = false)
	{
		if (this.m_AnimatorList != null)
		{
			for (int i = 0; i < this.m_AnimatorList.Length; i++)
			{
				this.m_AnimatorList[i].SetInteger("State", (int)State);
			}
		}
		if (this.m_SkeletonAimation != null)
		{
			for (int j = 0; j < this.m_SkeletonAimation.Length; j++)
			{
				// Skeletons with no animation of that name are skipped, so they keep playing their
				// current animation.
				if (this.m_SkeletonAimation[j].Skeleton.Data.FindAnimation(State.ToString()) != null)
				{
					// Zeroing TrackTime on the returned entry starts the new animation from its
					// first frame.
					this.m_SkeletonAimation[j].state.SetAnimation(0, State.ToString(), isLoop).TrackTime = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Applies one factor to both systems, so 0.5 halves and 0 freezes Animators and Spine
	/// together.
	/// </summary>
	public void SetSpeed(float Speed)
	{
		if (this.m_AnimatorList != null)
		{
			for (int i = 0; i < this.m_AnimatorList.Length; i++)
			{
				this.m_AnimatorList[i].speed = Speed;
			}
		}
		if (this.m_SkeletonAimation != null)
		{
			for (int j = 0; j < this.m_SkeletonAimation.Length; j++)
			{
				this.m_SkeletonAimation[j].timeScale = Speed;
			}
		}
	}

	/// <summary>
	/// Animators go back to State 0 at speed 1, and Spine tracks mix to empty over 0.1 seconds.
	/// Spine timeScale keeps whatever SetSpeed last set. Unity also calls a method named Reset in
	/// the editor when the component is added or reset.
	/// </summary>
	public void Reset()
	{
		if (this.m_AnimatorList != null)
		{
			for (int i = 0; i < this.m_AnimatorList.Length; i++)
			{
				this.m_AnimatorList[i].SetInteger("State", 0);
				this.m_AnimatorList[i].speed = 1f;
			}
		}
		if (this.m_SkeletonAimation != null)
		{
			for (int j = 0; j < this.m_SkeletonAimation.Length; j++)
			{
				this.m_SkeletonAimation[j].state.SetEmptyAnimations(0.1f);
			}
		}
	}

	/// <summary>
	/// Unlike the public SetState, this waits for the end of the frame, then writes State to a
	/// single Animator.
	/// </summary>
	private IEnumerator SetState(Animator Anim, EFishAnimaitonState State)
	{
		yield return new WaitForEndOfFrame();
		Anim.SetInteger("State", (int)State);
		yield break;
	}

	/// <summary>
	/// Adds the delegate to the indexed skeleton's Spine Complete event. A missing array, or an
	/// index at or past its length, is ignored. Remove it later with the same delegate instance.
	/// </summary>
	public void AddAnimEndEvent(int AnimIndex, Spine.AnimationState.TrackEntryDelegate EndEvent)
	{
		if (this.m_SkeletonAimation == null)
		{
			return;
		}
		if (this.m_SkeletonAimation.Length <= AnimIndex)
		{
			return;
		}
		this.m_SkeletonAimation[AnimIndex].state.Complete += EndEvent;
	}

	public void RemoveAnimEndEvent(int AnimIndex, Spine.AnimationState.TrackEntryDelegate EndEvent)
	{
		if (this.m_SkeletonAimation == null)
		{
			return;
		}
		if (this.m_SkeletonAimation.Length <= AnimIndex)
		{
			return;
		}
		this.m_SkeletonAimation[AnimIndex].state.Complete -= EndEvent;
	}

	/// <summary>
	/// Same guards as AddAnimEndEvent, but this adds the delegate to Spine's keyed Event.
	/// </summary>
	public void AddAnimEvent(int AnimIndex, Spine.AnimationState.TrackEntryEventDelegate Event)
	{
		if (this.m_SkeletonAimation == null)
		{
			return;
		}
		if (this.m_SkeletonAimation.Length <= AnimIndex)
		{
			return;
		}
		this.m_SkeletonAimation[AnimIndex].state.Event += Event;
	}

	public void RemoveAnimEvent(int AnimIndex, Spine.AnimationState.TrackEntryEventDelegate Event)
	{
		if (this.m_SkeletonAimation == null)
		{
			return;
		}
		if (this.m_SkeletonAimation.Length <= AnimIndex)
		{
			return;
		}
		this.m_SkeletonAimation[AnimIndex].state.Event -= Event;
	}

	/// <summary>
	/// Multiplies the first skeleton's bone world X and Y by that skeleton's local scale, with Z
	/// set to 0. For example, WorldX 2 and WorldY 1 at scale (0.5, 0.5) give (1, 0.5, 0).
	/// </summary>
	public Vector3 GetBonePosition(string name)
	{
		if (this.m_SkeletonAimation != null)
		{
			return new Vector3(this.m_SkeletonAimation[0].skeleton.FindBone(name).WorldX * this.m_SkeletonAimation[0].transform.localScale.x, this.m_SkeletonAimation[0].skeleton.FindBone(name).WorldY * this.m_SkeletonAimation[0].transform.localScale.y, 0f);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Returns the text form of the first skeleton's AnimationState object.
	/// </summary>
	public string GetAnimationName()
	{
		return this.m_SkeletonAimation[0].state.ToString();
	}

	[SerializeField]
	private Animator[] m_AnimatorList;

	[SerializeField]
	private Spine.Unity.SkeletonAnimation[] m_SkeletonAimation;
}
