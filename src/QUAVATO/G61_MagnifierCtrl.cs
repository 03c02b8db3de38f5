using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// The magnifier that shows a line multiplier, free spin count or award: its clips call
    /// OnStartOpen as the lens opens and OnAnimationEnd when the show is over, which hides it.
    /// </summary>
    public class G61_MagnifierCtrl : MonoBehaviour
    {
        [SerializeField] private string m_OpenAudioKey = "magnifier_open";

        public void OnStartOpen()
        {
            SlotAudioManager.Instance.PlayOnce(m_OpenAudioKey);
        }

        public void OnAnimationEnd()
        {
            gameObject.SetActive(false);
        }
    }
}
