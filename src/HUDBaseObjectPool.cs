/*
 * Pools instances of one HUD prefab under a UIGrid that stacks them vertically. Init stores the
 * prefab, anchors this object to the right side of the screen at an offset chosen by the prefab's
 * name, and sets up the grid. Init must run first, because the anchor offset and instance creation
 * both read m_CloneGobj. UseGobj hands out a queued instance, creating one only when the queue is
 * empty. RecoverGobj puts an instance back in the queue.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 類別:HUDBaseObjectPool
/// 描述:簡單實作Objectpool.用來當作HUD的池子(Hp,州市介紹,語音設定文字,評論,頭像按鈕,之類的)
/// </summary>
[RequireComponent(typeof(UIGrid))]
public class HUDBaseObjectPool : MonoBehaviour
{
    private UIGrid _UIGrid;
    private GameObject m_CloneGobj; //複製的源起物件.
    /// <summary>
    /// Holds idle instances. It grows only when UseGobj finds it empty and is never trimmed.
    /// </summary>
    private Queue<GameObject> m_HUDBaseGObjPoolQue = new Queue<GameObject>();

    public void Init(GameObject _CloneGobj)
    {
        m_CloneGobj = _CloneGobj;
        InitNUIAnchor();
        InitNUIGrid();
    }


    #region NUIAnchor的初始化
    /// <summary>
    /// 初始化NUIAnchor
    /// </summary>
    public void InitNUIAnchor()
    {
        UIAnchor _UIAnchor = this.GetComponent<UIAnchor>();
        if (_UIAnchor == null)
        {
            _UIAnchor = this.gameObject.AddComponent<UIAnchor>();
        }
        _UIAnchor.side = UIAnchor.Side.Right;
        _UIAnchor.uiCamera = UICamera.mainCamera;
        // Enum.Parse throws if the prefab name is not a HUD_MSG_GOBJ_NAME member, so prefab names
        // must equal enum names.
        _UIAnchor.pixelOffset = CustomerSetPos((HUDManager.HUD_MSG_GOBJ_NAME)System.Enum.Parse(typeof(HUDManager.HUD_MSG_GOBJ_NAME), m_CloneGobj.name));
        _UIAnchor.enabled = true;
    }

    /// <summary>
    /// Picks a base offset per HUD kind and scales it to the screen. In portrait, both axes scale
    /// by Screen.width/900, and outside pad scale 250 is first added to y. Example:
    /// LOBBY_ACHIEVEMENT_HUD (-350,-200) on a portrait screen 1080 wide, not pad, gives scale 1.2
    /// and (-420, 60).
    /// </summary>
    private Vector2 CustomerSetPos(HUDManager.HUD_MSG_GOBJ_NAME _HUDName)
    {
        Vector2 _v2Pov = Vector2.zero;
        switch (_HUDName)
        {
            case HUDManager.HUD_MSG_GOBJ_NAME.LOBBY_ACHIEVEMENT_HUD:
                _v2Pov = new Vector2(-350, -200);
                break;

            case HUDManager.HUD_MSG_GOBJ_NAME.MACHINE_ACHIEVEMENT_HUD:
                _v2Pov = new Vector2(-350, 250);
                break;
            case HUDManager.HUD_MSG_GOBJ_NAME.LEAGUE_NOTIFY_HUD:
            case HUDManager.HUD_MSG_GOBJ_NAME.PK_TOUR_FREEPASS:
                _v2Pov = new Vector2(-230, 230);
                break;
            case HUDManager.HUD_MSG_GOBJ_NAME.JP_WINNER_HUD:
            case HUDManager.HUD_MSG_GOBJ_NAME.ARENA_RESULT_HUD:
            case HUDManager.HUD_MSG_GOBJ_NAME.ARENA_WINNER_HUD:
                _v2Pov = new Vector2(-225, 250);
                break;
            case HUDManager.HUD_MSG_GOBJ_NAME.LEAGUE_WINNER_HUD:
                _v2Pov = new Vector2(-180, 250);
                break;
            case HUDManager.HUD_MSG_GOBJ_NAME.OceanLeague_NOTIFY_HUD:
                _v2Pov = new Vector2(-225, 230);
                break;
            case HUDManager.HUD_MSG_GOBJ_NAME.OceanLeague_WINNER_HUD:
                _v2Pov = new Vector2(-255, 250);
                break;
            default:
                _v2Pov = new Vector2(-220, 230);
                break;
        }
        if (ScreenCtrl.Instance.IsScreenPortrait)
        {
            float ScaleWidth = (Screen.width / 900f);
            if (BaseFunc.IsPadScale)
            {
                _v2Pov = new Vector2(_v2Pov.x * ScaleWidth, _v2Pov.y * ScaleWidth);
            }
            else
            {
                _v2Pov = new Vector2(_v2Pov.x * ScaleWidth, (_v2Pov.y + 250) * ScaleWidth);
            }
        }
        else
        {
            Vector2 _v2Temp = BaseFunc.Get1600x900ScaleToCurrentScreenScale();
            // Scales both axes by the larger of the two factors so the offset keeps its aspect.
            float _fResult = Mathf.Max(_v2Temp.x, _v2Temp.y);
            _v2Pov = new Vector2(_v2Pov.x * _fResult, _v2Pov.y * _fResult);
        }



        return _v2Pov;
    }
    #endregion

    #region NUIGrid的初始化
    /// <summary>
    /// 初始化NUIGrid
    /// </summary>
    private void InitNUIGrid()
    {
        _UIGrid = this.GetComponent<UIGrid>();
        _UIGrid.arrangement = UIGrid.Arrangement.Vertical;
        _UIGrid.cellWidth = 0;
        // Rows are 150 units apart before the shared scale factor is applied.
        _UIGrid.cellHeight = 150 * BaseFunc.s_f1920x1080ScaleSize;
        _UIGrid.pivot = UIWidget.Pivot.Bottom;
        _UIGrid.animateSmoothly = true;
        // Inactive (closed) HUDs take no grid slot, so the remaining ones close the gap.
        _UIGrid.hideInactive = true;
        _UIGrid.m_isUsingInAchievement = true;
    }
    #endregion
    /// <summary>
    /// 創造第1個HUD的GameObject
    /// </summary>
    private void CreatHUDBaseGObj()
    {
        GameObject _GameObject = Instantiate(m_CloneGobj, Vector3.zero, Quaternion.identity);
        _GameObject.transform.SetParent(this.transform);
        // Uses the same uniform scale that sets the grid cell height, so the spacing matches the
        // banner size.
        _GameObject.transform.localScale = new Vector3(BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize, BaseFunc.s_f1920x1080ScaleSize);
        // Removes the "(Clone)" suffix so name checks in HUDBase.InitHUD and the Enum.Parse above
        // can match.
        _GameObject.name = _GameObject.name.Replace("(Clone)", string.Empty); //拿掉CloneString
        m_HUDBaseGObjPoolQue.Enqueue(_GameObject);
    }

    #region USE。
    /// <summary>
    /// 供使用者取用的函式
    /// </summary>
    /// <returns></returns>
    public HUDBase UseGobj()
    {
        // A new instance is made only on demand, so the pool size equals the most HUDs ever out at
        // once.
        if (m_HUDBaseGObjPoolQue.Count <= 0)   //如果ObjectPool的佇列裡面沒有Object,則創造一個
        {
            CreatHUDBaseGObj();
        }
        HUDBase _HUDBase = m_HUDBaseGObjPoolQue.Dequeue().GetComponent<HUDBase>();
        // Detaching and reattaching makes this instance the last child, so the grid places it
        // after the HUDs already showing.
        _HUDBase.transform.SetParent(null);
        _HUDBase.transform.SetParent(this.transform);
        // Re-enables the grid, setting it up first if it was never set up.
        ActiveNUIGrid();
        return _HUDBase;
    }

    /// <summary>
    /// 回收
    /// </summary>
    /// <param name="_HUDBase"></param>
    public void RecoverGobj(HUDBase _HUDBase)
    {
        // Resets the position only and leaves the active state alone. Hiding is done by
        // HUDBase.CloseHUD.
        _HUDBase.transform.localPosition = Vector3.zero;
        m_HUDBaseGObjPoolQue.Enqueue(_HUDBase.gameObject);
    }

    #endregion

    #region 實作

    /// <summary>
    /// 啟動NUIGrid
    /// </summary>
    private void ActiveNUIGrid()
    {
        if (_UIGrid == null)
        {
            InitNUIGrid();
        }
        _UIGrid.enabled = true;
    }
    #endregion
}
