/*
 * Runs the golden sic bo bottom bar and result UI. While the result is pending, three 2D dice
 * symbols re-roll every frame. Each Set2DDiceSymbol call fixes the next symbol from left to right,
 * until Is2DDiceAllSetFinish reports all three are set. Other methods fill in the result panels:
 * the reward count-ups, the single/double verdict, the triple win and its spawned item, and price
 * and VP text. Sounds are played through the shared AudioCtrlManager. The tween-finish handlers
 * each switch on one label effect and play its sound.
 */
using Items;
using System.Collections;
using UnityEngine;

public class DailyBonusVer2GoldenBottomBar : MonoBehaviour {
    /// <summary>
    /// Template for the item icon that SetTripleWin clones. It must be set through SetItemTempObj
    /// before a triple win that carries an item.
    /// </summary>
    private GameObject m_BagItemGoTemp;

    [SerializeField]
    private AudioCtrlManager m_AudioCtrlManager;
    [SerializeField]
    private TweenAlpha m_BetPanelTA;
    [SerializeField]
    private UIButton[] m_BetAry;


    //BottomBar參數
    [SerializeField]
    private Transform m_BommonBarTf;
    [SerializeField]
    private NumberAnimationCurve m_PointLabel;
    [SerializeField]
    private NumberAnimationCurve m_PointRewardLabel;
    [SerializeField]
    private NumberAnimationCurve m_TotalRewardLabel;
    [SerializeField]
    private TweenScale[] m_RewardLabelTSAry;
    [SerializeField]
    private Transform[] m_RewardLabelEffectAry;

    //結算參數
    [SerializeField]
    private UILabel m_TotalPoineLabel;
    [SerializeField]
    private Transform m_SingleDoubleResultTf;
    [SerializeField]
    private UISprite m_SingleDoubleResultSp;
    [SerializeField]
    private UILabel m_PriceLabel;
    [SerializeField]
    private UILabel m_VpLabel;

    [SerializeField]
    private Transform m_WishYouWinTf;
    [SerializeField]
    private Transform m_YouWinJpTf;
    [SerializeField]
    private Transform m_YouWinTripleTf;
    [SerializeField]
    private Transform m_NormalWinTf;
    [SerializeField]
    private NumberAnimationCurve m_TripleWinRewardLabel;
    [SerializeField]
    private Transform m_TripleWinItemRewardCreateRoot;
    [SerializeField]
    private Transform m_TripleWinRewardLabelEffect;

    [SerializeField]
    private UISprite[] m_2DDiceSymbolAry;
    [SerializeField]
    private Transform[] m_2DDiceSymbolEffectTfAry;

    [SerializeField]
    private Transform m_TotalPointTf;
    [SerializeField]
    private Transform m_TotalPointParticle;
    [SerializeField]
    private Transform m_CountBgEffect;


    [SerializeField]
    private UIButton m_CollectBtn;
    [SerializeField]
    private TweenScale[] m_BetBtnTSAry;


    // Sale
    [SerializeField]
    private Transform m_SaleTf;
    [SerializeField]
    private Transform m_DiscountBonusTf;

    private Coroutine m_RandomDiceSymbolCor;
    /// <summary>
    /// The number of dice symbols already fixed, from 0 to 3. Symbols with a lower index stop
    /// re-rolling.
    /// </summary>
    private int m_iDiceFreezeCount;

    public void SetTotalPointParticleEnable(bool _isEnable) {
        m_TotalPointParticle.gameObject.SetActive(_isEnable);
    }

    /// <summary>
    /// Shows either the sale panel or the discount-bonus panel, never both.
    /// </summary>
    public void SetDiscountBonusEnable(bool _isEnable) {
        m_SaleTf.gameObject.SetActive(!_isEnable);
        m_DiscountBonusTf.gameObject.SetActive(_isEnable);
    }

    public void SetItemTempObj(GameObject _Obj) {
        m_BagItemGoTemp = _Obj;
    }

