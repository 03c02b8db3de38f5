/*
 * Presents a free-game item from ebg. On OK it plays a collection animation, then passes the win
 * multiplier, VIP level and amount to a close callback. Start checks the data and the Item prefab,
 * and after 0.1 s SetDate creates and fills the item and labels, keeping the content hidden for
 * another 0.1 s. ClickOK runs once. An amount of 1 goes straight to StartFreeGame; larger amounts
 * first play DOTween flights that multiply the total bet, and the base win when there is one.
 * StartFreeGame loads a multiplier icon, calls the callback and closes the popup.
 */
using DG.Tweening;
using QUAVATO;
using System;
using UnityEngine;

public class SlotFreeGameTriggerMsg : PopUpMessageBaseData
{
    [SerializeField]
    private Transform m_ItemParent;

    public Transform m_ContentMultLangTrans;

    public Transform[] m_VipInfoMonoAry;

    private UnityEngine.Object m_ItemPrefab;
    private Action<GameObject, float, int, int> m_CloseCallback;

    private float m_fWinPlus;
    private int m_iVIP;
    /// <summary>
    /// Defaults to 1. The error paths in Start call ClickOK before SetDate sets this value, so they
    /// go straight to StartFreeGame.
    /// </summary>
    private int m_iAmount = 1;

    private double _dTotalBet;
    private double _dBaseWin;

    /// <summary>
    /// Makes ClickOK act only once, so repeated taps cannot restart the animation or call the
    /// callback again.
    /// </summary>
    private bool isClick;

    [SerializeField]
    private UILabel m_lAmount;
    [SerializeField]
    private UILabel m_lTotalLabel;
    [SerializeField]
    private UILabel m_lBaseWinLabel;
    [SerializeField]
    private UILabel m_lVipLabel;
    [SerializeField]
    private UILabel m_lNoPrizeVipLabel;

    [SerializeField]
    private GameObject m_FlyEffect;
    [SerializeField]
    private GameObject m_TotalCollectEffect;
    [SerializeField]
    private GameObject m_BasePrizeEffect;
    [SerializeField]
    private GameObject m_TotalFrameEffect;
    [SerializeField]
    private GameObject m_BasePrizeFrameEffect;
    [SerializeField]
    private GameObject[] m_HasBasePrizeObjs;
    [SerializeField]
    private GameObject[] m_NoBasePrizeObjs;

    public AudioSource m_FlySound;
    public AudioSource m_ChangeSound;

    /// <summary>
    /// True when item_default_win is positive. It picks which object set is shown and whether the
    /// second flight, to the base prize, runs.
    /// </summary>
    private bool m_bIsBasePrizeCard = true;

    private void Start()
    {
        // Init sorting order
        SortPanelDepth();

        // Make sceen touching avail
        ShowBlackScreenBlock(true);

        isClick = false;

        m_ItemPrefab = BundleCtrl.Instance.GetResObject("Item");

        if (ebg == null)
        {
            Debug.LogError("SlotFreeGameTriggerMsg init data error");
            // With the default amount of 1 this closes at once through StartFreeGame, which still
            // calls the callback when one is set.
            ClickOK();
            return;
        }

        if (m_ItemPrefab == null)
        {
            Debug.LogError("Resource Object load fail");
            ClickOK();
        }
        else
        {
            Invoke("SetDate", 0.1f);
        }
    }

