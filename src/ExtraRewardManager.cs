/*
 * Shows an extra-reward popup with a counting win amount, a multiplier and a level-dependent frame
 * and icon. When closed, it flies the amount to the top bar's coin bank. SetExtraData resets and
 * fills the popup, initialising once on first use. Close then animates the amount away and hides
 * the popup, refreshing the coin bank for special-game entries.
 */
using UnityEngine;
using DG.Tweening;
using QUAVATO;

public class ExtraRewardManager : MonoBehaviour
{
    [SerializeField]
    NumberAnimation m_AwardLabel;
    [SerializeField]
    GameObject m_CollectParticle;

    [SerializeField]
    UILabel m_MultipLabel;
    [SerializeField]
    NGUISpriteChange m_FrameSpriteChange;
    [SerializeField]
    NGUISpriteChange m_LevelIconSpriteChange;

    [SerializeField]
    UIPanel m_Panel;

    Vector3 m_OrigianlLocalPos;

    bool m_bIsInit = false;

    bool m_bIsEnterSpecialGame=false;
    //初始化
    void Init()
    {
        m_bIsInit = true;
        m_OrigianlLocalPos = m_AwardLabel.transform.localPosition;

        if (CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth > 0)
        {
            m_Panel.depth = CustomSettingData.s_PlatformUIDepthSettingData.m_iDepth + 50;
        }

    }
    /// <summary>
    /// Restores the label that a previous Close moved and hid, and restarts its count from 0 up to
    /// win. It hides the collect particle so it only appears when Close finishes.
    /// </summary>
    public void SetExtraData(double win, int multi, int Level,bool isEnterSpecialGame=false )
    {
        if (!m_bIsInit)
        {
            Init();
        }
        m_bIsEnterSpecialGame = isEnterSpecialGame;

        m_AwardLabel.gameObject.SetActive(true);
        m_AwardLabel.transform.localPosition = m_OrigianlLocalPos;
        //數字歸0
        m_AwardLabel.currentNumber = 0;
        m_AwardLabel.SetTargetNumberAnimation(win, false);
        m_AwardLabel.IsFinishAnim = false;

        m_MultipLabel.text = "x" + multi;
        m_FrameSpriteChange.ChangeSprite(Level);
        m_LevelIconSpriteChange.ChangeSprite(Level);


        m_CollectParticle.SetActive(false);

        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);
    }

    /// <summary>
    /// 播畢後一定要做關閉方法
    /// </summary>
    public void Close(float time)
    {
        if (!gameObject.activeInHierarchy)
            return;
        m_AwardLabel.transform.DOMove(TopBarManager.MonoRef.m_CoinBank.transform.position, time * 0.4f, false).OnComplete(() =>
        {
            m_CollectParticle.transform.position = m_AwardLabel.transform.position;
            // The label is hidden only when the particle is newly switched on.
            if(!m_CollectParticle.activeInHierarchy)
            {
                m_CollectParticle.SetActive(true);
                m_AwardLabel.gameObject.SetActive(false);
            }

            // The third argument lets the delay ignore the time scale.
            DOVirtual.DelayedCall(time * 0.6f, () =>
            {
                gameObject.SetActive(false);
                if(m_bIsEnterSpecialGame)
                {
                    MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
                }
                
            },true);
        });
    }
}
