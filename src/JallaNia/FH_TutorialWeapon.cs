/*
 * Drives a tutorial turret through aiming, a single manual shot and a scripted lock-on volley at
 * two shark targets. A shot click reads the pointer position, turns the gun and its base to a
 * clamped angle, then plays the muzzle sparkles, the recoil tweens and the bullet flight.
 * UseSkillLock attaches the lock marker to the first pivot and starts Update's timed volley of 30
 * pooled bullets, which ends by raising Event_FinshShotShark. OnClickChangeLockBtn moves the
 * marker to the second pivot and fires five more bullets, ending with Event_Award. Init must run
 * before any shot, because it caches the input controller that PlayerShoot reads.
 */
using DG.Tweening;
using JallaNia;
using System;
using System.Collections;
using UnityEngine;

namespace JallaNia {
	public class FH_TutorialWeapon : MonoBehaviour {
		#region Variable
		// ====== Global ======
		private InputController m_InputController;

		[SerializeField] private GameObject m_WeaponSkin = null;
		[SerializeField] private GameObject m_WeaponBaseSkin = null;
		[SerializeField] private GameObject m_Gun = null;
		[SerializeField] private GameObject m_Bullet = null;
		[SerializeField] private GameObject m_BulletSprite = null;
		[SerializeField] private GameObject m_ShootSparkles = null;
		[SerializeField] private GameObject m_BulletExplosion = null;

		/// <summary>
		/// Last aim angle in degrees, kept within [-90, 90] by GetRotateAngle and recomputed before
		/// every turn.
		/// </summary>
		private float m_fRotateAngle = 0f;
		private SerialNumber m_SerialNumber = new SerialNumber();

		private Vector2 m_vShootPos = Vector2.zero;

		/// <summary>
		/// Not serialized, so every instance shows muzzle sparkles for a fixed 0.05 s.
		/// </summary>
		private float m_fSparklesEffectTime = 0.05f;
		/// <summary>
		/// Used both as the tween time toward the shoot pose and as the wait in FinishShootEffect
		/// before the components tween back over m_fFinishShootTime.
		/// </summary>
		[SerializeField] private float m_fShootEffectTime = 0.05f;
		[SerializeField] private float m_fFinishShootTime = 0.05f;

		[Header("Shoot Effects")]
		[SerializeField] private GameObject[] m_WeaponComponents;
		/// <summary>
		/// These arrays run parallel to m_WeaponComponents by index; if an array is shorter, later
		/// components keep that property unchanged.
		/// </summary>
		[SerializeField] private Vector3[] m_vInitPos;
		[SerializeField] private Vector3[] m_vShootObjPos;
		[SerializeField] private Vector3[] m_vInitScale;
		[SerializeField] private Vector3[] m_vShootScale;
		// For shoot effect active
		[SerializeField] private bool[] m_bInitActive;
		[SerializeField] private bool[] m_bShootActive;

		/// <summary>
		/// Holds the pending FinishShootEffect so that a new shot can stop it before the earlier
		/// return tween starts.
		/// </summary>
		private Coroutine m_Coroutine;

		// ====== Global ======

		[Header("Skill")]
		[SerializeField] private GameObject m_SkillObj;     // 技能(鎖定)
		[SerializeField] private GameObject m_SkillBtn;     // 技能按鈕
		[SerializeField] private GameObject m_Tip;  // 技能按鈕上的提示
		[SerializeField] private GameObject m_SkillSec;  //技能CD秒數字串
		[SerializeField] private GameObject m_CDSec;  //技能CD冷卻秒數
		[SerializeField] private GameObject m_SkillUseSprite;  //使用後技能的樣子
		[SerializeField] private GameObject m_SkillSign;  //可使用的圖示
		[SerializeField] private SpriteRenderer m_SkillSignTitle;   // 可使用圖示，標題
		[SerializeField] private SpriteRenderer m_SkillSignLight;   // 可使用圖示，底部光環
		[SerializeField] private GameObject m_LockImg;   // 鎖定的圖片
		[SerializeField] private Sprite[] LockLangSprite;   // 鎖定多國語系圖片
		[SerializeField] private GameObject[] LockBulletList;

		public Transform m_SharkPivot01;
		public Transform m_SharkPivot02;

