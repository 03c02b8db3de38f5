/*
 * Reads the requested and the actual purchase counts, plus any coin or gem cost, from the popup's
 * data. If fewer cards were bought than requested, it opens a sold-out message with the real
 * amount and costs. A loading block covers the popup from Start until the frame after this check,
 * and the check itself starts half a second after Start.
 */
using System.Collections;
using UnityEngine;

public class SLCardPackagePopMsg : PopUpMessageBaseData
{
  public GameObject[] m_CardTypePrefabs;
  public GameObject m_CardPackage;

  private int m_iUserBuyNum;
  private int m_iActuallyBuyNum;
  /// <summary>
  /// -1 marks a currency that actually_pay did not contain, so the sold-out message only carries
  /// costs that were reported.
  /// </summary>
  private double m_dActuallyPayCoins = -1;
  private double m_dActuallyPayGems = -1;

	private void Start()
	{
    ShowLoadingScreenBlock(true);
    Invoke("DelaySetup", 0.5f);
  }

  private void DelaySetup()
  {
    StartCoroutine(CreateCardCoroutine());
  }

  private IEnumerator CreateCardCoroutine()
  {
    PaserData();

    // For example, user_buy_num 5 and actually_buy_num 3 sends amount 3. When the two counts are
    // equal, no extra message is shown.
    if (m_iUserBuyNum != m_iActuallyBuyNum)
    {
      JSON js = new JSON();
      js["amount"] = m_iActuallyBuyNum;
      if (m_dActuallyPayCoins != -1)
      {
        js["cost_coin"] = m_dActuallyPayCoins;
      }
      if (m_dActuallyPayGems != -1)
      {
        js["cost_gem"] = m_dActuallyPayGems;
      }
      
      PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.SL_SOLDOUT_MSG, js, true, true, false);
    }

    yield return new WaitForEndOfFrame();

    ShowLoadingScreenBlock(false);
  }

  private void PaserData()
  {
    m_iUserBuyNum = ebg.ToInt("user_buy_num");
    m_iActuallyBuyNum = ebg.ToInt("actually_buy_num");

    var js = ebg.ToJSON("actually_pay");
    
    if (js.fields.ContainsKey("coin"))
    {
      m_dActuallyPayCoins= js.ToDouble("coin");
    }
    if (js.fields.ContainsKey("gem"))
    {
      m_dActuallyPayGems = js.ToDouble("gem");
    }

  }
}
