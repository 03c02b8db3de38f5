/*
 * Colours a list of square sprites to follow a LittleMarioTempoCtrl: lit squares are white, unlit
 * squares dark grey and winners red. Indices in m_WinningLightList are locked, so SetLight and
 * SetLightAlpha ignore them until SetLightWinning(false) releases them and turns them grey.
 */
using System.Collections.Generic;
using UnityEngine;

public class LittleMarioSimple : MonoBehaviour
{
    [SerializeField] private LittleMarioTempoCtrl m_LittleMarioTempoCtrl;

    [Header("Reference Object")]
    public List<UISprite> m_SquareList = new List<UISprite>();

    private List<int> m_WinningLightList = new List<int>();

    /// <summary>
    /// Wires the tempo callbacks and starts every square dark grey.
    /// </summary>
    public void Awake()
    {
        if (m_LittleMarioTempoCtrl != null)
        {
            m_LittleMarioTempoCtrl.OnSquareLightUp = SetLight;
            m_LittleMarioTempoCtrl.OnSquareLightUpWinning = SetLightWinning;
        }
        for (int _iCnt = 0; _iCnt < m_SquareList.Count; _iCnt++)
        {
            m_SquareList[_iCnt].color = new Color(0.3f, 0.3f, 0.3f);
        }
    }

    /// <summary>
    /// Clears the callbacks so the tempo controller cannot reach this component after it is
    /// destroyed.
    /// </summary>
    public void OnDestroy()
    {
        if (m_LittleMarioTempoCtrl != null)
        {
            m_LittleMarioTempoCtrl.OnSquareLightUp = null;
            m_LittleMarioTempoCtrl.OnSquareLightUpWinning = null;
        }
    }

    public void SetLight(int _idx, bool _enable)
    {
        if (m_WinningLightList.Contains(_idx))
            return;

        if (_enable)
            m_SquareList[_idx].color = new Color(1f, 1f, 1f);
        else
            m_SquareList[_idx].color = new Color(0.3f, 0.3f, 0.3f);
    }

    /// <summary>
    /// Maps alpha 0..1 onto grey 0.3..1; for example, 0.5 gives 0.65 on each channel.
    /// </summary>
    public void SetLightAlpha(int _idx, float _alpha)
    {
        if (m_WinningLightList.Contains(_idx))
            return;

        Color _color = m_SquareList[_idx].color;
        _color.r = 0.7f * _alpha + 0.3f;
        _color.g = 0.7f * _alpha + 0.3f;
        _color.b = 0.7f * _alpha + 0.3f;
        _color.a = 1f;
        m_SquareList[_idx].color = _color;
    }

    public void SetLightWinning(int _idx, bool _isEnable)
    {

        if (_isEnable)
        {
            // Each square is listed at most once, so turning off clears it.
            if (!m_WinningLightList.Contains(_idx))
                m_WinningLightList.Add(_idx);
            Color _color = m_SquareList[_idx].color;
            _color.r = 1;
            _color.g = 0;
            _color.b = 0;
            _color.a = 1;
            m_SquareList[_idx].color = _color;
        }
        else
        {
            if (m_WinningLightList.Contains(_idx))
                m_WinningLightList.Remove(_idx);

            m_SquareList[_idx].color = new Color(0.3f, 0.3f, 0.3f);
        }
    }
}