    private void SetDate()
    {
        GameObject prefab = Instantiate(m_ItemPrefab, m_ItemParent) as GameObject;
        prefab.transform.localScale = Vector3.one;
        prefab.transform.localPosition = Vector3.zero;
        Items.ItemObjCtrl col = prefab.GetComponent<Items.ItemObjCtrl>();
        string id = ebg.ToString("id");
        string name = ebg.ToString("name");
        m_iAmount = ebg.ToInt("amount");
        string level = ebg.ToString("level");
        string category = ebg.ToString("category");

        bool isCanNew = false;
        bool isCanUse = false;

        _dTotalBet = ebg.ToDouble("total_bet");
        _dBaseWin = ebg.ToDouble("item_default_win");
        // For example, an item_default_win of 0 hides m_HasBasePrizeObjs and shows
        // m_NoBasePrizeObjs.
        m_bIsBasePrizeCard = _dBaseWin > 0 ? true : false;

        for (int i = 0; i < m_HasBasePrizeObjs.Length; i++)
        {
            m_HasBasePrizeObjs[i].SetActive(m_bIsBasePrizeCard);
        }

        for (int i = 0; i < m_NoBasePrizeObjs.Length; i++)
        {
            m_NoBasePrizeObjs[i].SetActive(!m_bIsBasePrizeCard);
        }

        m_iVIP = ebg.ToInt("item_view_vip_level");
        m_fWinPlus = ebg.ToFloat("item_multiple");
        // 免費遊戲不記錄購買獎勵都算練習獎勵
        string[] extraPar = new string[0];

        // The item is built with amount 1, both flags false and an empty extra array. The real
        // amount appears only on m_lAmount.
        col.SetItem(name,
                    new Items.ItemInfoDynamic(id, 1, level, category, isCanNew, isCanUse, extraPar),
                    Items.ItemObjCtrl.ClickEvent.DoNothing, false, null, true);

        m_lTotalLabel.text = _dTotalBet.ToString("N0");
        m_lBaseWinLabel.text = _dBaseWin.ToString("N0");
        // The float's ToString is used, so 1.25 gives "x1.25" and 1 gives "x1".
        string vip_x = "x" + m_fWinPlus.ToString();
        m_lNoPrizeVipLabel.text = m_lVipLabel.text = vip_x;
        m_lAmount.text = "x" + m_iAmount;
        m_lAmount.color = Color.yellow;

        // The content stays hidden until DelayResetWidgetPos turns it back on 0.1 s later.
        m_ContentMultLangTrans.gameObject.SetActive(false);
        ChangeVipMonoInfo(m_iVIP);
        Invoke("DelayResetWidgetPos", 0.1f);
    }

    private void ChangeVipMonoInfo(int iVipLv)
    {
        if (m_VipInfoMonoAry != null)
        {
            for (int i = 0; i < m_VipInfoMonoAry.Length; i++)
            {
                // Each transform in the array must carry a VIPInfoMono component.
                m_VipInfoMonoAry[i].GetComponent<VIPInfoMono>().ChangeVIPLv(iVipLv);
            }
        }
    }

    private void DelayResetWidgetPos()
    {
        m_ContentMultLangTrans.gameObject.SetActive(true);
    }

    public void SetCallback(Action<GameObject, float, int, int> callback)
    {
        m_CloseCallback = callback;
    }

    public void ClickOK()
    {
        if (isClick) return;

        isClick = true;

        // A single card has nothing to multiply, so the free game starts without any animation.
        if (m_iAmount == 1)
        {
            StartFreeGame();
            return;
        }

        if (m_bIsBasePrizeCard)
        {
            HasBasePrizeEffectShow();
        }
        else
        {
            NoBasePrizeEffectShow();
        }
    }

    private void HasBasePrizeEffectShow()
    {
        Vector3 thisPos = m_lAmount.transform.position;
        Vector3 endPos = m_TotalCollectEffect.transform.position;
        Vector3 vPos = endPos - thisPos;
        // The control point is the midpoint plus the vector (-dx, dy) scaled by ±0.5, with the
        // sign set by whether the end is below the start. For start (0,0) and end (2,-2): the
        // factor is -0.5, the midpoint is (1,-1), and (-2,-2) × -0.5 = (1,1), so the control point
        // is (2,0).
        float collectionFace = endPos.y < thisPos.y ? -0.5f : 0.5f;
        Vector3 topPos = thisPos + vPos / 2 + new Vector3(-vPos.x, vPos.y) * collectionFace;

        m_FlyEffect.SetActive(true);
        if (m_FlySound != null) m_FlySound.Play();
        // The amount label fades to half alpha on the first flight and to a quarter on the second.
        m_lAmount.color = new Color(1f, 1f, 0f, 0.5f);
        // Tweens t from 0 to 1 over 0.75 s and moves the effect to SlotBaseFunc.SquareBezier of t
        // and the three points on each update.
        DOVirtual.Float(0, 1, 0.75f, t =>
        {
            Vector3 p = SlotBaseFunc.SquareBezier(t, thisPos, topPos, endPos);
            m_FlyEffect.transform.position = p;
        })
        .OnComplete(() =>
        {
            m_TotalCollectEffect.SetActive(true);
            m_TotalFrameEffect.SetActive(true);
            if (m_ChangeSound != null) m_ChangeSound.Play();
            // The label pops to 1.4× and scales back to 1 in 0.2 s while showing total bet times
            // amount, so 5,000 × 3 shows 15,000.
            m_lTotalLabel.transform.localScale = Vector3.one * 1.4f;
            m_lTotalLabel.transform.DOScale(1f, 0.2f);
            m_lTotalLabel.text = (_dTotalBet * m_iAmount).ToString("N0");

            m_FlyEffect.SetActive(false);

            // The second flight keeps thisPos from the first, so it starts again at the amount
            // label. Only the end and control points are recomputed, toward the base prize.
            m_FlyEffect.transform.position = m_lAmount.transform.position;
            endPos = m_BasePrizeEffect.transform.position;
            vPos = endPos - thisPos;
            collectionFace = endPos.y < thisPos.y ? -0.5f : 0.5f;
            topPos = thisPos + vPos / 2 + new Vector3(-vPos.x, vPos.y) * collectionFace;
            m_FlyEffect.SetActive(true);
            if (m_FlySound != null) m_FlySound.Play();
            m_lAmount.color = new Color(1f, 1f, 0f, 0.25f);
            DOVirtual.Float(0, 1, 0.75f, t =>
            {
                Vector3 p = SlotBaseFunc.SquareBezier(t, thisPos, topPos, endPos);
                m_FlyEffect.transform.position = p;
            })
            .OnComplete(() =>
            {
                m_BasePrizeEffect.SetActive(true);
                m_BasePrizeFrameEffect.SetActive(true);
                if (m_ChangeSound != null) m_ChangeSound.Play();
                m_lBaseWinLabel.transform.localScale = Vector3.one * 1.4f;
                m_lBaseWinLabel.transform.DOScale(1f, 0.2f);
                // Shows base win times amount, so 200 × 3 shows 600.
                m_lBaseWinLabel.text = (_dBaseWin * m_iAmount).ToString("N0");

                m_FlyEffect.SetActive(false);

                m_FlyEffect.transform.position = m_lAmount.transform.position;

                // The free game starts 2.5 s after the last change, making about 0.75 + 0.75 + 2.5
                // = 4 s in total.
                DOVirtual.DelayedCall(2.5f, () =>
                {
                    StartFreeGame();
                });
            });
        });
    }

