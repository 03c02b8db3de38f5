/*
 * Fills one machine icon's picture and title sprites, using atlases from BundleCtrl and names from
 * MachineIconAtlasManager. InitUI(int) sets the small shared icon. InitUI(MachineData) sets the
 * full icon: it probes the atlas for a sprite of the requested size and falls back to FULL in the
 * data when that sprite is missing. A disabled machine is greyed and gets a lock with a
 * coming-soon image chosen by language, and ReSetMachineIconForMultiJp swaps the picture to its
 * own atlas set.
 */
using UnityEngine;

public class MachineIcon_M_Pic : MonoBehaviour
{
    public GameObject m_Lock;       //鎖頭


    public UISprite m_MachineSprite;
    public UISprite m_MachineTitleSprite;
    public SetPicMultLang m_MachineTitleMultlang;

    [SerializeField] private UISpriteLoadAtlas m_ComingSoon_en;
    [SerializeField] private UISpriteLoadAtlas m_ComingSoon_ja;
    [SerializeField] private UISpriteLoadAtlas m_ComingSoon_vn;

    /// <summary>
    /// Only SetSmallIcon fills this, from the sprite's local size before the atlas changes.
    /// GetIconSize returns zero until then.
    /// </summary>
    private Vector2 m_IconSizeV2 = new Vector2(0f,0f);

    public void InitUI(int iMachineID)
    {
        SetSmallIcon(iMachineID);
    }
    /// <summary>
    /// machineData must not be null, since its fields are read before SetMachineIcon checks it.
    /// Pixel-perfect sizing is always requested.
    /// </summary>
    public void InitUI(MachineData machineData)
    {
        SetMachineIcon(machineData.m_iMachineID, machineData.m_isMachineEnable, true, machineData);
    }

    public bool IsMachineSpriteVisible()
    {
        return m_MachineSprite.isVisible;
    }


    /// <summary>
    /// Does nothing when m_Lock is unset. It resets this object's atlas loader once if any of its
    /// action sprites has lost its atlas. The coming-soon loader is enabled even when bIsShow is
    /// false; only the lock's active state follows the argument.
    /// </summary>
    public void ShowLock(bool bIsShow)
    {
        //MachineState._CANT_PLAY 由server 方控制，client 方只能控制顯示 Coming soon
        if (m_Lock != null)
        {
            var uispriteLoad = GetComponent<UISpriteLoadAtlas>();
            if (uispriteLoad != null)
            {
                for (var i = 0; i < uispriteLoad.m_ActionSpriteAry.Length; i++)
                {
                    if (uispriteLoad.m_ActionSpriteAry[i].atlas == null)
                    {
                        uispriteLoad.ReSetAtlas();
                        break;
                    }
                }
            }

            // JP and VN get their own coming-soon loader, and every other language uses the
            // English one.
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
            {
                m_ComingSoon_ja.enabled = true;
            }
            else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
            {
                m_ComingSoon_vn.enabled = true;
            }
            else
            {
                m_ComingSoon_en.enabled = true;
            }


            m_Lock.gameObject.SetActive(bIsShow);
        }
    }
    public Vector2 GetIconSize()
    {
        return m_IconSizeV2;
    }

    /// <summary>
    /// Nothing changes when the sprite or the data is missing.
    /// </summary>
    private void SetMachineIcon(int iMachineID, bool bIsMachineEnable, bool bIsMakePixelPerfect, MachineData _MachineData)
    {


        string atlasName = string.Empty;
        string spriteName = string.Empty;

        if (m_MachineSprite != null && _MachineData != null)
        {
            // Both the argument ID and the data's own ID are range-checked. Outside the range, a
            // temporary MachineData with ID Default and FULL size selects the default atlas, with
            // sprite name 0.
            if (iMachineID > 0 && _MachineData.m_iMachineID < 501)
            {
                atlasName = MachineIconAtlasManager.GetMachineIconAtlasName(_MachineData);
                m_MachineSprite.atlas = BundleCtrl.Instance.GetUIAtlas(atlasName);

                if (_MachineData != null)
                {
                    // IsHaveMachineIcon needs the atlas assigned just above. If the sized sprite
                    // is absent, the size becomes FULL in the data, so a HALF request for base
                    // name X falls back from X_Half to X.
                    if (IsHaveMachineIcon(_MachineData) == false)
                    {
                        _MachineData.m_IconSizeType = MachineData.SizeType.FULL;
                    }
                }

                spriteName = MachineIconAtlasManager.GetMachineIconSpriteName(_MachineData.m_iMachineID) + GetSizeAffix(_MachineData.m_IconSizeType);
                m_MachineSprite.spriteName = spriteName;

                if (!bIsMachineEnable)
                {
                    m_MachineSprite.color = Color.gray;
                    ShowLock(true);
                }
                else
                {
                    m_MachineSprite.color = Color.white;
                }

            }
            else
            {
                MachineData _tempMachineData = new MachineData();
                _tempMachineData.m_sMachineID = "Default";
                _tempMachineData.m_IconSizeType = MachineData.SizeType.FULL;

                atlasName = MachineIconAtlasManager.GetMachineIconAtlasName(_tempMachineData);
                m_MachineSprite.atlas = BundleCtrl.Instance.GetUIAtlas(atlasName);

                m_MachineSprite.spriteName = MachineIconAtlasManager.GetMachineIconSpriteName(0);
            }


            // MakePixelPerfect resizes the widget to the sprite's atlas size; machine ID 22 keeps
            // its current widget size.
            if (bIsMakePixelPerfect && iMachineID != 22)
            {
                m_MachineSprite.MakePixelPerfect();
            }
        }
    }

