/*
 * Places caught fish at stopping places and drives each resulting FishCatched until it is
 * released. A normal catch goes to the place holding the fewest fish, counted per place. Multi-hit
 * catches share one tornado place, marked by index 3, and each is stacked 50 units below the
 * previous one. Update calls Process on every live catch each frame. ReleaseStoppingPlace is
 * hooked to the static FishCatched.OnReleaseEnd event; it frees the slot, drops the entry and ends
 * the fish. Once every multi-hit fish has reached its wait-end state, the tornado shrinks and all
 * waiting fish are sent to their end together.
 */
using UnityEngine;
using System.Collections.Generic;
using OceanKing;
using UnitySteer2D.Behaviors;

public class FishCatchedBuilder : MonoBehaviour 
{
	public Transform[] StoppingPlace;
	public Transform MultiHitStoppingPlace;

	/// <summary>
	/// Holds every active catch, normal and multi-hit. Update walks it each frame and
	/// ReleaseStoppingPlace removes entries from it.
	/// </summary>
	private List<FishCatched> FishesCatchedList = null;
	/// <summary>
	/// Counts the fish currently assigned to each StoppingPlace entry. Start sizes it to match that
	/// array.
	/// </summary>
	private int[] FishInPlaceCount = null;
	/// <summary>
	/// Counts multi-hit catches in flight. It rises on creation, falls on release, and is compared
	/// against TornadoingEndFishCount.
	/// </summary>
	private int MultiHitCatchCount = 0;

	/// <summary>
	/// Counts multi-hit fish that have reached enumWaitEnd. It is reset to zero only when the last
	/// multi-hit fish releases.
	/// </summary>
	private int TornadoingEndFishCount = 0;

	public float MOVE_DRAG_TIME;
	/// <summary>
	/// Place index given to multi-hit catches. The callback and ReleaseStoppingPlace compare
	/// against it and skip FishInPlaceCount for these catches.
	/// </summary>
	private readonly int MultiHitCatchPlaceIndex = 3;

	/// <summary>
	/// Makes the seat-dependent placement of the builder and the tornado run only on the first
	/// multi-hit catch.
	/// </summary>
	private bool IsMyCatchPlaceSet = false;

	private static FishCatchedBuilder _instance = null;

	public static FishCatchedBuilder Instance
	{
		get 
		{		
			// Looks the builder up by scene path for callers that run before Start has set
			// _instance.
			if(_instance == null)
			{
				_instance = GameObject.Find("/Managers/OceanKing_FishCatchBuilder").GetComponent<FishCatchedBuilder>();
			}
			return _instance;
		}
	}

	void Start () 
	{
		_instance = this;

		// The static event keeps a reference to this handler, so OnDestroy must unsubscribe it or
		// a destroyed builder would still be called.
		FishCatched.OnReleaseEnd += ReleaseStoppingPlace;

		int placeCount = StoppingPlace.Length;
		FishInPlaceCount = new int[placeCount];
		for(int i = 0; i < placeCount; i++)
		{
			FishInPlaceCount[i] = 0;
		}

		FishesCatchedList = new List<FishCatched>();
	}

	void OnDestroy()
	{
		FishCatched.OnReleaseEnd -= ReleaseStoppingPlace;

		_instance = null;
	}

	public void CreateFishCatched(UnitySteer2D.Behaviors.Fish2D _fish2D, OceanKing_FeatureKind _featureKill = OceanKing_FeatureKind.NON)
	{
		int placeIdx = AllocateStoppingPlace();
		if(placeIdx < 0)
		{
			Debug.LogError("[FishCatchedBuilder] Can not find the stopping place.");
			return;
		}
		// The target is the place's local position, so it is relative to that place's parent.
		Vector3 targetPos = StoppingPlace[placeIdx].transform.localPosition;
		FishCatched fishCatched = new FishCatched();
		fishCatched.Create(this, _fish2D, placeIdx, targetPos, _featureKill);
		FishesCatchedList.Add(fishCatched);
	}

	//We specify a catch station for multi-hit fish
	public void CreateMultiHitCatched(UnitySteer2D.Behaviors.Fish2D _fish2D)
	{
		// The first multi-hit catch moves the builder to the local weapon position. It also puts
		// the tornado swirl at (-200, -220) for seats 0 and 3, and at (200, -220) for the other
		// seats.
		if(!IsMyCatchPlaceSet)
		{
			IsMyCatchPlaceSet = true;

			//CATCH PLACE
			transform.localPosition = PlayerInfoManager.Instance.GetMyWeaponPosition().localPosition;

			//TORNADO POS
			if(PlayerInfoManager.Instance.m_iSeatID == 0 || PlayerInfoManager.Instance.m_iSeatID == 3)
				MultiHitStoppingPlace.GetComponent<TornadoByDoTween>().SetSwrildWindPos(new Vector3(-200, -220, 0), PlayerInfoManager.Instance.IsReverseSeat);
			else
				MultiHitStoppingPlace.GetComponent<TornadoByDoTween>().SetSwrildWindPos(new Vector3(200, -220, 0), PlayerInfoManager.Instance.IsReverseSeat);

			// On a reversed seat the copied weapon position is mirrored vertically.
			if(PlayerInfoManager.Instance.IsReverseSeat)
				transform.localPosition = new Vector3(transform.localPosition.x, -transform.localPosition.y, transform.localPosition.z);
		}
		FishCatched fishCatched = new FishCatched();
		fishCatched.Create(this, _fish2D, MultiHitCatchPlaceIndex, MultiHitStoppingPlace.localPosition, OceanKing_FeatureKind.NON);
		
		// Each multi-hit fish sits 50 units lower than the one before. For example, the third fish
		// (count 2) gets (0, -100, 0).
		Vector3 offsetPos = MultiHitCatchCount*new Vector3(0f, -50f, 0f);
		float offsetAngle = PlayerInfoManager.Instance.IsReverseSeat ? 0 : 180;

		// Only multi-hit catches register FishCatchStateChangeCallback, so normal catches get no
		// state callbacks from this class.
		fishCatched.SetParameter(FishCatchStateChangeCallback, true, offsetPos, offsetAngle);
		FishesCatchedList.Add(fishCatched);

		// The count is raised after the offset is computed, so the offset reflects only the
		// earlier multi-hit fish.
		MultiHitCatchCount++;
	}