		/// <summary>
		/// m_IsLocking makes Update keep aiming at the target, _ShowBullet runs the timed volley,
		/// and b_Target2 selects the second pivot for aiming, volley and hit flicker.
		/// </summary>
		private bool m_IsLocking = false;       // 是否鎖定
		private bool _ShowBullet = false;
		private bool b_Target2 = false;
		private Tweener _MoveTweener = null;
		/// <summary>
		/// Shots fired so far by LockShoot; _Time counts down to the next one, 0.5 s before the
		/// first shot and 0.15 s between later shots.
		/// </summary>
		private int _BulletNum = 0;
		private float _Time = 0.5f;
		// Callback
		public Action Event_FinshShotShark;
		public Action Event_FinishPause;
		public Action Event_Award;
		#endregion

		#region Function
		private void Update () {
			// 自動鎖定龜
			if (m_IsLocking == true) {
				if (b_Target2 == false) {
					m_fRotateAngle = GetRotateAngle(m_SharkPivot01.position);
				} else {
					m_fRotateAngle = GetRotateAngle(m_SharkPivot02.position);
				}
				TurnWeaponDirection(m_fRotateAngle);
			}

			//演出連續射擊
			if (_ShowBullet) {
				_Time -= Time.deltaTime;
				if (_Time <= 0f) {
					if (b_Target2 == false) {
						// Only 20 pooled bullets serve 30 shots: shots 0–19 use indexes 0–19 and
						// shots 20–29 reuse 0–9. LockShoot increments the count first, so the
						// check after the 30th shot sees 30 and ends the volley, about 0.5 + 29 ×
						// 0.15 = 4.85 s after locking.
						int NUM = _BulletNum % 20;
						LockShoot(NUM, m_SharkPivot01.gameObject, 5f);
						if (_BulletNum == 30) {
							_BulletNum = 0;
							_ShowBullet = false;
							if (Event_FinshShotShark != null)
								Event_FinshShotShark();
						}
					} else {
						// Indexes LockBulletList by the raw count, so this needs the count back at
						// 0, as the first volley leaves it, and at least five bullets. The fifth
						// shot ends the volley and hides the lock marker.
						LockShoot(_BulletNum, m_SharkPivot02.gameObject, 5f);
						if (_BulletNum == 5) {
							_ShowBullet = false;
							m_LockImg.SetActive(false);
							if (Event_Award != null)
								Event_Award();
						}
					}
					// Resets the countdown so that later shots come every 0.15 s.
					_Time = 0.15f;
				}
			}
		}

		/// <summary>
		/// /// 初始化
		/// </summary>
		public void Init () {
			// Must be set before PlayerShoot, which reads the pointer position through it.
			m_InputController = InputController.Instance;

			// 還原角度
			ReTurnRotate();

			m_SharkPivot01.gameObject.GetComponentInChildren<SpriteFlicker>().Transparent(false);
			m_SharkPivot02.gameObject.GetComponentInChildren<SpriteFlicker>().Transparent(false);
		}

		/// <summary>
		/// 射擊按鈕
		/// </summary>
		public void OnClickShootBtn () {
			// 找到角度 、射擊
			PlayerShoot();

			// EXP 提示隱藏
			FH_TutorialSystem.Instance.getTutorialUI().Event_Shoot();
		}

		/// <summary>
		/// 射擊
		/// </summary>
		private void PlayerShoot () {
			// 找到角度
			m_vShootPos = m_InputController.GetMousePos();
			m_fRotateAngle = GetRotateAngle(m_vShootPos);
			TurnWeaponDirection(m_fRotateAngle);

			// 射擊
			ShootBullet(m_vShootPos);
		}

		/// <summary>
		/// 取得旋轉角度
		/// </summary>
		/// <param name="vShootPos"></param>
		/// <returns></returns>
		private float GetRotateAngle (Vector2 vShootPos) {
			var fWeaponPosXDifferentValue = -m_WeaponSkin.transform.position.x;
			var fWeaponPosYDifferentValue = -m_WeaponSkin.transform.position.y;
			// Atan2 takes x first, so the angle is measured from straight up and grows toward +x.
			// The offsets are floored to whole units and the result is clamped to ±90. Example:
			// weapon at (0, -4) and target (3, 0) give atan2(3, 4) ≈ 36.9°. A target down and to
			// the right giving atan2(1, -1) = 135° is clamped to 90°.
			var fRotateValue = Mathf.Atan2(Mathf.Floor(vShootPos.x + fWeaponPosXDifferentValue), Mathf.Floor(vShootPos.y + fWeaponPosYDifferentValue)) * Mathf.Rad2Deg;
			var m_fMaxRotateValue = 90f;
			if (fRotateValue > m_fMaxRotateValue) {
				fRotateValue = m_fMaxRotateValue;
			}

			if (fRotateValue < -m_fMaxRotateValue) {
				fRotateValue = -m_fMaxRotateValue;
			}
			return fRotateValue;
		}