    /// <summary>
    /// Unlike SetMachineIcon, there is no range check or fallback here, and colour and size are
    /// left as they were.
    /// </summary>
    public void ReSetMachineIconForMultiJp(int iMachineID)
    {
        var atlasName = MachineIconAtlasManager.GetMachineIconAtlasNameForMultiJp(iMachineID);
        m_MachineSprite.atlas = BundleCtrl.Instance.GetUIAtlas(atlasName);

        var spriteName = MachineIconAtlasManager.GetMachineIconSpriteNameForMultiJp(iMachineID);
        m_MachineSprite.spriteName = spriteName;
    }

    /// <summary>
    /// Records the sprite's size before the atlas swap. An out-of-range ID uses the atlas for ID 0
    /// but still asks for the original ID's sprite name.
    /// </summary>
    private void SetSmallIcon(int iMachineID)
    {
        m_IconSizeV2 = m_MachineSprite.localSize;
        string atlasName = string.Empty;
        string spriteName = string.Empty;

        if (m_MachineSprite != null)
        {
            if (iMachineID > 0 && iMachineID < 501)
            {
                atlasName = MachineIconAtlasManager.GetMachineShareIconAtlasName(iMachineID);
                m_MachineSprite.atlas = BundleCtrl.Instance.GetUIAtlas(atlasName);

                spriteName = MachineIconAtlasManager.GetMachineShareIconSpriteName(iMachineID);
                m_MachineSprite.spriteName = spriteName;

            }
            else
            {
                atlasName = MachineIconAtlasManager.GetMachineShareIconAtlasName(0);
                m_MachineSprite.atlas = BundleCtrl.Instance.GetUIAtlas(atlasName);

                spriteName = MachineIconAtlasManager.GetMachineShareIconSpriteName(iMachineID);
                m_MachineSprite.spriteName = spriteName;
            }
        }
    }

    /// <summary>
    /// NONE and FULL add nothing, HALF adds _Half and LARGE adds _Large, so base name X with HALF
    /// becomes X_Half. An unlisted type also adds nothing.
    /// </summary>
    string GetSizeAffix(MachineData.SizeType _size)
    {
        string sAffix = string.Empty;
        switch (_size)
        {
            case MachineData.SizeType.NONE: sAffix = string.Empty; break;
            case MachineData.SizeType.HALF: sAffix = "_Half"; break;
            case MachineData.SizeType.FULL: sAffix = string.Empty; break;
            case MachineData.SizeType.LARGE: sAffix = "_Large"; break;
            default: break;
        }

        return sAffix;
    }

    /// <summary>
    /// Probes by assigning the candidate name to m_MachineSprite and asking the current atlas for
    /// its data, so the sprite name stays changed afterwards. Null data returns false without
    /// touching the sprite.
    /// </summary>
    public bool IsHaveMachineIcon(MachineData _MachineData)
    {
        if(_MachineData != null)
        {
            var testSpriteName = MachineIconAtlasManager.GetMachineIconSpriteName(_MachineData.m_iMachineID) + GetSizeAffix(_MachineData.m_IconSizeType);

            m_MachineSprite.spriteName = testSpriteName;
            UISpriteData testSpriteData = m_MachineSprite.GetAtlasSprite();

            if (testSpriteData == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The title uses the same ID range as the picture, but only LARGE adds a suffix. The fallback
    /// branch sets neither colour nor pixel-perfect size.
    /// </summary>
    private void SetMachineTitle(int iMachineID, bool bIsMachineEnable, bool bIsMakePixelPerfect, MachineData _MachineData)
    {
        if (m_MachineTitleSprite != null)
        {
            string atlasName = string.Empty;
            string spriteName = string.Empty;

            if (iMachineID > 0 && iMachineID < 501 && _MachineData != null)
            {
                atlasName = MachineIconAtlasManager.GetMachineLogoAtlasName(_MachineData.m_iMachineID);

                // The atlas name Lobby_ICONLogo_Atlas selects Lobby_IconLogo, and any other name
                // selects Lobby_IconLogo_Full.
                m_MachineTitleMultlang.m_AtlasGroup = atlasName == "Lobby_ICONLogo_Atlas"
                    ? MultLanPicManager.AtlasGroup.Lobby_IconLogo
                    : MultLanPicManager.AtlasGroup.Lobby_IconLogo_Full;

                m_MachineTitleSprite.atlas = BundleCtrl.Instance.GetUIAtlas(atlasName);

                if (_MachineData.m_IconSizeType == MachineData.SizeType.LARGE)
                {
                    spriteName = MachineIconAtlasManager.GetMachineLogoSpriteName(_MachineData.m_iMachineID) + GetSizeAffix(_MachineData.m_IconSizeType);
                }
                else
                {
                    spriteName = MachineIconAtlasManager.GetMachineLogoSpriteName(_MachineData.m_iMachineID);
                }

                m_MachineTitleSprite.spriteName = spriteName;

                if (!bIsMachineEnable)
                {
                    m_MachineTitleSprite.color = Color.gray;
                }
                else
                {
                    m_MachineTitleSprite.color = Color.white;
                }

                if (bIsMakePixelPerfect)
                {
                    m_MachineTitleSprite.MakePixelPerfect();
                }
            }
            else
            {
                atlasName = MachineIconAtlasManager.GetMachineLogoAtlasName(0);
                spriteName = MachineIconAtlasManager.GetMachineLogoSpriteName(0);

                m_MachineTitleSprite.atlas = BundleCtrl.Instance.GetUIAtlas(atlasName);
                m_MachineTitleSprite.spriteName = spriteName;
            }
        }
    }

}
