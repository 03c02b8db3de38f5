/*
 * Drives a coin panel in two modes: a scrollbar that picks what share of a credit total to bring,
 * and a row of buy buttons labelled with fish and gold credit amounts. SetUp(double, float) has to
 * run before the slider methods, because it stores the total they multiply. AddClick and
 * MinusClick move the bar in steps of 0.05 counted by m_iStepOfNumber. ComfirmClick and BuyClick
 * report the choice only through the static events, so a subscriber must be attached first, since
 * the delegates are invoked without a null check.
 */
using UnityEngine;

public class OceanKing_BuyCoins : MonoBehaviour {


	public delegate void ChangeCoinButtonDelegate(int index,double credit); 
	public delegate void ChangeCoinAmountDelegate(double credit); 
	public static ChangeCoinButtonDelegate ChangeCoinButtonEvent; 
	public static ChangeCoinAmountDelegate ChangeCoinAmountEvent;
	public UILabel[] FishCreditLables;
	public UILabel[] GoldenCreditsLabels;
    public UILabel MyGoldenCreditsLabel;
	public UILabel BringCreditsLabel;
    public UIScrollBar mScrollBar;

	private double[] Fish_Credits;
	private double[] Golden_Credits;
	
	private float mBringPercent;
	private double mTigerCredit;
	private double mBringCredit;

    private int m_iStepOfNumber;
	
	#region 輸入金額
	public void SetCurrentPercent()
	{
		
		mBringPercent = mScrollBar.value;
		// Math.Round uses banker's rounding by default, e.g. 12345 × 0.5 = 6172.5 gives 6172,
		// shown with group separators by N0.
		mBringCredit = System.Math.Round((mTigerCredit*mBringPercent));
		MyGoldenCreditsLabel.text =  string.Format("{0:N0}", mBringCredit);

        // Twenty steps of 0.05 span the bar; a value of 0.37 gives 20 × 0.37 = 7.4, truncated to
        // step 7.
        m_iStepOfNumber = (int)(20.0f * mBringPercent); 
	}
	
	public void SetUp(double golden_Credits, float defaultPercent)
	{
		mScrollBar.value = defaultPercent;
		mScrollBar.foregroundWidget.ResizeCollider();
		// 拖曳箭頭const.
		mScrollBar.foregroundWidget.GetComponent<BoxCollider>().size = new Vector3(87,59,1);
		// Turning off auto-resize keeps the fixed 87×59 collider set above from being overwritten
		// when the widget resizes.
		mScrollBar.foregroundWidget.autoResizeBoxCollider = false;
		
		mBringPercent = defaultPercent;
		mTigerCredit = golden_Credits;
		mBringCredit = System.Math.Round((mTigerCredit*mBringPercent));
		MyGoldenCreditsLabel.text =  string.Format("{0:N0}", mBringCredit);

        m_iStepOfNumber = (int)(20.0f * mBringPercent); 
	}
	#endregion
	
	public void ComfirmClick()
	{
		ChangeCoinAmountEvent(mBringCredit);
	}


    public void AddClick()
    {
        float fPercent = mScrollBar.value;
        //加金幣
        if (fPercent != 1)
        {
            m_iStepOfNumber++;
            // The bar is set from the step count, not nudged from its current value, e.g. step 7
            // becomes 8 and the bar is set to 0.4.
            fPercent = (float)(m_iStepOfNumber * 0.05f); 
            mScrollBar.value = fPercent;   
        }


    }

    public void MinusClick()
    {
        float fPercent = mScrollBar.value;
        //減金幣
        if (fPercent != 0)
        {
            m_iStepOfNumber--;
            fPercent = (float)(m_iStepOfNumber * 0.05f); 
            mScrollBar.value = fPercent;
        }

    }


	
	#region 兌換
	public void SetUp(double[] fish_Credits, double[] golden_Credits)
	{
		Fish_Credits = fish_Credits;
		Golden_Credits = golden_Credits;

		

		// Labels past the shorter of the two arrays keep their previous text.
		for(int i = 0; i < FishCreditLables.Length && i < Fish_Credits.Length; i++)
		{
			FishCreditLables[i].text =  ScoreAbbr(Fish_Credits[i]);
		}
		
		for(int i = 0; i < GoldenCreditsLabels.Length && i < Golden_Credits.Length; i++)
		{
			GoldenCreditsLabels[i].text = ScoreAbbr(Golden_Credits[i]) + " 金幣";
		}
	}
	
	public void BuyClick(GameObject sender) 
	{
		if(sender != null)
		{
			if(Golden_Credits != null)
			{
				// The button's GameObject name is its index, e.g. a button named "2" reports
				// Golden_Credits[2]; a name that isn't a number makes Convert.ToInt16 throw.
				int index = System.Convert.ToInt16(sender.name); 
				if ( index < Golden_Credits.Length)
				{
					ChangeCoinButtonEvent(index, Golden_Credits[index]);
				}
			}
			
		}
		
	}
	
	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// Truncates rather than rounds: 123,456,789 gives "123M", 25,999 gives "25K", 9,999 gives
	/// "9999"; every value from 10,000 up to 99,999,999 uses K, so 50,000,000 shows as "50000K".
	/// </summary>
	public string ScoreAbbr(double dScore)
	{
		string strScore = string.Empty;

		if(dScore >= 100000000)
		{
			strScore = ((int)(dScore/ 1000000)).ToString() + "M"; 
		}				
		else if(dScore >= 10000) 
		{
			strScore = ((int)(dScore/ 1000)).ToString() + "K"; 
		}
		else
		{
			strScore = ((int)dScore).ToString();
		}


		return strScore;
	}
	

}
