/*
 * Runs one country row of the world-cup bet list. SetItemData fills the flag, name, pool and own
 * bet from JSON, stores the country key and bet callback, and resets the chosen chips to 1. The
 * add and minus buttons step the chips by 1 within 1 to 999999, and holding a button repeats the
 * step through a self-restarting coroutine until ReleaseChnageBtn. ClickBetBtn passes the key and
 * chips to the callback, SetBetResult shows the reply's totals, and the chip label turns red
 * whenever the choice exceeds the main page's RemainderChips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolleZa
{
public class EventSystem_FifaItem : MonoBehaviour
{

    private enum ChangeType
    {
        ADD,
        MINUS,
    }

    /// <summary>
    /// Must be assigned, because SetChangeChipsColor reads RemainderChips from it, and uses the
    /// chip label, without null checks.
    /// </summary>
    [SerializeField] private EventSystem_FifaMainPage m_MainPage;

    [SerializeField] private UILabel m_TotalBet;       //獎池
    [SerializeField] private UILabel m_YourBet;        //下注額
    [SerializeField] private UILabel m_ChangeBet;      //下注額選擇
    [SerializeField] private UILabel[] m_CountryNameAry;      //國家名稱
    [SerializeField] private UISprite m_Flag;     //國家旗子
    [SerializeField] private UISprite m_BetBtnBlock; //下注擋版

    [SerializeField] private UnityEngine.BoxCollider m_BetCollider;
    [SerializeField] private UnityEngine.Color m_RedColor;
    [SerializeField] private UnityEngine.Color m_WhiteColor;

    /// <summary>
    /// Set only when the item JSON contains "key"; data without it keeps the previous key.
    /// </summary>
    private string m_strKey = string.Empty;        //關鍵字與伺服器溝通使用

    [SerializeField] private float m_fChangeStartTime = 0.3f;
    [SerializeField] private float m_fChangeRepeatTime = 0.1f;
    Coroutine m_PressChangeBtnCoroutine;

    private System.Action<string, double> m_BetCallBack;


    private double m_dNowChips = 1;
    private double m_MaxNum = 999999;
    private double m_MinNum = 1;

    /// <summary>
    /// 設定個物件的資料
    /// </summary>
    /// <param name="ItemJs"> KEY ,"name","total_bet","your_bet"</param>
    public void SetItemData( JSON ItemJs , System.Action<string, double> BetEvent)
    {
        m_BetCallBack = BetEvent;
        if (ItemJs.fields.ContainsKey("key"))
        {
            if (m_Flag != null && FlagCtrl.Instance != null)
            {
                // The flag sprite is updated only when both the sprite and FlagCtrl exist, but the
                // key is stored either way.
                m_Flag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(ItemJs.ToString("key"));
            }
            m_strKey = ItemJs.ToString("key");                
        }

        if (ItemJs.fields.ContainsKey("name") && m_CountryNameAry!=null && m_CountryNameAry.Length > 0)
        {
            for (int i = 0; i < m_CountryNameAry.Length; i++)
            {
                m_CountryNameAry[i].text = ItemJs.ToString("name");
            }
        }
        if (ItemJs.fields.ContainsKey("total_bet") && m_TotalBet != null)
        {
            m_TotalBet.text = BaseFunc.TransformCoinUnit(ItemJs.ToDouble("total_bet"));
        }

        if (ItemJs.fields.ContainsKey("your_bet") && m_YourBet != null)
        {
            m_YourBet.text = ItemJs.ToDouble("your_bet").ToString("N0");

        }

        // Every SetItemData call resets the pending choice to 1 chip.
        m_dNowChips = 1;
        if (m_ChangeBet != null)
        {
            m_ChangeBet.text = m_dNowChips.ToString("N0");
        }

        // 設定 顏色
        SetChangeChipsColor();
    }

    /// <summary>
    /// 當「下注」之後，回來的資訊
    /// </summary>
    /// <param name="dTotalBet"></param>
    /// <param name="dYourBet"></param>
    public void SetBetResult(double dTotalBet , double dYourBet)
    {
        if (m_TotalBet != null)
        {
            m_TotalBet.text = BaseFunc.TransformCoinUnit(dTotalBet);
        }
        if (m_YourBet != null)
        {
            m_YourBet.text = dYourBet.ToString("N0");
        }
    }

    public void CloseBtnClick()
    {
        if (m_BetCollider != null)
        {
            m_BetCollider.enabled = false;
        }
    }

    public void OpenBtnClick()
    {
        if (m_BetCollider != null)
        {
            m_BetCollider.enabled = true;
        }
        if (m_BetBtnBlock != null)
        {
            m_BetBtnBlock.gameObject.SetActive(false);
        }
    }

    public void ActivityEnd()
    {
        // Ending the activity disables betting and shows the blocking sprite; OpenBtnClick undoes
        // both, while CloseBtnClick touches only the collider.
        CloseBtnClick();
        if (m_BetBtnBlock != null)
        {
            m_BetBtnBlock.gameObject.SetActive(true);
        }
    }
    public void SetChangeChipsColor()
    {
        // Only the colour changes; the bet button still sends an amount above the remaining chips.
        if (m_dNowChips > m_MainPage.RemainderChips)
        {
            m_ChangeBet.color = m_RedColor;
        }
        else
        {
            m_ChangeBet.color = m_WhiteColor;
        }
    }

    /// <summary>
    /// 設定調整下注情報
    /// </summary>
    private void SetChangeBetNum(ChangeType _ChangeType)
    {

        int iChangeNum = 0;
        switch (_ChangeType)
        {
            case ChangeType.ADD:
                iChangeNum = 1;
                break;
            case ChangeType.MINUS:
                iChangeNum = -1;
                break;
            default:
                break;
        }

        // Clamp example: at 1 chip, MINUS gives 0, which is below the minimum, so the value stays
        // 1; at 999999, ADD stays 999999.
        if (m_dNowChips + iChangeNum > m_MaxNum)
        {
            m_dNowChips = m_MaxNum;
        }
        else if (m_dNowChips + iChangeNum < m_MinNum)
        {
            m_dNowChips = m_MinNum;
        }
        else
        {
            m_dNowChips += iChangeNum;
        }

        if (m_ChangeBet!=null)
        {
            m_ChangeBet.text = m_dNowChips.ToString("N0");
        }

        // 設定 顏色
        SetChangeChipsColor();
    }

    private void FastChnage(float fDelayToChange, ChangeType _ChangeType)
    {
        // Stopping any running chain first keeps one repeat loop per row, even if both buttons are
        // pressed.
        if (m_PressChangeBtnCoroutine != null)
        {
            StopCoroutine(m_PressChangeBtnCoroutine);
        }
        switch (_ChangeType)
        {
            case ChangeType.ADD:
                m_PressChangeBtnCoroutine = StartCoroutine(PressChangeBtn(fDelayToChange, _ChangeType));
                break;
            case ChangeType.MINUS:
                m_PressChangeBtnCoroutine = StartCoroutine(PressChangeBtn(fDelayToChange, _ChangeType));
                break;
            default:
                break;
        }
    }
    private IEnumerator PressChangeBtn(float fDelayToChange, ChangeType _ChangeType)
    {
        // Waits, applies one step, then schedules the next step with the shorter repeat delay, so
        // the chain runs until ReleaseChnageBtn or OnDestroy stops it.
        yield return new WaitForSeconds(fDelayToChange);
        SetChangeBetNum(_ChangeType);
        FastChnage(m_fChangeRepeatTime, _ChangeType);
    }
    public void ClickAddBtn()
    {
        SetChangeBetNum(ChangeType.ADD);
        // Holding for one second with the default 0.3 and 0.1 delays gives the click step plus
        // steps at 0.3, 0.4 … 1.0 seconds, nine in all, so 1 chip becomes about 10, depending on
        // frame timing.
        FastChnage(m_fChangeStartTime, ChangeType.ADD);
    }
    public void ClickMinusBtn()
    {
        SetChangeBetNum(ChangeType.MINUS);
        FastChnage(m_fChangeStartTime, ChangeType.MINUS);
    }
    public void ReleaseChnageBtn()
    {
        // Steps already applied stay; only the pending one is cancelled.
        if (m_PressChangeBtnCoroutine != null)
        {
            StopCoroutine(m_PressChangeBtnCoroutine);
        }
    }

    public void ClickBetBtn()
    {
        if (null != m_BetCallBack)
        {
            m_BetCallBack(m_strKey, m_dNowChips);
        }
    }

    void OnDestroy()
    {
        if (m_PressChangeBtnCoroutine != null)
        {
            StopCoroutine(m_PressChangeBtnCoroutine);
        }
    }


}
}