    /// <summary>
    /// Only "WishYouWin", "Jackpot", "Triple" and "Normal" change anything; any other string leaves
    /// the panels as they are.
    /// </summary>
    public void ChangeUI(string _sType) {
        if (_sType == "WishYouWin") {
            m_WishYouWinTf.gameObject.SetActive(true);
            m_NormalWinTf.gameObject.SetActive(false);
        } else if (_sType == "Jackpot") {
            m_WishYouWinTf.gameObject.SetActive(false);
            m_YouWinJpTf.gameObject.SetActive(true);
        } else if(_sType == "Triple") {
            m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_COUNT_UP, true);
            m_WishYouWinTf.gameObject.SetActive(false);
            m_YouWinTripleTf.gameObject.SetActive(true);
        } else if(_sType == "Normal") {
            m_WishYouWinTf.gameObject.SetActive(false);
            m_NormalWinTf.gameObject.SetActive(true);
        }
    }

    public void SetTripleWin(double _dValue, ItemInfo _ItemInfo) {
        m_CountBgEffect.gameObject.SetActive(true);
        // Counts the triple-win reward label up from 0 to the given value.
        m_TripleWinRewardLabel.Play(0, _dValue);
        if (_ItemInfo != null) {
            // Places the cloned item under the reward root with its local transform reset. It gets
            // no click action but has its collider enabled.
            ItemObjCtrl Item = Instantiate(m_BagItemGoTemp, m_TripleWinItemRewardCreateRoot).GetComponent<ItemObjCtrl>();
            if (Item != null) {
                Item.transform.localScale = Vector3.one;
                Item.transform.localPosition = Vector3.zero;
                Item.transform.localRotation = Quaternion.Euler(Vector3.zero);
                Item.SetItem(_ItemInfo.m_StaticData, _ItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.DoNothing);
                Item.GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    public void SetCollectBtnEnable(bool _isEnable) {
        m_CollectBtn.isEnabled = _isEnable;
    }

    public void SetProductInfoUI(double _dPrice, int _iVp) {
        // Uses the label's current text as the format template, so the label must still hold its
        // {0} placeholder when this runs.
        m_PriceLabel.text = string.Format(m_PriceLabel.text, _dPrice.ToString());
        m_VpLabel.text = string.Format(m_VpLabel.text, _iVp.ToString());
    }

    public void SetBetBtnEnable(bool _isEnable) {
        for (int i = 0; i < m_BetAry.Length; i++) {
            m_BetAry[i].isEnabled = _isEnable;
        }
    }

    /// <summary>
    /// Starts all three labels counting from 0 and enables every reward TweenScale, which starts
    /// each one's tween.
    /// </summary>
    public void StartRewardCount(double _dPoint, double _dPointReward, double _dTotalReward) {
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_COUNT_UP, true);
        m_CountBgEffect.gameObject.SetActive(true);
        m_PointLabel.Play(0, _dPoint);
        m_PointRewardLabel.Play(0, _dPointReward);
        m_TotalRewardLabel.Play(0, _dTotalReward);

        for (int i = 0; i < m_RewardLabelTSAry.Length; i++) {
            m_RewardLabelTSAry[i].enabled = true;
        }
    }

    public void SetResultIsSingleOrDouble(int _iResult) {
        m_SingleDoubleResultTf.gameObject.SetActive(true);
        // An even total shows "Double" and an odd total shows "Single", each with the language
        // suffix. A total of 10 gives "Double", and 11 gives "Single".
        m_SingleDoubleResultSp.spriteName = (_iResult % 2 == 0) ? "Double" + GetMultLang : "Single" + GetMultLang;
    }


    public void SetBottomBarEnable(bool _isEnable) {
        m_BommonBarTf.gameObject.SetActive(_isEnable);
    }

    /// <summary>
    /// Passing true only reapplies the language-specific button scales. Passing false plays the
    /// panel's alpha tween forward.
    /// </summary>
    public void SetBetPanelEnable(bool _isEnable) {
        if (_isEnable) {
            SetBetBtnMultLangCustomValue();
        } else {
            m_BetPanelTA.PlayForward();
        }
    }

    // Use this for initialization
    void Start () {
        // Keeps the handle so Set2DDiceSymbol can stop this loop and restart it.
        m_RandomDiceSymbolCor = StartCoroutine(RandomDiceSymbol());
        SetBetBtnMultLangCustomValue();
    }

    public void ShowAndSetTotalPoint(int _iTotalPoint) {
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.GET_SCORE, true);
        m_TotalPoineLabel.text = _iTotalPoint.ToString();
        m_TotalPointTf.gameObject.SetActive(true);
    }

    private IEnumerator RandomDiceSymbol() {
        // After all three symbols are fixed, the coroutine waits one frame and ends without
        // re-rolling.
        if (m_iDiceFreezeCount > 2) {
            yield return null;
        } else {
            while (true) {
                for (int i = m_iDiceFreezeCount; i < m_2DDiceSymbolAry.Length; i++) {
                    // Random.Range with int bounds excludes the upper bound, so each symbol shows
                    // a face from 1 to 6.
                    m_2DDiceSymbolAry[i].spriteName = "UIDaily_Dice_" + UnityEngine.Random.Range(1, 7) + "_Golden";
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Fixes the leftmost symbol that is still rolling to the given point, then restarts the
    /// re-roll loop from the next index. After two calls, only index 2 keeps rolling. After the
    /// third call, the restarted loop ends at once, and any later calls return without doing
    /// anything.
    /// </summary>
    public void Set2DDiceSymbol(int _iPoint) {
        if (m_iDiceFreezeCount > 2) {
            return;
        }

        if (m_RandomDiceSymbolCor != null) {
            StopCoroutine(m_RandomDiceSymbolCor);
        }        
        m_2DDiceSymbolAry[m_iDiceFreezeCount].spriteName = "UIDaily_Dice_" + _iPoint + "_Golden";
        m_2DDiceSymbolEffectTfAry[m_iDiceFreezeCount].gameObject.SetActive(true);
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.IDLE_FINISH, true);
        m_iDiceFreezeCount++;
        m_RandomDiceSymbolCor = StartCoroutine(RandomDiceSymbol());
    }

    public bool Is2DDiceAllSetFinish {
        get {
            return m_iDiceFreezeCount >= 3;
        }
    }

    /// <summary>
    /// Switches on the first reward label's effect and plays its count-up sound. The next two
    /// handlers do the same for indexes 1 and 2.
    /// </summary>
    public void OnRewardLabelTsFinish1() {
        m_RewardLabelEffectAry[0].gameObject.SetActive(true);
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_COUNT_UP_KO1, true);
    }

    public void OnRewardLabelTsFinish2() {
        m_RewardLabelEffectAry[1].gameObject.SetActive(true);
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_COUNT_UP_KO2, true);
    }

    public void OnRewardLabelTsFinish3() {
        m_RewardLabelEffectAry[2].gameObject.SetActive(true);
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_RUB, true);
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_COUNT_UP, false);
    }

    public void OnTripleRewardLabelTsFinish() {
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_COUNT_UP, false);
        m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.COIN_RUB, true);
        m_TripleWinRewardLabelEffect.gameObject.SetActive(true);
    }

    public string GetMultLang {
        get {
            string sLanguage;
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S) {
                sLanguage = "_CHS";
            } else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T) {
                sLanguage = "_CHT";
            } else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP) {
                sLanguage = "_JA";
            } else {
                sLanguage = "_EN";
            }

            return sLanguage;
        }
    }

    // 設定中文的SingleDouble位置
    private void SetBetBtnMultLangCustomValue() {
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T) {
            for (int i = 0; i < m_BetBtnTSAry.Length; i++) {
                m_BetBtnTSAry[i].from = new Vector3(0.95f, 0.95f, 0.95f);
                m_BetBtnTSAry[i].to = new Vector3(1f, 1f, 1f);
            }
        }
    }
}
