/*
 * Jackpot counter shown while inside a game. On Start it sizes the second title sprite for the
 * current language. For INGAME or PROGRESSIVE jackpots it also loops a two-sprite title carousel,
 * alongside the base class's coin polling. m_isCarousel lets only one carousel coroutine start;
 * nothing in this class clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*人在遊戲中JP*/
public class MachineJackpotCounter_Ingame : MachineJackpotCounter_Base {
	private const float TITLE_CAROUSEL_DELAY = 3.5f;

	private const int TITLE = 0;
	private const int ADJECTIVE = 1;

	private bool m_isCarousel = false;
	public TweenPosition[] m_TitleTweenPosition = null; //Title wiil only have 2

    /// <summary>
    /// Local positions for the carousel: a sprite enters from 35 above, rests at 0 and leaves to 35
    /// below.
    /// </summary>
    private Vector3 IN_POS_V3 { get { return new Vector3( 0 , 35 ); } }
    private Vector3 CURRENT_POS_V3 { get { return new Vector3( 0 , 0 ); } }
    private Vector3 OUT_POS_V3 { get { return new Vector3( 0 , -35 ); } }

	private Vector2 TITLE_ADJECTIVE_ORIGIN_SIZE { get { return  new Vector2( 267, 31); } }
	private Vector2 TITLE_ADJECTIVE_CHT_SIZE { get { return  new Vector2( 350, 41); } }
	private Vector2 TITLE_ADJECTIVE_CHS_SIZE { get { return  new Vector2( 350, 41); } }
	private Vector2 TITLE_ADJECTIVE_JP_SIZE { get { return new Vector2( 267 , 31 ); } }

	protected override void Start ()
	{
		InitUI ();
	}

	protected override void InitUI()
	{
		base.InitUI ();

		// Traditional and Simplified Chinese use 350x41; Japanese and every other language keep
		// 267x31.
		int _nWidth = (int)TITLE_ADJECTIVE_ORIGIN_SIZE.x;
		int _nHeight = (int)TITLE_ADJECTIVE_ORIGIN_SIZE.y;

		if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
		{
			_nWidth = (int)TITLE_ADJECTIVE_CHT_SIZE.x;
			_nHeight = (int)TITLE_ADJECTIVE_CHT_SIZE.y;
		}
		else if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
		{
			_nWidth = (int)TITLE_ADJECTIVE_CHS_SIZE.x;
			_nHeight = (int)TITLE_ADJECTIVE_CHS_SIZE.y;
		}
		else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP )
		{
			_nWidth = (int)TITLE_ADJECTIVE_JP_SIZE.x;
			_nHeight = (int)TITLE_ADJECTIVE_JP_SIZE.y;
		}

        // Resizing is skipped when fewer than two title tweens are assigned.
        if (m_TitleTweenPosition != null 
            && ADJECTIVE < m_TitleTweenPosition.Length)
        {
            m_TitleTweenPosition[ADJECTIVE].gameObject.GetComponent<UISprite>().width = _nWidth;
            m_TitleTweenPosition[ADJECTIVE].gameObject.GetComponent<UISprite>().height = _nHeight;
        }
	}

	public override void SetJackpotCounter (MachineIconJPData vData)
	{
		base.SetJackpotCounter (vData);

        // The base call runs first, so coin polling and m_type are in place before the carousel
        // starts.
        if( vData.m_Type == JackpotType.INGAME
			|| vData.m_Type == JackpotType.PROGRESSIVE )
		{
			if( !m_isCarousel )
            {
				m_isCarousel = true;
				StartCoroutine(TitleCarousel(TITLE_CAROUSEL_DELAY));
			}
		}
	}

    IEnumerator TitleCarousel( float _fDelayTime )
    {
        while( m_isCarousel )
        {
            // With the 3.5 second delay, sprite 1 slides in after 2 seconds while sprite 0 slides
            // out. After 3.5 more seconds the pair swaps back, so a full cycle takes 5.5 seconds.
            yield return new WaitForSeconds( _fDelayTime - 1.5f );

            if (m_TitleTweenPosition.Length > 1)
            {
                TweenPosition(m_TitleTweenPosition[1], IN_POS_V3, CURRENT_POS_V3);
            }
            if (m_TitleTweenPosition.Length > 0)
            {
                TweenPosition(m_TitleTweenPosition[0], CURRENT_POS_V3, OUT_POS_V3);
            } 

            yield return new WaitForSeconds( _fDelayTime );

            if (m_TitleTweenPosition.Length > 1)
            {
                TweenPosition(m_TitleTweenPosition[1], CURRENT_POS_V3, OUT_POS_V3);
            } 
            if (m_TitleTweenPosition.Length > 0)
            {
                TweenPosition(m_TitleTweenPosition[0], IN_POS_V3, CURRENT_POS_V3);
            } 
        }
    }

    void TweenPosition(TweenPosition _TweenPosition, Vector3 _FormV3, Vector3 _ToV3)
    {
        _TweenPosition.from = _FormV3;
        _TweenPosition.to = _ToV3;
        // Resetting first lets the same tween replay from its new start, even if an earlier play
        // already finished.
        _TweenPosition.ResetToBeginning(true);
        _TweenPosition.Play();
    }

}