	public bool IsMultiHitCatching
	{
		get {return MultiHitCatchCount>0?true:false;}
	}

	/// <summary>
	/// On arrival, a multi-hit fish joins the tornado and its steering is switched off so that only
	/// the tornado moves it. ReleaseStoppingPlace switches steering back on.
	/// </summary>
	void FishCatchStateChangeCallback(int placeIdx, FishCatched _fishCatched, FishCatched.enumFishCatchedState state)
	{
		if(placeIdx == MultiHitCatchPlaceIndex)
		{
			if(state == FishCatched.enumFishCatchedState.enumOnStoppingPlace)
			{
				int tAngle = 6;
				MultiHitStoppingPlace.GetComponent<TornadoByDoTween>().AppendTweenObject(_fishCatched.m_Fish2D.gameObject, tAngle);
				_fishCatched.m_Fish2D.gameObject.GetComponent<FishSteering2D>().enabled = false;
			}
			else if(state == FishCatched.enumFishCatchedState.enumWaitEnd)
			{
				TornadoingEndFishCount++;
				// With 3 fish in flight, nothing happens until the third one reports enumWaitEnd.
				// Then the tornado scales down and all waiting fish go to their end at once.
				if(MultiHitCatchCount == TornadoingEndFishCount)
				{
					// Loops over a snapshot, so entries removed from FishesCatchedList during the
					// loop do not shift the indices being walked.
					FishCatched[] _fishsCatchedArray = FishesCatchedList.ToArray();
					MultiHitStoppingPlace.GetComponent<TornadoByDoTween>().ScaleDown();
					for(int i = 0; i < _fishsCatchedArray.Length; i++)
					{
						if(_fishsCatchedArray[i].IsWaitToEnd())
							_fishsCatchedArray[i].GotoEnd();
					}
				}
			}
		}
	}

	void Update()
	{
		// Same snapshot approach, so a Process call that leads to a release cannot disturb this
		// loop.
		FishCatched[] _fishsCatchedArray = FishesCatchedList.ToArray();
		for(int i = 0; i < _fishsCatchedArray.Length; i++)
		{
			_fishsCatchedArray[i].Process();
		}
	}
	/// <summary>
	/// Picks the least-loaded place, keeping the first one on ties, and reserves it by raising its
	/// count. For example, counts {2,1,1} pick index 1 and become {2,2,1}.
	/// </summary>
	int AllocateStoppingPlace()
	{
		int emptyPlaceIdx = -1;
		int minFishCount = 9999;
		for(int i = 0; i < FishInPlaceCount.Length; i++)
		{
			if(FishInPlaceCount[i] < minFishCount)
			{
				minFishCount = FishInPlaceCount[i];
				emptyPlaceIdx = i;
			}
		}
		FishInPlaceCount[emptyPlaceIdx]++;
		return emptyPlaceIdx;
	}

	/// <summary>
	/// Setting transform.parent keeps the world transform. The saved local scale and position are
	/// therefore written back, so the fish keeps the same local values under its new parent.
	/// </summary>
	void ReleaseStoppingPlace(int placeIdx, FishCatched _fishCatched)
	{
		if(placeIdx == MultiHitCatchPlaceIndex)
		{
			MultiHitCatchCount--;

			_fishCatched.m_Fish2D.gameObject.GetComponent<FishSteering2D>().enabled = true;
			Vector3 localScale = _fishCatched.m_Fish2D.transform.localScale;
			Vector3 localPosition = _fishCatched.m_Fish2D.transform.localPosition;
			_fishCatched.m_Fish2D.transform.parent = FishMaintainer.Instance.FishObjs[0].transform.parent;
			_fishCatched.m_Fish2D.transform.localScale = localScale;
			_fishCatched.m_Fish2D.transform.localPosition = localPosition;

			// The tornado is stopped and reset only after the last multi-hit fish releases.
			// TornadoingEndFishCount is zeroed ready for the next round.
			if(MultiHitCatchCount == 0)
			{
				TornadoingEndFishCount = 0;
				MultiHitStoppingPlace.GetComponent<TornadoByDoTween>().Stop();
				MultiHitStoppingPlace.GetComponent<TornadoByDoTween>().Reset();
			}
		}
		else
		{
			// Frees one slot so AllocateStoppingPlace can give this place out again.
			FishInPlaceCount[placeIdx]--;
		}
		FishesCatchedList.Remove(_fishCatched);
		_fishCatched.m_Fish2D.End();
	}
}
