/*
 * Shows one invite-reward tier and its coin reward. InitUI switches the block between three
 * states. State 0 shows the dark locked look with the collider off. State 1 shows the normal look
 * with the can-select effects and an enabled collider. State 2 shows the normal look with the
 * check mark and the collider off. Once the check mark is active in the hierarchy, later InitUI
 * calls change nothing on screen, so a claimed tier stays claimed. Otherwise the third firework
 * path point is then moved onto the top bar coin symbol, the point FireWorkPlay sends coins toward
 * one at a time.
 */
using UnityEngine;
using FunctionStructs;
using System.Collections;

public class FaceBookInviteRewardsBlock : MonoBehaviour
{
    public UnityEngine.GameObject m_DarkObj;
    public UILabel          m_DarkTextLabel;
    public UILabel          m_DarkReward;
    
    public UnityEngine.GameObject m_NormalObj;
    public UILabel          m_NormalTextLabel;
    public UILabel          m_NormalReward;
    
    public UnityEngine.GameObject m_Check;

    public Collider         m_Collider;
    
    public UnityEngine.GameObject m_CanSelectObj;
    public UnityEngine.GameObject m_CanSelectEffectObj;
    public UnityEngine.GameObject m_CanSelectEffectLightObj;
    public UnityEngine.GameObject m_CanSelectEffectBg;

    private FaceBookInviteRewardInfo    m_Data;

    public FireworkManager      m_FireworkManager;
    public AudioCtrlManager     m_AudioManager;

    /// <summary>
    /// Target and progress of the current coin run, reset by FireWorkPlay and advanced by
    /// InvokeCoinFly.
    /// </summary>
    private int m_iCoinFlyAmount;
    private int m_iCoinFlyCount;

    // Use this for initialization
    public void InitUI(FaceBookInviteRewardInfo _Data)
    {
        m_Data = _Data;
        // The localized text takes the invite count as its placeholder.
        string str = MultLang.GetText(MultLangSet.Comm, Txt.INVITE_REWARD_INVITE_N_FRIENDS);
        str = string.Format(str, _Data.m_iCount.ToString());

        // m_Data has already been replaced at this point, even though the visuals stay as they
        // are.
        if (m_Check.activeInHierarchy)
        {
            return;
        }

        // Any other state value changes nothing on screen but still moves the coin target.
        switch (_Data.m_State)
        {
            case 0:
                if (m_DarkObj.activeInHierarchy == false) 
                { 
                    m_DarkObj.SetActive(true); 
                }
                if (m_NormalObj.activeInHierarchy == true)
                {
                    m_NormalObj.SetActive(false);
                }
                if (m_Check.activeInHierarchy == true)
                {
                    m_Check.SetActive(false);
                }

                if (m_CanSelectEffectObj.activeInHierarchy == true)
                {
                    m_CanSelectEffectObj.SetActive(false);
                }
                if (m_CanSelectEffectBg.activeInHierarchy == true)
                {
                    m_CanSelectEffectBg.SetActive(false);
                }
                if (m_CanSelectEffectLightObj.activeInHierarchy == true)
                {
                    m_CanSelectEffectLightObj.SetActive(false);
                }

                m_DarkTextLabel.text    = str;
                m_DarkReward.text       = _Data.m_Reward.ToString();

                // Locked tiers can't be clicked.
                m_Collider.enabled = false;
                break;

            case 1:
                //避免別的timer clear local資料時導致state沒有記錄到外面into()來導致出現空資料
                if (m_Data != null && m_Data.m_State != 2)
                {
                    if (m_DarkObj.activeInHierarchy == true)
                    {
                        m_DarkObj.SetActive(false);
                    }
                    if (m_NormalObj.activeInHierarchy == false)
                    {
                        m_NormalObj.SetActive(true);
                    }
                    if (m_Check.activeInHierarchy == true)
                    {
                        m_Check.SetActive(false);
                    }

                    if (m_CanSelectEffectObj.activeInHierarchy == false)
                    {
                        m_CanSelectEffectObj.SetActive(true);
                    }
                    if (m_CanSelectEffectBg.activeInHierarchy == false)
                    {
                        m_CanSelectEffectBg.SetActive(true);
                    }
                    if (m_CanSelectEffectLightObj.activeInHierarchy == false)
                    {
                        m_CanSelectEffectLightObj.SetActive(true);
                    }

                    // Only the claimable state turns the collider on.
                    m_Collider.enabled = true;
                    m_NormalTextLabel.text  = str;
                    m_NormalReward.text     = _Data.m_Reward.ToString();
                }
                break;

            case 2:
                if (m_DarkObj.activeInHierarchy == true)
                {
                    m_DarkObj.SetActive(false);
                }
                if (m_NormalObj.activeInHierarchy == false)
                {
                    m_NormalObj.SetActive(true);
                }
                if (m_Check.activeInHierarchy == false)
                {
                    m_Check.SetActive(true);
                }

                if (m_CanSelectEffectObj.activeInHierarchy == true)
                {
                    m_CanSelectEffectObj.SetActive(false);
                }
                if (m_CanSelectEffectBg.activeInHierarchy == true)
                {
                    m_CanSelectEffectBg.SetActive(false);
                }
                if (m_CanSelectEffectLightObj.activeInHierarchy == true)
                {
                    m_CanSelectEffectLightObj.SetActive(false);
                }

                m_NormalTextLabel.text  = str;
                m_NormalReward.text     = _Data.m_Reward.ToString();

                m_Collider.enabled = false;
                break;
        }

        SetCoinFlyPosition();
    }

