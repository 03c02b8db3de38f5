/*
 * Keeps a tip panel hidden from Start until ShowTips activates its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class SkillIconTips : MonoBehaviour
    {
        [SerializeField] RectTransform Background;
        [SerializeField] GameObject Tip;

        void Start()
        {
            // Start runs once before the first frame, so the panel begins hidden.
            gameObject.SetActive(false);
        }

        public void ShowTips(ESkillType SkillID)
        {
            gameObject.SetActive(true);
        }
    }
}