		/// <summary>
		/// 旋轉角度
		/// </summary>
		/// <param name="rotateValue"></param>
		private void TurnWeaponDirection (float rotateValue) {
			// The angle is negated because a positive Z rotation turns counterclockwise, while a
			// positive angle here means turning toward +x.
			m_Gun.transform.localRotation = Quaternion.Euler(0f, 0f, rotateValue * -1);
			m_WeaponBaseSkin.transform.localRotation = Quaternion.Euler(0f, 0f, rotateValue * -1);
		}

		/// <summary>
		/// 射擊
		/// </summary>
		private void ShootBullet (Vector2 vShootPos) {
			// 槍口粒子
			ShootSparkles();

			// 射擊物件位移
			ShootEffect();

			m_Bullet.SetActive(true);

			// The bullet reaches the point in 0.5 s. The delayed call at the same 0.5 s swaps it
			// for the explosion and notifies the tutorial fish, and the explosion is hidden at 1.2
			// s.
			m_Bullet.transform.DOMove(new Vector3(vShootPos.x, vShootPos.y, 0), 0.5f);

			DOVirtual.DelayedCall(0.5f, () => {
				m_BulletSprite.SetActive(false);
				m_BulletExplosion.SetActive(true);
				FH_TutorialSystem.Instance.getTutorialFish().ShootTurtleEnd();
			});

			DOVirtual.DelayedCall(1.2f, () => {
				m_BulletExplosion.SetActive(false);
			});

			// AU
			if (AudioManager.Instance != null) {
				AudioManager.Instance.PlayOneShot("03_shoot");
			}
		}

		/// <summary>
		/// 粒子效果
		/// </summary>
		private void ShootSparkles () {
			// Coroutines cannot start on an inactive object, so in that case the sparkles are only
			// hidden.
			if (this.gameObject.activeInHierarchy == true) {
				StartCoroutine(ShowShootSparkles(m_fSparklesEffectTime));
			} else {
				m_ShootSparkles.SetActive(false);
			}
		}

		/// <summary>
		/// 顯示粒子效果
		/// </summary>
		private IEnumerator ShowShootSparkles (float fDelay) {
			m_ShootSparkles.SetActive(true);
			yield return new WaitForSeconds(fDelay);
			m_ShootSparkles.SetActive(false);
		}

		/// <summary>
		/// 射擊特效 = 搖擺 + 變大
		/// </summary>
		private void ShootEffect () {
			// 初始化物件位置及大小
			InitShootEffect();
			// The init pose is applied first so that every shot tweens from the same start. Each
			// component then tweens toward its shoot position and scale; null entries are logged
			// and skipped.
			for (int i = 0; i < m_WeaponComponents.Length; i++) {
				if (m_WeaponComponents[i] == null) {
					Debug.Log("m_WeaponComponents = null", Debug.PrintLevel.all);
				} else {
					// 位移
					if (m_vShootObjPos.Length > i) {
						m_WeaponComponents[i].transform.DOLocalMove(m_vShootObjPos[i], m_fShootEffectTime);
					}

					// 變大
					if (m_vShootScale.Length > i) {
						m_WeaponComponents[i].transform.DOScale(m_vShootScale[i], m_fShootEffectTime);
					}

					// 物件的 Active 狀態
					if (m_bShootActive.Length > i) {
						m_WeaponComponents[i].SetActive(m_bShootActive[i]);
					}
				}
			}

			// 開啟 Coroutine
			if (gameObject.activeInHierarchy == true && m_Coroutine != null) {
				// Stopping the previous FinishShootEffect keeps an earlier shot's return tween
				// from starting in the middle of this shot's recoil.
				StopCoroutine(m_Coroutine);
			}

			if (gameObject.activeInHierarchy == true) {
				// Guarded by activeInHierarchy for the same reason as ShootSparkles:
				// StartCoroutine cannot run on an inactive object.
				m_Coroutine = this.StartCoroutine(FinishShootEffect());
			}
		}