    /// <summary>
    /// 設定特效4的座標
    /// </summary>
    private void SetCoinFlyPosition()
    {
        // worldPath must have an element at index 2; only that point's position follows the top
        // bar coin.
        if(m_FireworkManager.worldPath[2] != null)
        {
            m_FireworkManager.worldPath[2].position = TopBarMainRoot.MonoRef.GetCoinSymbolTransform().position;
        }
    }

    ////設置狀態2可以按的動畫
    public void StartCanSelectAnimation()
    {
        // The light is turned off here and back on 0.5 seconds later by PlayAnimation, so it
        // appears after the background fade starts.
        m_CanSelectEffectObj.SetActive(true);
        m_CanSelectEffectBg.GetComponent<TweenAlpha>().enabled = true;
        m_CanSelectEffectLightObj.SetActive(false);

        StartCoroutine(PlayAnimation());
        m_AudioManager.PlaySound(1, true);
    }

    IEnumerator PlayAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        m_CanSelectEffectLightObj.SetActive(true);
    }

    public void FireWorkPlay(int _iCoinFlyAmount)
    {
        m_iCoinFlyAmount = _iCoinFlyAmount;
        m_iCoinFlyCount = 0;

        // The first coin flies after 0.25 seconds, then one every 0.05 seconds; for 10 coins the
        // last leaves at 0.25 + 9 × 0.05 = 0.7 seconds.
        InvokeRepeating("InvokeCoinFly", .25f, 0.05f);
    }

    void InvokeCoinFly()
    {
        // The coin sounds start only with the first coin of a run.
        if (m_iCoinFlyCount == 0)
        {
            PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.COIN_OUT);
            PrefabSingleton<CommSound>.Instance.PlaySoundLoop(CommSound.SOUND_ID.COIN_BLING);
        }

        m_iCoinFlyCount += 1;
        // One sprite per tick, so the amount equals the number of Play calls.
        m_FireworkManager.spriteAmount = 1;
        m_FireworkManager.Play(false);
        
        // The repeat stops only when the count reaches the amount exactly, so the amount needs to
        // be at least 1 for it to stop.
        if(m_iCoinFlyCount == m_iCoinFlyAmount)
        {
            CancelInvoke("InvokeCoinFly");
        }
    }
}
