/*
 * Covers the limited-quantity sale button, which shows how many items are left and the
 * limited-time variant, which adds nothing to FlashSaleButton. ResetCanBuyNumber runs the
 * number-change hooks when the count changes, hides the plain label for 2 s, then stores the count
 * and marks the sale ended at 0 or below. Update hides the button when the count is exactly 0 and,
 * once per end, asks FlashSaleRoot to go back to Init so the sale info is fetched again.
 */
using System.Collections;
using UnityEngine;

public class LimitNumberSaleButton : FlashSaleButton
{
    public UILabel CanBuyNumberLabel;

    private int _canBuyNumber;

    /// <summary>
    /// 開始對於"上面數字"做動畫的物件
    /// </summary>
    public UILabel UPLabel;
    public Animator UPLabelAnim;
    /// <summary>
    /// 開始對於"下面數字"做動畫的物件
    /// </summary>
    public UILabel DownLabel;
    public Animator DownLabelAnim;

    public void ResetCanBuyNumber(int canBuyNumber)
    {
        // Example: going from 5 to 3 hides the label, makes sure the object is active and shows
        // "3" again after 2 s, with m_isEnd false.
        int _nPreCanBuyNumber = _canBuyNumber;
        if (canBuyNumber != _canBuyNumber)
        {
            SwitchNumberAnimObjActive(true);
            PlayDecreaseNumberAnim(_canBuyNumber, canBuyNumber);

            CanBuyNumberLabel.enabled = false;

            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }

            StartCoroutine(WaitForShowCanBuyNumberAndHideAnimObj(2f));
        }

        _canBuyNumber = canBuyNumber;
        CanBuyNumberLabel.text = _canBuyNumber.ToString();
        // m_isEnd lets Update call ResetToInit only once for each time the count reaches zero.
        m_isEnd = (_canBuyNumber <= 0 ? true : false);
    } //ResetCanBuyNumber()

    private IEnumerator WaitForShowCanBuyNumberAndHideAnimObj(float sec)
    {
        yield return new WaitForSeconds(sec);
        SwitchNumberAnimObjActive(false);
        CanBuyNumberLabel.enabled = true;
    } //WaitForShowCanBuyNumberAndHideAnimObj()

    private void SwitchNumberAnimObjActive(bool isOn)
    {
    }

    private void PlayDecreaseNumberAnim(int from, int to)
    {
    }

    override protected void Start()
    {
        SwitchNumberAnimObjActive(false);
        base.Start();
    } //Start ()

    override protected void Update()
    {
        // _canBuyNumber starts at 0, so an active button hides itself on its first Update unless a
        // nonzero count has been set before then.
        if (_canBuyNumber == 0)
        {
            if (this.gameObject.activeInHierarchy)
            {
                // Once inactive, Update stops running, so the calls below happen in the same frame
                // that hides the button.
                this.gameObject.SetActive(false);
            }

            if(FlashSaleRoot.Instance !=null)
            {
                if(m_isEnd)
                {
                    m_isEnd = false;
                    FlashSaleRoot.Instance.ResetToInit();
                }

                FlashSaleRoot.Instance.SetFlashSaleSwitch(false);
            }
        }

        base.Update();
    } //Update()

} //LimitNumberSaleButton

    
public class LimitTimeSaleButton : FlashSaleButton
{

}
