using UnityEngine;

namespace League
{
    /// <summary>Shows a country's flag: the flag sprite is named by the country code (lower case); no code hides it.</summary>
    public class FlagSetter : MonoBehaviour
    {
        [SerializeField] private UISprite m_FlagSprite;

        public void SetCountry(string _sCountryCode)
        {
            if (m_FlagSprite == null)
            {
                return;
            }
            bool bHasCode = !string.IsNullOrEmpty(_sCountryCode);
            m_FlagSprite.gameObject.SetActive(bHasCode);
            if (bHasCode)
            {
                m_FlagSprite.spriteName = _sCountryCode.ToLower();
            }
        }
    }
}
