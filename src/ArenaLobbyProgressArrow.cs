/*
 * Shows left and right arrows over a room scroll view and scrolls it one bar-size step for each
 * arrow click. Init has to be called to start the setup coroutine. That coroutine waits for the
 * end of the frame, resets the scroll bar to the start and subscribes AppearArrow to the view's
 * momentum and drag-finished events. Only one move coroutine runs at a time; it clears every
 * coroutine slot when it ends, and OnDestroy stops coroutines and unsubscribes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 房間進度箭頭
/// </summary>
public class ArenaLobbyProgressArrow : MonoBehaviour
{
    /// <summary>
    /// [右箭頭]連結遊戲物件
    /// </summary>
    public GameObject m_RightArrowGobj = null;

    /// <summary>
    /// [左箭頭]連結遊戲物件
    /// </summary>
    public GameObject m_LeftArrowGobj = null;

    public UIScrollView m_RoomScrollView;

    public UIScrollBar m_RoomScrollBar;

    /// <summary>
    /// 起始執行緒
    /// </summary>
    private Coroutine m_StartCo = null;

    /// <summary>
    /// 向右滑動執行緒
    /// </summary>
    private Coroutine m_RightMoveCo = null;

    /// <summary>
    /// 向左滑動執行緒
    /// </summary>
    private Coroutine m_LeftMoveCo = null;

    /// <summary>
    /// 箭頭初始化物件
    /// </summary>
    public void Init()
    {
        m_StartCo = StartCoroutine(StartSet());
    }

    /// <summary>
    /// 起始設置
    /// </summary>
    private IEnumerator StartSet()
    {
        // Waiting until the end of the frame lets the scroll view lay out its rooms before the bar
        // is reset to 0.
        yield return new WaitForEndOfFrame();
        
        m_RoomScrollBar.value = 0.0f;
        m_LeftArrowGobj.SetActive(false);
        m_RightArrowGobj.SetActive(false);

        m_RoomScrollView.onMomentumMove += AppearArrow;
        m_RoomScrollView.onDragFinished += AppearArrow;

        AppearArrow();
    }

    /// <summary>
    /// 點擊[往右]移動按鈕
    /// </summary>
    public void ClickRightArrowBtn()
    {
        // A click while either move is still running is ignored.
        if ((m_LeftMoveCo == null) && (m_RightMoveCo == null))
        {
            m_RightMoveCo = StartCoroutine(SmoothMove(1));
        }
    }

    /// <summary>
    /// 點擊[往左]移動按鈕
    /// </summary>
    public void ClickLeftArrowBtn()
    {
        if ((m_LeftMoveCo == null) && (m_RightMoveCo == null))
        {
            m_LeftMoveCo = StartCoroutine(SmoothMove(-1));
        }
    }

    /// <summary>
    /// 平滑滑動
    /// </summary>
    private IEnumerator SmoothMove(int iDirect)
    {
        //滑動力道
        float fMoveSpeed = 1.2f * iDirect;

        //目的地
        float fDestination = SetMoveDestination(iDirect);

        //判斷是否繼續移動
        bool bIsMove = true;

        //相差距離
        float fLastDis = Mathf.Abs(fDestination - m_RoomScrollBar.value);

        // Each frame scrolls by 1.2 in the given direction. Movement stops when the bar reaches an
        // end, when the distance to the target stops shrinking because the step overshot it, or
        // when the user starts dragging.
        while (bIsMove && (!m_RoomScrollView.isDragging))
        {
            m_RoomScrollView.Scroll(fMoveSpeed);
            yield return new WaitForEndOfFrame();

            //移動值超過最大或最小值，代表到底，停止滑動
            if (m_RoomScrollBar.value >= 1.0f || m_RoomScrollBar.value <= 0.0f)
            {
                bIsMove = false;
            }
            else
            {
                //與目的地的距離越來越近，代表還在往目的地移動
                if (Mathf.Abs(fDestination - m_RoomScrollBar.value) <= fLastDis)
                {
                    fLastDis = Mathf.Abs(fDestination - m_RoomScrollBar.value);
                }
                else
                {
                    //否則，停止移動
                    bIsMove = false;
                }
            }
        }

        AppearArrow();
        // Clearing the slots, this coroutine's own included, lets the next arrow click start a new
        // move.
        CleanArrowCoroutine();
    }

    /// <summary>
    /// 設置下一格目得地
    /// </summary>
    private float SetMoveDestination(int iDirect)
    {
        //移動一格數值
        float fMoveAmount = m_RoomScrollBar.barSize;

        //是否超過最大
        if ((m_RoomScrollBar.value + fMoveAmount * iDirect) >= 1.0f)
        {
            return 1.0f;
        }
        else if ((m_RoomScrollBar.value + fMoveAmount * iDirect) <= 0.0f)
        {
            //是否超過最小
            return 0.0f;
        }
        else
        {
            //剛好停在一格的位置
            return (m_RoomScrollBar.value + fMoveAmount * iDirect);
        }
    }

    /// <summary>
    /// 顯示箭頭
    /// </summary>
    private void AppearArrow()
    {
        // At the start only the right arrow shows, at the end only the left one, and both show in
        // between.
        if (m_RoomScrollBar.value <= 0.0f)
        {
            m_LeftArrowGobj.SetActive(false);
            m_RightArrowGobj.SetActive(true);
        }
        else if (m_RoomScrollBar.value >= 1.0f)
        {
            m_LeftArrowGobj.SetActive(true);
            m_RightArrowGobj.SetActive(false);
        }
        else 
        {
            m_RightArrowGobj.SetActive(true);
            m_LeftArrowGobj.SetActive(true);
        }
    }

    /// <summary>
    /// 清除緒
    /// </summary>
    private void CleanArrowCoroutine()
    {
        if (m_StartCo != null)
        {
            StopCoroutine(m_StartCo);
            m_StartCo = null;
        }

        if (m_RightMoveCo != null)
        {
            StopCoroutine(m_RightMoveCo);
            m_RightMoveCo = null;
        }
        if (m_LeftMoveCo != null)
        {
            StopCoroutine(m_LeftMoveCo);
            m_LeftMoveCo = null;
        }
    }

    /// <summary>
    /// 離開前
    /// </summary>
    private void OnDestroy()
    {
        CleanArrowCoroutine();

        // Unsubscribing keeps the scroll view from calling AppearArrow on this destroyed object.
        m_RoomScrollView.onMomentumMove -= AppearArrow;
        m_RoomScrollView.onDragFinished -= AppearArrow;
    }
}
