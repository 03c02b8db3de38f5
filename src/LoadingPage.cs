/*
 * Controls the loading screen's extra elements. On Start it begins a server-provided image
 * carousel when going from login to the lobby, fires s_FinishCallback at once when the target is
 * the fish hunter lobby, and hides m_MoneyGod when the target is Machine or OceanKing.
 * ShowUnzippingLabel toggles the unzipping label, which Start hides first.
 */
using System;
using UnityEngine;

public class LoadingPage : MonoBehaviour
{
    public UISprite m_LogoSP;
    public CarouselTextureInUITexture m_CarouselTextureInUITexture;

    public UISprite m_MoneyGod;

    public UILabel m_LoadingLabel;
    public UILabel m_UnzippingLabel;

    public UISprite m_LoadingbarSP;
    public UISprite m_SubLoadingbarSP;

    public UILabel m_ErrorLabel;

    private LoadSceneManager m_LSM = LoadSceneManager.Instance;

    private bool m_bIsCallBack;

    public static event VoidEmptyCallBack s_FinishCallback;

    private void Start()
    {
        bool isVisible = ArgsCtrl.Instance.IsVisibleCounrtry(UserData.Instance.m_sIPCountry);
        if (DragonCtrl.State == DragonCtrl.DragonState.LOGIN && m_LSM.TagetStatus == SceneState.Lobby)
        {
            StartCarouselLoadingTextureFromWeb();
        }

        if (m_LSM.TagetStatus == SceneState.FishHunterLobby)
        {
            CallBack();
        }

        m_MoneyGod.enabled = (m_LSM.TagetStatus != SceneState.Machine && m_LSM.TagetStatus != SceneState.OceanKing);

        if (m_UnzippingLabel != null)
        {
            m_UnzippingLabel.gameObject.SetActive(false);
        }
    }

    // 顯示解壓縮中跑馬燈
    public void ShowUnzippingLabel(bool bIsShow)
    {
        if (m_UnzippingLabel != null)
        {
            m_UnzippingLabel.gameObject.SetActive(bIsShow);
        }
    }

    /// <summary>
    /// 輪播Server給的材質
    /// </summary>
    private void StartCarouselLoadingTextureFromWeb()
    {
        // No carousel runs unless ArgsCtrl reports that the event has started.
        if (false == ArgsCtrl.Instance.m_isEventStart)
        {
            return;
        }

        m_CarouselTextureInUITexture.Root(GetLoadingTextureUrlAry());
    }

    /// <summary>
    /// 取得輪播材質的Url array
    /// </summary>
    /// <returns></returns>
    private string[] GetLoadingTextureUrlAry()
    {
        string[] resultAry = ArgsCtrl.Instance.m_LoadingTextureUrlAry;
        if (null != resultAry && resultAry.Length > 0)
        {
            for (int i = 0; i < resultAry.Length; i++)
            {
                // Entries containing "{0}" get the lowercased language string, e.g. "bg_{0}.png"
                // with "EN" becomes "bg_en.png". The array belongs to ArgsCtrl, so the formatted
                // URL is written back into it.
                if (resultAry[i].Contains("{0}"))
                {
                    resultAry[i] = string.Format(resultAry[i], LanguageCtrl.Instance.Get_MultlangString.ToLower());
                }
            }
        }

        return resultAry;
    }

    private void CallBack()
    {
        // The flag turns true on the first call, so s_FinishCallback fires at most once for each
        // page instance.
        if (m_bIsCallBack) return;
        m_bIsCallBack = !m_bIsCallBack;
        if (s_FinishCallback != null) s_FinishCallback();
    }
}
