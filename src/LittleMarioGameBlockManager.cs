/*
 * Drives a fixed set of prize blocks on the board. It fills each block from the server's prize
 * data, marks the largest coin prize, and forwards light, hit and tail effects to single blocks by
 * index. Block order in the serialized array must match prize order, because data is applied by
 * position.
 */
using UnityEngine;

public class LittleMarioGameBlockManager : MonoBehaviour {

    /*本地端------------------------------------------------------------------------------------------------------------*/
    [SerializeField]
    private LittleMarioGameSingleBlockBase[] m_SingleBlockAry = new LittleMarioGameSingleBlockBase[0];


    /*外部方法-----------------------------------------------------------------------------------------------------------*/
    public void SetTablePrize(LittleMarioGameCtrlV2.TablePrizeData[] _DataAry)
    {
        // Any null array or length mismatch skips the whole update, so blocks are never partly
        // filled.
        if (_DataAry == null || this.m_SingleBlockAry == null || _DataAry.Length != this.m_SingleBlockAry.Length)
            return;

        for (int i = 0; i < _DataAry.Length; i++)
        {
            this.m_SingleBlockAry[i].SetUI(_DataAry[i]);
        }

        int iBiggestIndex = FindBiggestPrizeBlock(_DataAry);
        if (iBiggestIndex >= 0)
        {
            this.m_SingleBlockAry[iBiggestIndex].SetBiggestBg();
        }
    }

    /// <summary>
    /// Returns the index of the first block with the largest coin value, or -1 if no coin prize is
    /// above zero. For example, coin values 50, 200 and 200 give index 1, because the equal later
    /// value does not pass the strict comparison.
    /// </summary>
    private int FindBiggestPrizeBlock(LittleMarioGameCtrlV2.TablePrizeData[] _DataAry)
    {
        int iIndex = -1;
        double dBefore = 0;

        for(int i = 0; i < _DataAry.Length; i++)
        {
            if(_DataAry[i].sType == "coin")
            {
                if(_DataAry[i].dValue > dBefore)
                {
                    dBefore = _DataAry[i].dValue;
                    iIndex = i;
                }
            }
        }

        return iIndex;
    }

    public void GoldenAllLight()
    {
        for (int i = 0; i < this.m_SingleBlockAry.Length; i++)
        {
            this.m_SingleBlockAry[i].DemoLight(true);
        }
    }

    /// <summary>
    /// Turns every block off through Light, while GoldenAllLight turns them on through the demo
    /// light instead.
    /// </summary>
    public void GoldenAllOff()
    {
        for (int i = 0; i < this.m_SingleBlockAry.Length; i++)
        {
            this.Light(i, false);
        }
    }

    public string GetBlockRewardType(int _iBlockIndex)
    {
        return this.m_SingleBlockAry[_iBlockIndex].GetRewardType();
    }

    public void Light(int _iIndex, bool _isLight)
    {
        this.m_SingleBlockAry[_iIndex].SetLight(_isLight);
    }

    public void Hit(int _iIndex, bool _isHit)
    {
        this.m_SingleBlockAry[_iIndex].SetHit(_isHit);
    }

    public void Tail(int _Index, float _fAlpha)
    {
        this.m_SingleBlockAry[_Index].SetTail(true, _fAlpha);
    }
}
