/*
 * Shows the daily bonus rewards. Init fills the reward number widgets and item slots, then builds
 * a jackpot window from a bundled prefab and starts its value animation. The bonus flag decides
 * how the values appear. When it is set, each reward first shows half its value, and
 * BonusEffectMotion later reveals the effects and counts each number up to the full value. The
 * jackpot meanwhile sits at 97% until JackpotNumberMotion counts it up. SetItemTempObj has to run
 * before Init, because every item slot is instantiated from that template.
 */
using System.Collections;
using UnityEngine;

public class DailyBonusVer2GoldenSpecialOddsManager : MonoBehaviour
{
    [HeaderAttribute("1,2,3,4,5")]
    public Transform[] m_ItemCreateTfAry;
    public GameObject[] m_BonusEffectAry;
    public GameObject m_JPBonusEffect;
    public NumberAnimationCurve[] m_BonusNumberAnimaAry;

    [SerializeField]
    private Transform m_JackpotCreateRootTf;

    /// <summary>
    /// Template instantiated once per non-null item slot, set through SetItemTempObj.
    /// </summary>
    private GameObject m_BagItemGoTemp;

    public PurchaseJackpotValueWindow m_JackpotWindow;
    private bool m_bIsActiveBonus = false;
    private double[] m_SpecialCoinRewardAry;
    private AudioCtrlManager m_AudioManager;

    public void SetItemTempObj(GameObject _Obj){ m_BagItemGoTemp = _Obj; }
    /// <summary>
    /// 開始輪蓋前須先執行一次,放在初始化一些功能如bgm,音效,特效顏色設定等等的function中
    /// </summary>
    public void Init(DailyBonusVer2GoldenDefine.GoldenSicboInitData _Data, int _iJpPanelDepth, bool _isActiveBonus, AudioCtrlManager _audioManager)
    {
        m_AudioManager           = _audioManager;
        m_bIsActiveBonus         = _isActiveBonus;
        // Kept so BonusEffectMotion can read the full values after the numbers were set to half.
        m_SpecialCoinRewardAry   = _Data.m_dSpecialCoinRewardAry;

        // The flag is stored first because both SetAllSpecialReward and CreateJackpot branch on
        // it.
        SetAllSpecialReward(m_SpecialCoinRewardAry, _Data.m_SpecialItemRewardAry);
        CreateJackpot(_Data, _iJpPanelDepth);

        if (m_bIsActiveBonus)
        {
            StartCoroutine(BonusEffectMotion());
        }
    }

    private void CreateJackpot(DailyBonusVer2GoldenDefine.GoldenSicboInitData _Data, int _iDepth)
    {
        // The last coin reward is the jackpot target, so an empty array throws here.
        double dFakeValue = _Data.m_dSpecialCoinRewardAry[_Data.m_dSpecialCoinRewardAry.Length - 1];
        GameObject prefab = BundleCtrl.Instance.GetResObject("PurchaseGameJackpot") as GameObject;
        if (prefab != null)
        {
            GameObject jackpotGo = Instantiate(prefab, m_JackpotCreateRootTf);
            jackpotGo.transform.localScale      = Vector3.one;
            jackpotGo.transform.localPosition   = Vector3.zero;

            m_JackpotWindow = jackpotGo.GetComponent<PurchaseJackpotValueWindow>();
            m_JackpotWindow.SetPanelDepth(_iDepth);
            m_JackpotWindow.SetDecorate("NONE");
            m_JackpotWindow.SetTweenScale(Vector3.one, new Vector3(1.05f, 1.05f, 1.05f), 0.7f, true);

            JSON JackpotWinnerListJs        = new JSON();
            JackpotWinnerListJs["jackpot_winner_list"] = _Data.m_JackpotWinnerListJsAry;
            m_JackpotWindow.SetWinnerList(JackpotWinnerListJs);
        }

        // There is no window here only when the prefab was not found and none was assigned in the
        // Inspector; the value animation is then skipped.
        if (m_JackpotWindow == null)
        {
            Debug.LogError("please check m_JackpotWindow!!!!!!!!!");
            return;
        }
        else
        {
            if (m_bIsActiveBonus)
            {
                // Example: a target of 1000 shows as 970 until the coroutine counts it up to 1000
                // after 2.7 seconds.
                m_JackpotWindow.SetValue(dFakeValue * 0.97);
                StartCoroutine(JackpotNumberMotion(dFakeValue));
            }
            else
            {
                m_JackpotWindow.SetValueWithAnimation(dFakeValue * 0.97, dFakeValue);
            }
        }
    }

