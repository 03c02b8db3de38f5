/*
 * Floating treasure button. After it has been held for 0.2 s it follows the pointer, clamped
 * inside the screen, and its position is kept in PlayerPrefs between instances. A click sends the
 * collect-reward request, plays a squash tween and raises the static OnTreatureClick. Further
 * clicks are ignored for 0.5 s.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections;
public class TreatureMapBtn : MonoBehaviour
{
    public static Action OnTreatureClick; // 點擊事件
    bool m_bIsMove = false; // 開啟移動開關
    Vector2 m_iImgSize; // 圖示尺寸
    Vector2 m_PlatformSize; // 螢幕尺寸
    Vector2 m_vMovePos;
    [SerializeField]
    CollectRewardSubObject m_CollectRewardSubObject;//收獎物件
    [SerializeField]
    BoxCollider m_Collider;
    bool isConnection;
    /// <summary>
    /// 起始資料設定
    /// </summary>
    void Start()
    {
        // The margin kept from each screen edge while dragging is 40% of the collider size.
        m_iImgSize = new Vector2(m_Collider.size.x * 0.4f, m_Collider.size.y * 0.4f);
        if(m_CollectRewardSubObject != null && TopBarMainRoot.MonoRef != null)
        {
            m_CollectRewardSubObject.SetFlyCoinTargetTf(TopBarMainRoot.MonoRef.GetCoinSymbolTransform());
        }
        if(PlayerPrefs.HasKey("CRM_Treasure_x"))
        {
            // Restores the world position that OnDestroy saved. Only the x key is checked for
            // presence.
            Vector2 _vPos = new Vector2(PlayerPrefs.GetFloat("CRM_Treasure_x"), PlayerPrefs.GetFloat("CRM_Treasure_y"));
            gameObject.transform.position = _vPos;
        }
    }

    private void OnEnable()
    {
        // Clears the click lock, because deactivating the object stops the DelayTime coroutine
        // before it can reset the lock.
        isConnection = false;
    }

    /// <summary>
    /// 移動圖片位置
    /// </summary>
    void Update()
    {
        if (!m_bIsMove) return;
        m_vMovePos = (Vector2)Input.mousePosition;

        // Clamping happens in screen pixels. For example, with a width of 800 and a margin of 40,
        // x 790 becomes 760 and x 20 becomes 40.
        if (m_vMovePos.x + m_iImgSize.x > m_PlatformSize.x)
        {
            m_vMovePos.x = m_PlatformSize.x - m_iImgSize.x;
        }
        else if (m_vMovePos.x - m_iImgSize.x <= 0)
        {
            m_vMovePos.x = m_iImgSize.x;
        }

        if (m_vMovePos.y + m_iImgSize.y > m_PlatformSize.y)
        {
            m_vMovePos.y = m_PlatformSize.y - m_iImgSize.y;
        }
        else if (m_vMovePos.y - m_iImgSize.y <= 0)
        {
            m_vMovePos.y = m_iImgSize.y;
        }

        m_vMovePos = (Vector2)Camera.main.ScreenToWorldPoint(m_vMovePos);

        // A lerp factor of 1 returns the target, so the button snaps to the pointer.
        gameObject.transform.position = Vector2.Lerp(gameObject.transform.position, m_vMovePos, 1f);
    }
    /// <summary>
    /// 點擊事件 執行UI
    /// </summary>
    void OnClick()
    {
        if (isConnection) return;
        if(m_CollectRewardSubObject != null)
        {
            m_CollectRewardSubObject.SendCollectReward();
        }
        gameObject.transform.localScale = (new Vector2(0.8f, 0.8f));
        gameObject.transform.DOScale(1, 0.2f);
        isConnection = true;
        StartCoroutine("DelayTime");
        if (OnTreatureClick != null)
        {
            OnTreatureClick();
        }
    }

    IEnumerator DelayTime()
    {
        yield return new WaitForSeconds(0.5f);
        isConnection = false;
    }

    /// <summary>
    /// 延遲0.2秒可進行拖曳 按壓事件
    /// </summary>
    void OnPress(bool isDown)
    {
        // Cancels any pending drag start, so a release within 0.2 s never begins a drag.
        StopCoroutine("DelayDown");
        if (isDown)
        {
            StartCoroutine("DelayDown");
        }
        else
        {
            m_bIsMove = false;
        }
    }

    IEnumerator DelayDown()
    {
        yield return new WaitForSeconds(0.2f);
        // The screen size is read when each drag starts, so a size change between drags is picked
        // up.
        m_PlatformSize = new Vector2(Screen.width, Screen.height);
        m_bIsMove = true;
    }

    void OnDestroy()
    {
        PlayerPrefs.SetFloat("CRM_Treasure_x", gameObject.transform.position.x);
        PlayerPrefs.SetFloat("CRM_Treasure_y", gameObject.transform.position.y);
    }
}
