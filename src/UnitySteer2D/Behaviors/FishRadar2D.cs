using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TickedPriorityQueue;

namespace UnitySteer2D.Behaviors
{
	/// <summary>
	/// A radar is a proximity detector with which an agent can sense
	/// the presence of other fish.
	/// 
	/// The fish list is exposed through the <see cref="Fishes"/>
	/// property.
	/// </summary>
	/// <remarks>
	/// The radar operates on a queue with separate tick settings from
	/// all other processes. You can pause and resume the radar at any time
	/// by making it inactive or active.
	/// </remarks>
	public class FishRadar2D : MonoBehaviour
	{
		[SerializeField]
		private string _queueName = "FishRadar2D";
		
		[SerializeField]
		private int _maxQueueProcessedPerUpdate = 20;
		
		[SerializeField]
		private int _preAllocateSize = 30;
		
		private TickedObject _tickedObject;
		private UnityTickedQueue _steeringQueue;
		private List<DetectableObject2D> _detectedObjects;

		private List<Fish2D> _fishes;
		
		/// <summary>
		/// Gets the fish to which this radar belongs.
		/// </summary>
		/// <value>The fish.</value>
		public Fish2D Fish { get; private set; }

		public List<Fish2D> Fishes
		{
			get{ return _fishes; }
		}

		/// <summary>
		/// Is executed on each radar update tick.
		/// </summary>
		public Action<FishRadar2D> OnDetected = delegate { };

		/// <summary>
		/// Raises the awake event. Gets the referenced fish.
		/// </summary>
		protected virtual void Awake ()
		{
			Fish = GetComponent<Fish2D>();
			_fishes = new List<Fish2D> ();
			// Sized at three times the pre-allocation to leave room for fish that flock together.
			_detectedObjects = new List<DetectableObject2D> (_preAllocateSize * 3); // HACK: 3 is a mathematically WAG on how many Fishs might be flocking together
		}

		/// <summary>
		/// Raises the start event.
		/// Collects the fish list only once at the beginning.
		/// </summary>
		protected virtual void Start ()
		{
			// The fish list is read once; fish added to FishMaintainer later are never seen.
			foreach (var obj in FishMaintainer.Instance.FishObjs) 
			{
				_fishes.Add (obj.GetComponent<Fish2D> ());
			}
		}

		private void OnEnable()
		{
			// A new ticked object is made on each enable and removed on disable, so pausing by
			// deactivation stops the callbacks.
			_tickedObject = new TickedObject (OnUpdateRadar) { TickLength = 1f/60f };
			_steeringQueue = UnityTickedQueue.GetInstance(_queueName);
			_steeringQueue.Add(_tickedObject);
			// The limit is shared by every radar using the same queue name; the last one enabled
			// sets it.
			_steeringQueue.MaxProcessedPerUpdate = _maxQueueProcessedPerUpdate;
		}
		
		private void OnDisable()
		{
			if (_steeringQueue != null)
			{
				_steeringQueue.Remove(_tickedObject);
			}
		}

		private void OnUpdateRadar(object obj)
		{
			if (OnDetected != null)
				OnDetected(this);
		}

		void OnDestroy()
		{
			if(_fishes != null)
			{
				_fishes.Clear();
				_fishes = null;
			}

			if(_detectedObjects != null)
			{
				_detectedObjects.Clear();
				_detectedObjects = null;
			}
		}
	}
}
