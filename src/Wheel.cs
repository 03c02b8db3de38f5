using System;
using ALLAVEX;
using UnityEngine;

/// <summary>
/// A reel of the older slot framework. Its Symbols stand in a column one symbol height apart,
/// Symbols[0] at the top; while it spins they move down, and a symbol leaving the bottom goes
/// back above the top with a new face. Rows count from the bottom: row 0 and the top row are
/// hidden, the rows between show. Stop hands over the faces of the shown rows (bottom first):
/// the next symbols to go round take them, and the reel halts when they stand in their rows.
/// </summary>
public class Wheel : MonoBehaviour
{
    public enum STATUS
    {
        STOP,
        ROTATING,
        STOPPING,
    }

    public Symbol[] Symbols;
    [SerializeField] protected float m_fSymbolHeight = 140f;
    [SerializeField] protected float m_fSpeed = (float)ALLAVEX.SlotGame.WheelSpeed.Normal_5;

    /// <summary>Raised when the reel has halted.</summary>
    public Action OnWheelDownEvent;
    /// <summary>Lit while the reel waits on a possible win (prewin).</summary>
    public bool ShinyNow;
    /// <summary>The reel's place among its manager's reels.</summary>
    public int WheelIndex;

    public STATUS Status { get; private set; }

    private Symbol.Infomation[] m_RowInfo;
    private int m_iPlaced;
    private Symbol m_BottomSymbol;
    private float m_fBottomY;

    protected virtual void Awake()
    {
        Init();
    }

    /// <summary>Stands the symbols in their rows around the reel's centre.</summary>
    protected virtual void Init()
    {
        m_fBottomY = -(Symbols.Length - 1) * m_fSymbolHeight / 2f;
        Arrange();
    }

    private void Arrange()
    {
        for (int i = 0; i < Symbols.Length; i++)
        {
            SetY(Symbols[i], m_fBottomY + (Symbols.Length - 1 - i) * m_fSymbolHeight);
        }
    }

    public void Spin()
    {
        m_RowInfo = null;
        m_BottomSymbol = null;
        Status = STATUS.ROTATING;
    }

    /// <summary>
    /// Stops on these faces, bottom shown row first. A reel standing still takes them at once.
    /// </summary>
    public virtual void Stop(Symbol.Infomation[] changeSymbolInfo, ALLAVEX.SlotGame.StopType type)
    {
        m_RowInfo = new Symbol.Infomation[Symbols.Length];
        for (int i = 0; i < m_RowInfo.Length; i++)
        {
            m_RowInfo[i] = i >= 1 && i <= changeSymbolInfo.Length ? changeSymbolInfo[i - 1] : ALLAVEX.SlotGame.SlotGameData.GetRandomInfo();
        }
        OnStopRequested();
        if (Status == STATUS.STOP)
        {
            for (int i = 0; i < Symbols.Length; i++)
            {
                Symbols[i].ChangeSymbol(m_RowInfo[Symbols.Length - 1 - i]);
            }
            Arrange();
            OnStopped();
            return;
        }
        m_iPlaced = 0;
        m_BottomSymbol = null;
        Status = STATUS.STOPPING;
    }

    protected virtual void Update()
    {
        if (Status == STATUS.STOP)
        {
            return;
        }
        float _move = m_fSpeed * Time.deltaTime;
        if (m_BottomSymbol != null)
        {
            _move = Mathf.Min(_move, m_BottomSymbol.transform.localPosition.y - m_fBottomY);
        }
        for (int i = 0; i < Symbols.Length; i++)
        {
            float _y = Symbols[i].transform.localPosition.y - _move;
            if (_y <= m_fBottomY - m_fSymbolHeight + 0.001f)
            {
                _y += Symbols.Length * m_fSymbolHeight;
                Symbols[i].ChangeSymbol(NextFace(Symbols[i]));
                OnSymbolChanged(i, Symbols[i]);
            }
            SetY(Symbols[i], _y);
        }
        if (m_BottomSymbol != null && m_BottomSymbol.transform.localPosition.y <= m_fBottomY + 0.001f)
        {
            for (int i = 0; i < Symbols.Length; i++)
            {
                int _row = RowOf(Symbols[i]);
                if (_row < 0)
                {
                    // One left a hair below row 0 by rounding goes round now, as the top row.
                    _row += Symbols.Length;
                    Symbols[i].ChangeSymbol(NextFace(Symbols[i]));
                    OnSymbolChanged(i, Symbols[i]);
                }
                SetY(Symbols[i], m_fBottomY + _row * m_fSymbolHeight);
            }
            Status = STATUS.STOP;
            ShinyNow = false;
            OnStopped();
        }
    }

    /// <summary>While stopping, the symbols going round take the rows' faces, row 0 first.</summary>
    private Symbol.Infomation NextFace(Symbol Target)
    {
        if (Status != STATUS.STOPPING || m_iPlaced >= m_RowInfo.Length)
        {
            return ALLAVEX.SlotGame.SlotGameData.GetRandomInfo();
        }
        if (m_iPlaced == 0)
        {
            m_BottomSymbol = Target;
        }
        return m_RowInfo[m_iPlaced++];
    }

    protected virtual void OnSymbolChanged(int SymbolIndex, Symbol Target) { }
    protected virtual void OnStopRequested() { }

    protected virtual void OnStopped()
    {
        if (OnWheelDownEvent != null)
        {
            OnWheelDownEvent();
        }
    }

    /// <summary>The symbol standing in a row (0 = the hidden bottom row).</summary>
    public Symbol SymbolAtRow(int Row)
    {
        Symbol _found = Symbols[0];
        for (int i = 1; i < Symbols.Length; i++)
        {
            if (Mathf.Abs(RowOf(Symbols[i]) - Row) < Mathf.Abs(RowOf(_found) - Row))
            {
                _found = Symbols[i];
            }
        }
        return _found;
    }

    public Symbol.Types GetSymbolTypeByID(int Row) { return SymbolAtRow(Row).Info.Type; }
    public void HideSymbolForSingle(int Row) { SymbolAtRow(Row).gameObject.SetActive(false); }
    public void ShowSymbolForSingle(int Row) { SymbolAtRow(Row).gameObject.SetActive(true); }

    private int RowOf(Symbol Target)
    {
        return Mathf.RoundToInt((Target.transform.localPosition.y - m_fBottomY) / m_fSymbolHeight);
    }

    private static void SetY(Symbol Target, float Y)
    {
        Vector3 _pos = Target.transform.localPosition;
        Target.transform.localPosition = new Vector3(_pos.x, Y, _pos.z);
    }
}