		// 初始化物件位置及大小
		private void InitShootEffect () {
			for (int i = 0; i < m_WeaponComponents.Length; i++) {
				if (m_WeaponComponents[i] == null) {
					Debug.Log("m_WeaponComponents = null", Debug.PrintLevel.all);
				} else {
					// 位置
					if (m_vInitPos.Length > i) {
						m_WeaponComponents[i].transform.localPosition = m_vInitPos[i];
					}

					// 大小
					if (m_vInitScale.Length > i) {
						m_WeaponComponents[i].transform.localScale = m_vInitScale[i];
					}

					// 物件的 Active 狀態
					if (m_bInitActive.Length > i) {
						m_WeaponComponents[i].SetActive(m_bInitActive[i]);
					}
				}
			}
		}

		// 動畫完成
		private IEnumerator FinishShootEffect () {
			// Waits until the outward tween has finished, then tweens back to the init pose and
			// restores the init active states.
			var _WaitForSeconds = new WaitForSeconds(m_fShootEffectTime);
			yield return _WaitForSeconds;
			for (int i = 0; i < m_WeaponComponents.Length; i++) {
				// 位移
				if (m_vInitPos.Length > i) {
					m_WeaponComponents[i].transform.DOLocalMove(m_vInitPos[i], m_fFinishShootTime);
				}

				// 大小
				if (m_vInitScale.Length > i) {
					m_WeaponComponents[i].transform.DOScale(m_vInitScale[i], m_fFinishShootTime);
				}

				// 物件的 Active 狀態
				if (m_bInitActive.Length > i) {
					m_WeaponComponents[i].SetActive(m_bInitActive[i]);
				}
			}
		}

		private void ReTurnRotate () {
			this.m_Gun.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		}
		#endregion
		/// <summary>
		/// 鎖定
		/// </summary>
		public void UseSkillLock () {
			ShowSign();

			// 鎖定標誌往上浮
			Vector3 Local = Vector3.zero;
			// Read before reparenting, so that Local is the world position of the marker's old
			// parent, or of the marker itself if it has none.
			if (m_LockImg.transform.parent != null)
				Local = m_LockImg.transform.parent.position;
			else
				Local = m_LockImg.transform.position;
			// Assigning parent keeps the world position, so tweening the local position to zero
			// slides the marker onto the pivot.
			m_LockImg.transform.parent = m_SharkPivot01;
			m_LockImg.transform.localScale = Vector3.one;
			// Duration is 0.0005 × squared distance, capped at 0.3 s. A distance of 20 gives 400 ×
			// 0.0005 = 0.2 s; a distance of 30 gives 0.45 s, which is capped to 0.3 s.
			float Time = 0.0005f * (Local - m_SharkPivot01.position).sqrMagnitude;
			if (Time > 0.3f) Time = 0.3f;
			_MoveTweener = m_LockImg.transform.DOLocalMove(Vector3.zero, Time).SetEase(Ease.Linear).SetAutoKill(true);
			// OnComplete snaps the marker exactly to zero, and OnKill clears the stored tweener
			// once auto-kill removes it.
			_MoveTweener.OnComplete(() => {
				m_LockImg.transform.localPosition = Vector3.zero;
			});
			_MoveTweener.OnKill(() => {
				_MoveTweener = null;
			});

			// 回到射擊角度
			m_fRotateAngle = GetRotateAngle(m_SharkPivot01.position);
			TurnWeaponDirection(m_fRotateAngle);

			// Setting both flags starts Update's tracking and the volley; the first shot fires
			// when the remaining _Time runs out.
			m_IsLocking = true;      //鎖定此對象
			_ShowBullet = true;
		}

		/// <summary>
		/// Fires one pooled bullet at Target. Its start is the bullet's local position offset by
		/// the negated weapon local position. Time is passed on to the bullet's Init, and callers
		/// here pass 5. Each call spends lock score through the tutorial UI and increments
		/// _BulletNum, which Update reads to end the volley.
		/// </summary>
		private void LockShoot (int Num, GameObject Target, float Time = 17.7f) {
			_MoveTweener = null;
			// 槍口粒子
			ShootSparkles();

			// 射擊物件位移
			ShootEffect();

			// AU
			if (AudioManager.Instance != null) {
				AudioManager.Instance.PlayOneShot("03_shoot");
			}

			//子彈初始化
			float fWeaponPosXDifferentValue = -m_WeaponSkin.transform.localPosition.x;
			float fWeaponPosYDifferentValue = -m_WeaponSkin.transform.localPosition.y;
			Vector3 vWeaponBasePos = new Vector2(
				LockBulletList[Num].transform.localPosition.x + fWeaponPosXDifferentValue,
				LockBulletList[Num].transform.localPosition.y + fWeaponPosYDifferentValue
				);
			LockBulletList[Num].SetActive(true);
			LockBulletList[Num].GetComponent<FH_TutorialBullet>().Init(vWeaponBasePos, Time, Target, 17.7f);

			// EXP 使用
			FH_TutorialSystem.Instance.getTutorialUI().UseLockScore();
			_BulletNum++;
		}

