/*
 * Shows one display built for a symbol id. It enables the direction object chosen by index, moves
 * the small symbol to a world position, and sets the small and big symbol, frame and
 * light-animation sprites from that id before activating itself. Hide deactivates it again. The
 * three private methods map ids 20 to 29 to sprite names and give an empty string for any other
 * id.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G70_FeatureFireSymbolAnima : MonoBehaviour
    {
        /// <summary>
        /// 小Symbol的想對位置
        /// </summary>
        [SerializeField]
        private Transform m_SmallSymbolRootTform = null;
        /// <summary>
        /// 小Symbols Sprite
        /// </summary>
        [SerializeField]
        private UISprite m_SmallSymbolSprite;
        /// <summary>
        /// 大Symbols Sprite
        /// </summary>
        [SerializeField]
        private UISprite m_BigSymbolSprite;
        /// <summary>
        /// 框框上
        /// </summary>
        [SerializeField]
        private UISprite m_TopBgFrameSprite;
        /// <summary>
        /// 框框下
        /// </summary>
        [SerializeField]
        private UISprite m_BottomBgFrameSprite;
        /// <summary>
        /// 光點
        /// </summary>
        [SerializeField]
        private UIMultiAtlasAnimation m_BigSymbolLightAnima;
        /// <summary>
        /// 燒露方向
        /// </summary>
        [SerializeField]
        private GameObject[] m_FireDirectionGobj = null;
        public void PlayAnima(int _iSymbolid, Vector3 _SmallFireSymbolPosV3, int _iIndex)
        {
            // Only the object at _iIndex is enabled. An index outside the array leaves every one
            // disabled.
            for (int i = 0; i < m_FireDirectionGobj.Length; i++)
            {
                if (i == _iIndex)
                {
                    m_FireDirectionGobj[i].SetActive(true);
                }
                else
                {
                    m_FireDirectionGobj[i].SetActive(false);
                }
            }
            // Position is in world space, so the small symbol lands on the given point whatever
            // its parent's transform.
            m_SmallSymbolRootTform.position = _SmallFireSymbolPosV3;
            // The small and big sprites share one middle name and differ only by their MG and FG
            // prefixes. For an unmapped id, each name is just its prefix.
            m_SmallSymbolSprite.spriteName = "MG" + SymbolIdToSpriteMiddleName(_iSymbolid);
            m_BigSymbolSprite.spriteName = "FG" + SymbolIdToSpriteMiddleName(_iSymbolid);
            // The top and bottom frames always receive the same name.
            m_TopBgFrameSprite.spriteName = SymbolIdToBgFrameSpriteName(_iSymbolid);
            m_BottomBgFrameSprite.spriteName = SymbolIdToBgFrameSpriteName(_iSymbolid);
            // ResetSpriteName receives the name prefix that SymbolIdToLightSpriteName returns,
            // empty for an unmapped id.
            m_BigSymbolLightAnima.ResetSpriteName(SymbolIdToLightSpriteName(_iSymbolid));
            // Activated last, after every sprite name has been set.
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        private string SymbolIdToSpriteMiddleName(int _iSymbolid)
        {
            // Ids 20 to 29 map in order to _Symbol_001 through _Symbol_010.
            switch (_iSymbolid)
            {
                case 20:
                    return "_Symbol_001";
                case 21:
                    return "_Symbol_002";
                case 22:
                    return "_Symbol_003";
                case 23:
                    return "_Symbol_004";
                case 24:
                    return "_Symbol_005";
                case 25:
                    return "_Symbol_006";
                case 26:
                    return "_Symbol_007";
                case 27:
                    return "_Symbol_008";
                case 28:
                    return "_Symbol_009";
                case 29:
                    return "_Symbol_010";
                default:
                    return string.Empty;
            }
        }
        private string SymbolIdToLightSpriteName(int _iSymbolid)
        {
            // Ids 20 to 29 map in order to light prefixes 001_ through 010_; other ids give an
            // empty string.
            switch (_iSymbolid)
            {
                case 20:
                    return "FGSymbolLight_001_";
                case 21:
                    return "FGSymbolLight_002_";
                case 22:
                    return "FGSymbolLight_003_";
                case 23:
                    return "FGSymbolLight_004_";
                case 24:
                    return "FGSymbolLight_005_";
                case 25:
                    return "FGSymbolLight_006_";
                case 26:
                    return "FGSymbolLight_007_";
                case 27:
                    return "FGSymbolLight_008_";
                case 28:
                    return "FGSymbolLight_009_";
                case 29:
                    return "FGSymbolLight_010_";
                default:
                    return string.Empty;
            }
        }
        private string SymbolIdToBgFrameSpriteName(int _iSymbolid)
        {
            // Ids 20 to 29 map in order to frame names symbol01 through symbol10; other ids give
            // an empty string.
            switch (_iSymbolid)
            {
                case 20:
                    return "FG_Symbol_BgFrame_symbol01";
                case 21:
                    return "FG_Symbol_BgFrame_symbol02";
                case 22:
                    return "FG_Symbol_BgFrame_symbol03";
                case 23:
                    return "FG_Symbol_BgFrame_symbol04";
                case 24:
                    return "FG_Symbol_BgFrame_symbol05";
                case 25:
                    return "FG_Symbol_BgFrame_symbol06";
                case 26:
                    return "FG_Symbol_BgFrame_symbol07";
                case 27:
                    return "FG_Symbol_BgFrame_symbol08";
                case 28:
                    return "FG_Symbol_BgFrame_symbol09";
                case 29:
                    return "FG_Symbol_BgFrame_symbol10";
                default:
                    return string.Empty;
            }
        }
    }
}
