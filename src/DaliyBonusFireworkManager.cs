using UnityEngine;

public class DaliyBonusFireworkManager : MonoBehaviour {

	public GameObject m_PathsPrefab;											// Paths Prefab
	public FireworkManager m_FireworkManager;									// Reference to the Firework Manager	
	public Transform[] m_FlyBeginPaths = null;									// Fly Begin Paths
	public Transform m_FlyEndPath = null;										// Fly End Path

	private PathsController m_PathsController = null;							// Paths Controller

	private int m_iCoinFlyCount = 0;											// Coin Fly Count
	private int m_iCoinFlyAmount = 0;											// Coin Fly Amount

	private GameObject m_CallTarget = null;										// Call target


	/// <summary>
	/// Play the specified paths by index
	/// </summary>
	/// <param name="index">Index.</param>
	public void Play(int index, int amount, GameObject target) {
		if (index < 0 || index >= m_FlyBeginPaths.Length) {
			return;
		}

		if (m_FireworkManager == null) {
			return;
		}

		m_CallTarget = target;
		m_iCoinFlyAmount = amount;
		m_iCoinFlyCount = 0;

		// The begin path appears twice so the coin starts on it and then drifts by the second
		// entry's random offset before heading to the end path.
		Transform[] paths = { m_FlyBeginPaths[index], m_FlyBeginPaths[index], m_FlyEndPath };
		Vector2[] offsets = { Vector2.zero, new Vector2(0.5f, -0.5f), Vector2.zero };
		m_FireworkManager.worldPath = paths;
		m_FireworkManager.worldPathRandomOffset = offsets;
		m_FireworkManager.spriteAmount = 1;
		m_FireworkManager.tweenType = iTween.EaseType.easeOutSine;
		m_FireworkManager.speed = 0.05f;

		// Fires every 0.1 seconds until the count reaches the amount; an amount of zero or less
		// never matches, so the repeat is never cancelled.
		InvokeRepeating("InvokeCoinFly", 0.01f, 0.1f);
	}

	/// <summary>
	/// Invokes the fly.
	/// </summary>
	private void InvokeCoinFly()
	{
		if (m_iCoinFlyCount == 0)
		{
			PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.COIN_OUT);
			PrefabSingleton<CommSound>.Instance.PlaySoundLoop(CommSound.SOUND_ID.COIN_BLING);			
		}

		// Add one
		++m_iCoinFlyCount;

		// Only the last coin registers the callback, so CallbackFunc runs once, after the final
		// flight.
		if (m_iCoinFlyCount == m_iCoinFlyAmount)
		{
			CancelInvoke("InvokeCoinFly");
			m_FireworkManager.PlayAndCallback(gameObject, "CallbackFunc");
		}
		else
		{
			m_FireworkManager.Play(false);
		}		
	}

	/// <summary>
	/// Callbacks the func.
	/// </summary>
	public void CallbackFunc()
	{
		PrefabSingleton<CommSound>.Instance.StopSound(CommSound.SOUND_ID.COIN_BLING);		

		// Requires the target passed to Play; a null target here throws.
		m_CallTarget.SendMessage("CoinFlyFinished");
	}

	void OnDestroy() {
		if (m_PathsController != null) {
			Destroy(m_PathsController.gameObject);
		}

		if (m_FlyBeginPaths != null && m_FlyBeginPaths.Length > 0) {
			for (int i = 0; i < m_FlyBeginPaths.Length; ++i) {
				// Assumes every slot is filled; a null entry throws before the check runs.
				if (m_FlyBeginPaths[i].gameObject) {
					Destroy(m_FlyBeginPaths[i].gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake() {		
		// The prefab's path 0 is the end, and paths 1 onward become begin paths, so the begin list
		// is one shorter than the prefab's list.
		if (m_PathsPrefab != null) {
			GameObject paths = Instantiate(m_PathsPrefab, Vector3.zero, Quaternion.identity) as GameObject;

			m_PathsController = paths.GetComponent<PathsController>();

			// Set the end path
			m_FlyEndPath = m_PathsController.GetPathByIndex(0);

			// Set the begin paths
			m_FlyBeginPaths = new Transform[m_PathsController.m_Paths.Length - 1];
			// Index i-1 shifts the paths down by one, so with four prefab paths the begin list
			// holds prefab paths 1 to 3 at slots 0 to 2.
			for (int i = 1; i < m_PathsController.m_Paths.Length; ++i) {
				m_FlyBeginPaths[i - 1] = m_PathsController.m_Paths[i];
			}
		}
	}
}
