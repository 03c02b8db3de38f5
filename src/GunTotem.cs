/*
 * Flies a dropped weapon totem from its drop point to a collect point, then hands the weapon to a
 * seat. Init stores the endpoints and the weapon data; Start subscribes to the animation's end
 * callback. That callback raises is_trigger_collect, after which Update moves the totem on every
 * frame. On arrival it triggers the feature sign and the weapon change, unless the seat is closed,
 * and then destroys itself.
 */
using UnityEngine;
using OceanKing;

public class GunTotem : MonoBehaviour {
    public float totem_flying_duration;
    private bool is_trigger_collect;
    Vector3 drop_pos;
    Vector3 collect_pos;
    private float t; 	
	int m_weaponIndex;
	int m_weaponType;
	string m_strFeatureId;
    public AnimationEventCallback animation;
    private Animator electic_gun_totem_animator;

    void Start () {
        // The totem stays where it is until the animation-end callback fires; only then does
        // Update begin moving it.
        animation.onAnimationEndCallback += TriggerCollectElecticGunTotem;
        t = 0f;
    }
    void Update() {
        if (is_trigger_collect) {
            CollectElecticGunTotem();
        }
    }

    public void Init(Vector3 _drop_pos, Vector3 _collect_pos, int _weaponIndex, int _weaponType, string _strFeatureId) {
        drop_pos = _drop_pos;
        collect_pos = _collect_pos;
		m_weaponIndex = _weaponIndex;
		m_weaponType = _weaponType;
		m_strFeatureId = _strFeatureId;
	}

    public void CollectElecticGunTotem() {
        t += Time.deltaTime;
        // Mathf.Lerp clamps its factor to 0..1, so the position cannot overshoot collect_pos. For
        // example, with a duration of 0.5 and t of 0.25 the totem sits halfway. z is forced to 0.
        float x = Mathf.Lerp(drop_pos.x, collect_pos.x, t / totem_flying_duration);
        float y = Mathf.Lerp(drop_pos.y, collect_pos.y, t / totem_flying_duration);
        transform.position = new Vector3(x, y, 0f);
        // This call happens on every frame of the flight, not once.
        OceanKing_WeaponSystem.Instance.OnGunAnimeBegin(m_weaponIndex);

        // The comparison is strictly greater than 1, so arrival is handled on the first frame
        // after t passes the duration.
        if (t / totem_flying_duration > 1f) {
            // When the seat is closed, no weapon is granted, but the totem is still destroyed.
            if (!PlayerInfoManager.Instance.IsSeatClosed(m_weaponIndex)) {
				if (m_weaponType == (int)WeaponType.DRILLCRAB) {
					OceanKingFeatureHandler.Instance.TriggerSign(OceanKing_FeatureKind.DrillCrab, m_strFeatureId);
					OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._drill_addgun);
				} else if (m_weaponType == (int)WeaponType.ELEC) {
					OceanKingFeatureHandler.Instance.TriggerSign(OceanKing_FeatureKind.ElecCrab, m_strFeatureId);
				}
				OceanKing_WeaponSystem.Instance.ChangeWeapon(m_weaponIndex, m_weaponType, m_strFeatureId);
			}
			GameObject.Destroy(gameObject);
            is_trigger_collect = false;
            t = 0f;
			
		}
    }

    private void TriggerCollectElecticGunTotem() {
        is_trigger_collect = true;
    }
}