		/// <summary>
		/// 換目標按鈕
		/// </summary>
		public void OnClickChangeLockBtn () {
			// Performs the same marker move as UseSkillLock, but toward the second pivot.
			if (Event_FinishPause != null)
				Event_FinishPause();
			// AU
			if (AudioManager.Instance != null) {
				AudioManager.Instance.PlayOneShot("Lock_change");
			}

			// 鎖定標誌往上浮
			Vector3 Local = Vector3.zero;
			if (m_LockImg.transform.parent != null)
				Local = m_LockImg.transform.parent.position;
			else
				Local = m_LockImg.transform.position;
			m_LockImg.transform.parent = m_SharkPivot02;
			m_LockImg.transform.localScale = Vector3.one;
			float Time = 0.0005f * (Local - m_SharkPivot02.position).sqrMagnitude;
			if (Time > 0.3f) Time = 0.3f;
			_MoveTweener = m_LockImg.transform.DOLocalMove(Vector3.zero, Time).SetEase(Ease.Linear).SetAutoKill(true);
			_MoveTweener.OnComplete(() => {
				m_LockImg.transform.localPosition = Vector3.zero;
			});
			_MoveTweener.OnKill(() => {
				_MoveTweener = null;
			});

			m_fRotateAngle = GetRotateAngle(m_SharkPivot02.position);
			TurnWeaponDirection(m_fRotateAngle);

			// Tracking stops, so the gun keeps the angle just set toward the second pivot.
			// b_Target2 redirects Update's volley, and _BulletNum carries on from its current
			// value.
			m_IsLocking = false;
			_ShowBullet = true;
			b_Target2 = true;
			//隱藏提示文字及箭頭
			FH_TutorialSystem.Instance.getTutorialUI().CloseLcokTigger();
		}

		/// <summary>
		/// 顯示技能可使用訊號
		/// </summary>
		private void ShowSign () {
			m_SkillSign.SetActive(true);
			Vector3 MoveTo = new Vector3(0f, 200f);

			// The sign rises 200 units over 0.5 s. The title then pops to 1.5× and settles
			// elastically to 1× while the light stretches from zero width. Last, the light and
			// then the title fade out.
			Sequence _Plan = DOTween.Sequence();
			m_SkillSignLight.transform.localScale = new Vector3(0f, 1f, 1f);
			_Plan.Append(m_SkillSign.transform.DOLocalMove(m_SkillSign.transform.localPosition + MoveTo, 0.5f).SetEase(Ease.InCubic));
			_Plan.Append(m_SkillSignTitle.transform.DOScale(1.5f, 0.2f));
			_Plan.Append(m_SkillSignTitle.transform.DOScale(1f, 0.3f).SetEase(Ease.OutElastic));
			_Plan.Join(m_SkillSignLight.transform.DOScaleX(1f, 0.5f).SetEase(Ease.OutElastic));
			_Plan.Append(m_SkillSignLight.DOFade(0f, 0.3f));
			_Plan.Append(m_SkillSignTitle.DOFade(0f, 0.3f).SetDelay(0.3f));

			// Alphas are restored to 1 so that the next ShowSign starts fully visible, and then
			// the sign is hidden.
			_Plan.OnComplete(() => {
				m_SkillSignLight.SetAlpha(1f);
				m_SkillSignTitle.SetAlpha(1f);
				HideSign();
				_Plan.Kill();
			});

			_Plan.Play();
		}

		/// <summary>
		/// 隱藏技能可用訊號
		/// </summary>
		private void HideSign () {
			// Returns early when no sign object is assigned.
			if (m_SkillSign == null) {
				return;
			}
			DOTween.Kill(m_SkillSign);
			m_SkillSign.SetActive(false);
		}

		public void HitFish () {
			// Flashes whichever shark is the current target in red.
			if (b_Target2 == false)
				m_SharkPivot01.gameObject.GetComponentInChildren<SpriteFlicker>().FlickColor(Color.red, 0.12f, 4);
			else
				m_SharkPivot02.gameObject.GetComponentInChildren<SpriteFlicker>().FlickColor(Color.red, 0.12f, 4);
		}
	}
}
