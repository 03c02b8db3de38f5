/*
 * Steers a 2D vehicle by setting its velocity directly from the steering result, clamped to
 * MaxSpeed. Speed and facing are derived from that velocity, and a Speedometer2D, when present,
 * supplies the reported speed.
 */
using UnityEngine;

namespace UnitySteer2D.Behaviors {
	[AddComponentMenu("UnitySteer2D/Objects/Biped Vehicle")]
	public class Biped2D : TickedVehicle2D {
		#region Private data
		private float _speed;
		private Vector2 _velocity;
		#endregion
		
		public override float Speed {
			get {
				return Speedometer2D == null ? _speed : Speedometer2D.Speed;
			}
		}
		
		public override Vector2 Velocity {
			protected set {
				// With MaxSpeed 5, an input of (6,8) becomes (3,4), giving speed 5 and orientation
				// (0.6,0.8); a speed near zero gives zero orientation and avoids dividing by zero.
				_velocity = Vector2.ClampMagnitude(value, MaxSpeed);
				
				_speed = _velocity.magnitude;
				TargetSpeed = _speed;
				
				OrientationVelocity = !Mathf.Approximately(_speed, 0) ? _velocity/_speed : Vector2.zero;
			}
			
			get {
				return _velocity;
			}
		}
		
		protected override void OnEnable() {
			base.OnEnable();
			Velocity = Vector2.zero;
		}
		
		protected override void SetCalculatedVelocity (Vector2 velocity) {
			Velocity = velocity;
		}
		
		protected override Vector2 CalculatePositionDelta (float deltaTime) {
			return Velocity*deltaTime;
		}
		
		protected override void ZeroVelocity () {
			Velocity = Vector2.zero;
		}
	}
}
