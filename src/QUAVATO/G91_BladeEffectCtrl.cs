using UnityEngine;

namespace QUAVATO
{
    /// <summary>The blade slash over a falling reel: one of its effects is picked at random.</summary>
    public class G91_BladeEffectCtrl : MonoBehaviour
    {
        [SerializeField] private GameObject[] m_BladeEffects;

        public void RandomPlay()
        {
            int _pick = Random.Range(0, m_BladeEffects.Length);
            for (int i = 0; i < m_BladeEffects.Length; i++)
            {
                // Re-enabling replays the effect's animation from its start.
                m_BladeEffects[i].SetActive(false);
                m_BladeEffects[i].SetActive(i == _pick);
            }
        }
    }
}
