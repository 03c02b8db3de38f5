using UnityEngine;

/// <summary>
/// The effect shown on the top bar's jackpot (must-hit fire, lightning): the effect prefab's root
/// component. Init starts it when it is made; UpdateEffect is called each time the jackpot amount
/// is shown again. The base shows the effect's object and keeps it as it is.
/// </summary>
public class TopbarJackpotEffectBase : MonoBehaviour
{
    public virtual void Init()
    {
        gameObject.SetActive(true);
    }

    public virtual void UpdateEffect()
    {
    }
}
