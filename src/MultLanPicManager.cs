/*
 * Resolves a localized UIAtlas for each AtlasGroup. At Awake, each job set up in the inspector
 * builds its atlas name from a base name plus the affix of the current LanguageCtrl language. It
 * then fetches that atlas from BundleCtrl, falling back to Resources first at the root and then
 * under "Atlas/". GetUIAtlas later serves the cached atlas by group, and SetPicMultLang reaches
 * this component through the "MultLanPicManager" tag. The language is read once per job at Awake,
 * so a later language switch keeps the old names.
 */
using UnityEngine;

public class MultLanPicManager : MonoBehaviour
{
    /// <summary>
    /// Values are matched against MultLanPicJob.m_Name. LOBBY_HRC_ICON starts at 3, so the members
    /// after it count up from there. MachineLogoV1 and MachineLogoV2 share the values of
    /// Lobby_IconLogo and Lobby_IconLogo_Full, so either name selects the same job.
    /// </summary>
    public enum AtlasGroup
    {
        //For Popup Script command use
        LOADING = 0,//ATLAS_LOADING
        COMMON = 1,//ATLAS_COMMON
        LOBBY_HRC_ICON = 3,//ATLAS_LOBBY_HRC_ICON
        LOBBY_MACHINE_LOGO,//ATLAS_LOBBY_MACHINE_LOGO
        LOBBY_MACHINE_LOGO_2,//ATLAS_LOBBY_MACHINE_LOGO_2
        COMMON_2,//ATLAS_COMMON_2
        JP_LINK_THEME,//ATLAS_JP_LINK_THEME
        COMMON_3,//ATLAS_COMMON_3
        COMMON_3_LIGHT,//ATLAS_COMMON_3_LIGHT
        FH_LOBBY,//ATLAS_FH_LOBBY
        LOBBY_MACHINE_LOGO_3, //ATLAS_LOBBY_MACHINE_LOGO_3
        Lobby_IconLogo,//Lobby_ICONLogo_Atlas (machine tile titles)
        Lobby_IconLogo_Full,//the other machine tile title atlases
        MachineLogoV1 = Lobby_IconLogo,
        MachineLogoV2 = Lobby_IconLogo_Full,
    }

    [System.Serializable]
    public class MultLanPicJob
    {
        public UIAtlas m_Atlas = null;
        public AtlasGroup m_Name = AtlasGroup.COMMON;
        public string m_sAtlasName = string.Empty;

        [Header("multlan affix")]
        public string m_sEn = string.Empty;
        public string m_sCht = string.Empty;
        public string m_sChs = string.Empty;
        public string m_sJp = string.Empty;
        public string m_sTh = string.Empty;
        public string m_sVn = string.Empty;


        private string m_sMultAtlasName = string.Empty;
        /// <summary>
        /// Filled by GetMultLanName during Awake and empty until then, so a GetUIAtlas call made
        /// before Awake asks the bundle for an empty name.
        /// </summary>
        public string MultAtlasName { get { return m_sMultAtlasName; } set { m_sMultAtlasName = value; } }
    }

    [Header("en , cht , chs")]
    public MultLanPicJob[] m_MultLanPicJob;

    /// <summary>
    /// Returns the first job whose group matches, so later jobs with the same group are ignored. An
    /// atlas still missing after Awake is retried only through the bundle, not Resources. Null
    /// comes back when no job has the group.
    /// </summary>
    public UIAtlas GetUIAtlas(AtlasGroup _AtlasGroup)
    {
        for (int i = 0; i < m_MultLanPicJob.Length; i++)
        {
            if (m_MultLanPicJob[i].m_Name == _AtlasGroup)
            {
                if (m_MultLanPicJob[i].m_Atlas == null)
                {
                    m_MultLanPicJob[i].m_Atlas = BundleCtrl.Instance.GetUIAtlas(m_MultLanPicJob[i].MultAtlasName);
                }
                return m_MultLanPicJob[i].m_Atlas;
            }
        }
        return null;
    }

    void Awake()
    {
        InitMultLanPicJob();
    }

    void InitMultLanPicJob()
    {
        for (int i = 0; i < m_MultLanPicJob.Length; i++)
        {
            // The name must be set here before any lookup, because GetUIAtlas reuses it for lazy
            // reloads.
            m_MultLanPicJob[i].MultAtlasName = GetMultLanName(m_MultLanPicJob[i]);
            UIAtlas cacheUIAtlas = null;
            cacheUIAtlas = BundleCtrl.Instance.GetUIAtlas(m_MultLanPicJob[i].MultAtlasName);


            //Bundle get atlas is null do something
            if (cacheUIAtlas == null)
            {
                //Get Atlas from game resource folder
                cacheUIAtlas = Resources.Load(m_MultLanPicJob[i].MultAtlasName, typeof(UIAtlas)) as UIAtlas;
                if (cacheUIAtlas == null)
                {
                    // The second try looks under an "Atlas/" subfolder of Resources with the same
                    // name.
                    cacheUIAtlas = Resources.Load("Atlas/" + m_MultLanPicJob[i].MultAtlasName, typeof(UIAtlas)) as UIAtlas;
                }

                if (cacheUIAtlas == null)
                {
                    Debug.LogError(m_MultLanPicJob[i].MultAtlasName + " is null!!!");
                }
            }
            // Stored even when null, which leaves GetUIAtlas to retry the bundle on each call.
            m_MultLanPicJob[i].m_Atlas = cacheUIAtlas;
        }
    }

    string GetMultLanName(MultLanPicJob _Job)
    {
        string sResultAtlasName = string.Empty;
        LanguageCtrl.LanguageType vLangType = LanguageCtrl.Instance._LanguageType;
        string sLanguageName = _Job.m_sEn;

        // An empty affix falls back to the English one. Languages without a case here also use
        // English.
        switch (vLangType)
        {
            case LanguageCtrl.LanguageType.ENGLISH:
                sLanguageName = string.IsNullOrEmpty(_Job.m_sEn) ? _Job.m_sEn : _Job.m_sEn;
                break;
            case LanguageCtrl.LanguageType.CHINESE_T:
                sLanguageName = string.IsNullOrEmpty(_Job.m_sCht) ? _Job.m_sEn : _Job.m_sCht;
                break;
            case LanguageCtrl.LanguageType.CHINESE_S:
                sLanguageName = string.IsNullOrEmpty(_Job.m_sChs) ? _Job.m_sEn : _Job.m_sChs;
                break;
            case LanguageCtrl.LanguageType.JP:
                sLanguageName = string.IsNullOrEmpty(_Job.m_sJp) ? _Job.m_sEn : _Job.m_sJp;
                break;
            case LanguageCtrl.LanguageType.TH:
                sLanguageName = string.IsNullOrEmpty(_Job.m_sTh) ? _Job.m_sEn : _Job.m_sTh;
                break;
            case LanguageCtrl.LanguageType.VN://You add follow case and default is same
                sLanguageName = string.IsNullOrEmpty(_Job.m_sVn) ? _Job.m_sEn : _Job.m_sVn;
                break;
            default:
                sLanguageName = _Job.m_sEn;
                break;
        }

        // Plain concatenation with no separator, e.g. base "Atlas" and affix "_jp" give
        // "Atlas_jp"; any separator must be part of the affix.
        sResultAtlasName = _Job.m_sAtlasName + sLanguageName;
        return sResultAtlasName;
    }
}
