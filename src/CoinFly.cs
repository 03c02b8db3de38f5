/*
 * Plays a coin-burst effect. Begin loads CoinFlyPrefab from Resources, finds a parent for it and
 * passes three path points into the clone's CoinFly. PlayCoinEffect copies those points into the
 * FireworkManager path and fires invokeCoinFly on a timer, once per coin. Each call hands this
 * object and the name flyEndCallback to PlayAndCallback. flyEndCallback stops the looping sound
 * and removes the object.
 */
using UnityEngine;

/// <summary>
/// 金幣飛出去再轉回來的文
/// </summary>
public class CoinFly : MonoBehaviour
{
    #region 公開變數

    #endregion

    #region 私有變數

    public FireworkManager m_FireworkManager;
    public int iFlyAmount;
    public int iTotalAmount;
    public Vector2 Pos1;
    public Vector2 Pos2;
    public Vector2 Pos3;



    #endregion

    #region Unity 內建函式



    #endregion

    #region 自訂函式

    /// <summary>
    /// The parent is chosen in this order: the given target, then the object tagged CoinFlyRoot,
    /// then a new CoinEffect instance under the object tagged MessageRoot. If none of these exists,
    /// or the prefab does not load, the method returns null.
    /// </summary>
    public static GameObject Begin(int coinAmount, Vector2 start, Vector2 reentryPoint, Vector2 goal, GameObject target = null, bool randFly = true)
    {
        var prefab = Resources.Load("CoinFlyPrefab");
        if (target == null)
        {
            target = GameObject.FindWithTag(@"CoinFlyRoot");
            if (target == null)
            {
                var effect = Resources.Load("CoinEffect");
                var parent = GameObject.FindWithTag(@"MessageRoot");
                if (effect != null && parent != null)
                {
                    var effectInst = Instantiate(effect) as GameObject;
                    effectInst.transform.SetParent(parent.transform, false);
                    target = effectInst;
                }
            }
        }

        if (target == null)
            return null;

        if (prefab != null)
        {
            var clone = Instantiate(prefab) as GameObject;
            if (clone != null)
            {
                // Setting transform.parent keeps the clone's world position.
                clone.transform.parent = target.transform;

                CoinFly ray = clone.GetComponent<CoinFly>();
                if (ray != null)
                {
                    ray.Pos1 = start;
                    ray.Pos2 = reentryPoint;
                    ray.Pos3 = goal;

                    ray.m_FireworkManager.spriteRoot = target.transform;
                    ray.PlayCoinEffect(coinAmount, randFly);
                }
                return clone;
            }
        }
        return null;
    }

    public void PlayCoinEffect(int coinAmount, bool randFly = true)
    {
        // Without a FireworkManager nothing plays, and the object is destroyed after 0.3 s.
        if (m_FireworkManager == null)
            DestroyObject(gameObject, 0.3f);
        else
        {
            iTotalAmount = coinAmount;
            m_FireworkManager.worldPath[0].localPosition = Pos1;
            m_FireworkManager.worldPath[1].localPosition = Pos2;
            m_FireworkManager.worldPath[2].localPosition = Pos3;

            if (randFly)
            {
                // Only the middle point gets an offset when randFly is set.
                m_FireworkManager.worldPathRandomOffset = new Vector2[] { new Vector2(0f, 0f), new Vector2(0.5f, -0.5f), new Vector2(0f, 0f) };
            }
            else
            {
                m_FireworkManager.worldPathRandomOffset = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f) };
            }

            // For 5 coins, the calls come at 0.01, 0.16, 0.31, 0.46 and 0.61 s.
            InvokeRepeating(@"invokeCoinFly", 0.01f, 0.15f);

            PrefabSingleton<CommSound>.Instance.PlaySoundLoop(CommSound.SOUND_ID.COIN_BLING);
            PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.COIN_OUT);

        }

    }

    private void invokeCoinFly()
    {
        iFlyAmount++;
        m_FireworkManager.PlayAndCallback(gameObject, @"flyEndCallback");
        // The count is checked after the call, so an amount of 0 or 1 still sends one coin.
        if (iFlyAmount >= iTotalAmount)
        {
            CancelInvoke(@"invokeCoinFly");
            return;
        }
    }

    private void flyEndCallback()
    {
        PrefabSingleton<CommSound>.Instance.StopSound(CommSound.SOUND_ID.COIN_BLING);
        // Each call schedules destruction 0.3 s later, so the earliest call removes the object.
        DestroyObject(gameObject, 0.3f);
    }

    #endregion

}
