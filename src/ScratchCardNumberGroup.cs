/*
 * Displays one scratch-card cell: a number label, a prize label and a bingo texture whose fill
 * amount shows the bingo mark, either at once or as a short animated fill. RandomPos jitters the
 * cell around the first local position it recorded.
 */
using UnityEngine;

using DG.Tweening;

public class ScratchCardNumberGroup : MonoBehaviour
{
	[SerializeField]
	private UILabel m_NumberUILabel;
	[SerializeField]
	private UILabel m_PrizeUILabel;
	[SerializeField]
	private UITexture m_BingoTexture;
	private Tweener m_BingoAnimaTweener;

	public Vector2 m_RandomOffsetV2 = Vector3.zero;
	private Vector3 m_InitPosV3 = Vector3.zero;

	public void SetNumber(string _sNumber)
	{
		if (m_NumberUILabel == null) {
			return;
		}
		
		m_NumberUILabel.text = _sNumber;
	}

	public void SetPrize(string _sPrize)
	{
		if (m_PrizeUILabel == null) {
			return;
		}
		
		m_PrizeUILabel.text = _sPrize;
	}

	public void ShowBingo(bool _bIsShow)
	{
		if (m_BingoTexture == null) {
			return;
		}


		if (_bIsShow) {
			m_BingoTexture.gameObject.SetActive(true);
			m_BingoTexture.fillAmount = 1;
		} else {
			m_BingoTexture.gameObject.SetActive(false);
			m_BingoAnimaTweener.Kill(false);
			m_BingoTexture.fillAmount = 0;
		}
	}
	
	public void ShowBingoAnima()
	{
		if (m_BingoTexture == null) {
			return;
		}
		
		m_BingoTexture.gameObject.SetActive(true);
		
		// Stops any earlier fill tween so only one tween writes fillAmount; the new tween fills
		// from 0 to 1 over 0.3 seconds.
		m_BingoAnimaTweener.Kill(false);
		
		m_BingoAnimaTweener = DOVirtual.Float(0, 1, 0.3f, (_fValue)=>{
			m_BingoTexture.fillAmount = _fValue;
		});
	}

	public void RandomPos()
	{
		// Zero means no start position is stored yet, so the first call records it and later calls
		// jitter around it; e.g. offset (10, 5) gives x within ±10 and y within ±5 of that start.
		if (m_InitPosV3 == Vector3.zero) {
			m_InitPosV3 = transform.localPosition;
		}
		transform.localPosition = m_InitPosV3 + new Vector3 (Random.Range(-m_RandomOffsetV2.x, m_RandomOffsetV2.x), Random.Range(-m_RandomOffsetV2.y, m_RandomOffsetV2.y), 0);
	}
}
