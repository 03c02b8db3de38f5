using System;
using UnityEngine;

public class TournamentTutorial : MonoBehaviour
{
    [Header("【Object Reference】")]
    [SerializeField]
    private GameObject m_showPKFreePassGO = null;                            //第一次使用PK Mode，提示有免費門票使用可選振

    [SerializeField]
    private GameObject m_PKArrow;                               //有FreePass時提示PK Mode無法進入 紅箭號
    [SerializeField]
    private GameObject m_ArenaArrow;                               //有FreePass時提示PK Mode無法進入 紅箭號
    [SerializeField]
    private GameObject m_VSArrow;                               //有FreePass時提示PK Mode無法進入 紅箭號


    public void ShowFPTutorial(int _iFreePassCount, bool _isPKEnable , bool _isArenaEnable , bool _isVSEnable)
    {
        bool _isShow  = false;
        if (_iFreePassCount <= 0)
        {
            m_showPKFreePassGO.SetActive(false);
            return;
        }
        if (Local.HasKey(SaveType.TOURNAMENT_LOBBY_FREE_PASS_TUTORIAL_IS_SHOW))
        {
            _isShow = Local.GetInt(SaveType.TOURNAMENT_LOBBY_FREE_PASS_TUTORIAL_IS_SHOW) > 0;
        }
        else
        {
#if !UNITY_EDITOR
            _isShow = true;
#endif
        }
        if (_isShow)
        {
            m_showPKFreePassGO.SetActive(true);
            m_PKArrow.SetActive(_isPKEnable);
            m_ArenaArrow.SetActive(_isArenaEnable);
            m_VSArrow.SetActive(_isVSEnable);
            Local.SetInt(SaveType.TOURNAMENT_LOBBY_FREE_PASS_TUTORIAL_IS_SHOW, 0);
        }
        else
        {
            m_showPKFreePassGO.SetActive(false);
        }
    }

    public void ClickAnywhere()
    {
        m_showPKFreePassGO.SetActive(false);
    }

}