    public void ForceWinnerListEnable(bool _isEnable)
    {
        m_JackpotWindow.ForceAndLockWinnerList(_isEnable);
        m_JackpotWindow.ReleaseLockWinnerList();
    }

    public void SetJackpotValue(double _dValue, float _fTime = 2.0f)
    {
		if(m_JackpotWindow == null)
		{
			Debug.LogError("please check m_JackpotWindow!!!!!!!!!");
			return;
		}
		// Counts from 97% of the value up to the value over _fTime seconds; by default 2000 rises
		// from 1940 over 2 seconds.
		m_JackpotWindow.SetValueInTime(_dValue * 0.97, _dValue, _fTime);
    }

    //設定特殊listNum
    public void SetAllSpecialReward(double[] _dRewardValueAry, Items.ItemInfo[] _ItemAry)
    {
        // The loop runs over the number widgets, so the reward array must hold at least as many
        // values.
        for (int i = 0; i < m_BonusNumberAnimaAry.Length; i++)
        {
            Debug.Log("daily special reward " + _dRewardValueAry[i], Debug.PrintLevel.all);
            double _dValue = 0;
            if (m_bIsActiveBonus)
            {
                // Halved so BonusEffectMotion can count it back up; a reward of 500 first shows
                // 250.
                _dValue = _dRewardValueAry[i] / 2;
            }
            else
            {
                _dValue = _dRewardValueAry[i];
            }

            m_BonusNumberAnimaAry[i].SetNumber(_dValue);
        }

        // Slots map one to one onto _ItemAry, which must be at least as long as m_ItemCreateTfAry;
        // a null entry leaves its slot empty.
        for(int i = 0; i < m_ItemCreateTfAry.Length; i++)
        {
            if (_ItemAry[i] == null)
            {
                continue;
            }

            Items.ItemObjCtrl prop = Instantiate(m_BagItemGoTemp, m_ItemCreateTfAry[i]).GetComponent<Items.ItemObjCtrl>();
            if (prop != null)
            {
                prop.transform.localScale       = Vector3.one;
                prop.transform.localPosition    = Vector3.zero;
                prop.transform.localRotation    = Quaternion.Euler(Vector3.zero);
                prop.SetItem(_ItemAry[i].m_StaticData, _ItemAry[i].m_DynamicData, Items.ItemObjCtrl.ClickEvent.DoNothing, false, null, false);
                prop.GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    /// <summary>
    /// A one-argument call binds to this overload rather than to the one with an optional duration,
    /// and it always uses 2 seconds.
    /// </summary>
    public void SetJackpotValue(double _dValue)
    {
        m_JackpotWindow.SetValueInTime(_dValue * 0.97f, _dValue, 2.0f);
    }

    /// <summary>
    /// 設定獲獎者名單，在外面初始化的時機必須在動畫執行後才能做
    /// </summary>
    public void SetJackpotWinnerList(JSON _DataJs)
    {
        m_JackpotWindow.SetWinnerList(_DataJs);
    }

    IEnumerator BonusEffectMotion()
    {
        // After 3.2 seconds the effects are revealed from the last index down to 0, one every 0.1
        // seconds. Index i also drives number widget i and reward i, so those arrays must be at
        // least as long as m_BonusEffectAry.
        yield return new WaitForSeconds(3.2f);

        WaitForSeconds _wfs = new WaitForSeconds(0.1f);
        for(int i = m_BonusEffectAry.Length - 1; i >= 0; i--)
        {
            yield return _wfs;
            m_BonusEffectAry[i].SetActive(true);
            if(m_BonusNumberAnimaAry[i] != null)
            {
                // Counts from the half shown by SetAllSpecialReward up to the full reward.
                m_BonusNumberAnimaAry[i].m_dForm = m_SpecialCoinRewardAry[i] / 2;
                m_BonusNumberAnimaAry[i].m_dTo = m_SpecialCoinRewardAry[i];
                m_BonusNumberAnimaAry[i].Play(true);
            }
        }
    }

    IEnumerator JackpotNumberMotion(double _dJackpotValue)
    {
        // Fires 0.5 seconds before the reward effects start at 3.2 seconds, then counts the
        // jackpot from 97% to full.
        yield return new WaitForSeconds(2.7f);
        m_JPBonusEffect.SetActive(true);
        m_JackpotWindow.NumberGrowForEmphasis(0.5f);
        m_JackpotWindow.SetValueWithAnimation(_dJackpotValue * 0.97, _dJackpotValue);
    }
}
