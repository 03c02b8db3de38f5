/*
 * Shows a fever fan with an odds number on UISprite objects, and plays its animator states and a
 * sound, optionally switching to a second odds number. PlayFanAnime sets the number sprites from
 * the m_iNumAry lookup, stores the switch target and starts "FreeSpinsFan". The flags m_bIsOpenFan
 * and m_bIsShow form a one-shot gate. Once FreeSpinsFanEnd or FanChangeEnd opens it, the next
 * Update either plays "FanChange" after a delay or plays "Num_Loop" and raises OnNumberLoop, then
 * closes the gate.
 */
namespace ALLAVEX
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class G49_FeverFanCtrl : MonoBehaviour
  {
    [SerializeField]
    private AudioManager m_AudioManager;
    [SerializeField]
    private Animator m_FanAnimator;
    [SerializeField]
    private float m_fNumChangeWaitTime;
    [SerializeField]
    private GameObject m_OddsNumSprite = null;
    [SerializeField]
    private GameObject m_OddsNumLightSprite = null;
    [SerializeField]
    private GameObject m_OddsNumRoot = null;
    [SerializeField]
    private GameObject m_FanSprite = null;
    [SerializeField]
    private GameObject m_FanAniSprite = null;
    [SerializeField]
    private GameObject m_FanAniLightSprite = null;
    [SerializeField]
    private List<string> m_sFanPrefixList;
    [SerializeField]
    private List<string> m_sNumPrefixList;
    [SerializeField]
    private int[] m_iNumAry;
    [SerializeField]
    private float m_fFanAminWaitingTime;
    private bool m_bIsCountOdds = false;
    private bool m_bIsOpenFan = false;
    private bool m_bIsShow = false;
    private string m_sSpriteChangeName = string.Empty;
    private bool m_bTest = true;
    private Timer m_Timer;
    public Action OnNumberLoop;

    /// <summary>
    /// Returns the total wait for the caller. It is doubled when counting, for example a waiting
    /// time of 2 gives 4. m_bIsShow is set to true so Update stays idle until the gate is reopened.
    /// </summary>
    public float PlayFanAnime(int _iOdds, bool _bIsCount = false, int _iCountOdds = -1)
    {
      float fFanAnimeTime = m_fFanAminWaitingTime;
      m_OddsNumSprite.GetComponent<UISprite>().spriteName = this.m_sNumPrefixList[GetOddsIndex(_iOdds)];
      m_OddsNumLightSprite.GetComponent<UISprite>().spriteName = this.m_sNumPrefixList[GetOddsIndex(_iOdds)];
      m_bIsCountOdds = _bIsCount;
      m_bIsShow = true;

      if(_bIsCount == true)
      {
        // This name is applied to the number sprites only when NumSpriteChange runs.
        this.m_sSpriteChangeName = this.m_sNumPrefixList[GetOddsIndex(_iCountOdds)];
        fFanAnimeTime += m_fFanAminWaitingTime;
      }
      m_FanAnimator.Play("FreeSpinsFan");

      m_AudioManager.DelayPlaySound(0.5f, 3, 1.0f);

      return fFanAnimeTime;
    }
    /// <summary>
    /// Shows frame "00" of the chosen prefix on all three fan sprites and points both sprite
    /// animations at that prefix.
    /// </summary>
    public void ChangeFanSpritePrefix(int _index)
    {
      this.m_FanSprite.GetComponent<UISprite>().spriteName = this.m_sFanPrefixList[_index] + "00";
      this.m_FanAniSprite.GetComponent<UISprite>().spriteName = this.m_sFanPrefixList[_index] + "00";
      this.m_FanAniLightSprite.GetComponent<UISprite>().spriteName = this.m_sFanPrefixList[_index] + "00";
      this.m_FanAniSprite.GetComponent<UISpriteAnimationPlus>().namePrefix = this.m_sFanPrefixList[_index];
      this.m_FanAniLightSprite.GetComponent<UISpriteAnimationPlus>().namePrefix = this.m_sFanPrefixList[_index];
      this.gameObject.SetActive(true);
    }
    public void BackToIdleOnSpin()
    {
      m_FanAnimator.Play("ScaleNumToIdle");
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
      // Runs once per opening of the gate: both flags are reset at the end of this block.
      if(this.m_bIsOpenFan && !this.m_bIsShow)
      {
        // After FanChangeEnd clears m_bIsCountOdds, the next pass takes the looping branch.
        if(m_bIsCountOdds)
        {
          this.StartCoroutine(DelayChangeNumber());
        }
        else
        {
          m_FanAnimator.Play("Num_Loop");
          if (OnNumberLoop != null)
          {
            OnNumberLoop();
          }
        }  

        m_bIsOpenFan = false;
        m_bIsShow = true;    
      }
    }

    /// <summary>
    /// Returns the last index in m_iNumAry equal to the odds, or -1 if no entry matches.
    /// </summary>
    private int GetOddsIndex(int _odds)
    {
      int iIndex = -1;

      for(int i = 0; i < m_iNumAry.Length; ++i)
      {
        if(m_iNumAry[i] == _odds)
        {
          iIndex = i;
        }
      }

      return iIndex;
    }

    private IEnumerator DelayChangeNumber()
    {
      yield return new WaitForSeconds(m_fNumChangeWaitTime);

      m_FanAnimator.Play("FanChange");

      m_AudioManager.DelayPlaySound(0.5f, 3, 1.0f);
    }
    private void NumSpriteChange()
    {
      m_OddsNumSprite.GetComponent<UISprite>().spriteName = this.m_sSpriteChangeName;
      m_OddsNumLightSprite.GetComponent<UISprite>().spriteName = this.m_sSpriteChangeName;
    }
    /// <summary>
    /// Clears the count flag before reopening the gate so the switch is not repeated.
    /// </summary>
    private void FanChangeEnd()
    {
      m_bIsCountOdds = false;
      m_bIsOpenFan = true;
      m_bIsShow = false;
    }
    private void FreeSpinsFanEnd()
    {
      this.m_bIsOpenFan = true;
      this.m_bIsShow = false;
    }
    /// <summary>
    /// Restarts both fan sprite animations from their reset state and enables them.
    /// </summary>
    private void FanAnimResetAndPlay()
    {
      this.m_FanAniSprite.GetComponent<UISpriteAnimationPlus>().ResetSpriteAnim();
      this.m_FanAniLightSprite.GetComponent<UISpriteAnimationPlus>().ResetSpriteAnim();
      this.m_FanAniSprite.GetComponent<UISpriteAnimationPlus>().enabled = true;
      this.m_FanAniLightSprite.GetComponent<UISpriteAnimationPlus>().enabled = true;
    }
    /// <summary>
    /// Waits a fixed 3 seconds before scaling the number back to idle.
    /// </summary>
    private IEnumerator DelayToIdle()
    {
      yield return new WaitForSeconds(3f);

      m_FanAnimator.Play("ScaleNumToIdle");
    }
    private void ToIdle()
    {
      this.StartCoroutine(DelayToIdle());
    }
  }

}