    /// <summary>
    /// Same as the first flight of HasBasePrizeEffectShow, without the base prize flight, so it
    /// takes about 0.75 + 2.5 = 3.25 s.
    /// </summary>
    private void NoBasePrizeEffectShow()
    {
        Vector3 thisPos = m_lAmount.transform.position;
        Vector3 endPos = m_TotalCollectEffect.transform.position;
        Vector3 vPos = endPos - thisPos;
        float collectionFace = endPos.y < thisPos.y ? -0.5f : 0.5f;
        Vector3 topPos = thisPos + vPos / 2 + new Vector3(-vPos.x, vPos.y) * collectionFace;

        m_FlyEffect.SetActive(true);
        if (m_FlySound != null) m_FlySound.Play();
        m_lAmount.color = new Color(1f, 1f, 0f, 0.5f);
        DOVirtual.Float(0, 1, 0.75f, t =>
        {
            Vector3 p = SlotBaseFunc.SquareBezier(t, thisPos, topPos, endPos);
            m_FlyEffect.transform.position = p;
        })
        .OnComplete(() =>
        {
            m_TotalCollectEffect.SetActive(true);
            m_TotalFrameEffect.SetActive(true);
            if (m_ChangeSound != null) m_ChangeSound.Play();
            m_lTotalLabel.transform.localScale = Vector3.one * 1.4f;
            m_lTotalLabel.transform.DOScale(1f, 0.2f);
            m_lTotalLabel.text = (_dTotalBet * m_iAmount).ToString("N0");

            m_FlyEffect.SetActive(false);

            DOVirtual.DelayedCall(2.5f, () =>
            {
                StartFreeGame();
            });
        });
    }

    private void StartFreeGame()
    {
        if (m_CloseCallback != null)
        {
            string sIconName = "SlotWinPlusBall_x1";
            // An exact float compare. 1.25 is exactly representable, so a parsed 1.25 matches; any
            // other multiplier keeps the x1 icon.
            if (m_fWinPlus == 1.25f)
                sIconName = "SlotWinPlusBall_x125";

            GameObject prefab = BundleCtrl.Instance.GetResObject(sIconName) as GameObject;
            // 如果是大小遊戲必須留如此參數 否則傳null
            if (prefab != null)
                m_CloseCallback(prefab, m_fWinPlus, m_iVIP, m_iAmount);
            else
                m_CloseCallback(null, 0f, m_iVIP, m_iAmount);
        }

        // Both effects are turned off before the popup closes through ClickXButton.
        m_BasePrizeEffect.SetActive(false);
        m_TotalCollectEffect.SetActive(false);
        ClickXButton(null);
    }
}
