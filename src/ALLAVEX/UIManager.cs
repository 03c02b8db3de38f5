/*
 * Stacks NGUI windows in three layers (normal, pop-up, system), each with its own list of
 * UIManagerData records and a running depth counter that each new window is placed above.
 * AdjustPaneDepth opens a window. OpenHideUI first tries to revive a hidden WaitThisWindow or
 * MoveThisWindow window; otherwise a prefab is loaded by enum name or taken as given,
 * instantiated, given an optional input-blocking backdrop, shifted in depth and recorded.
 * OnCloseUI finds the record's layer and lowers that counter if the window was on top. A coroutine
 * then hides or destroys the window and reactivates the next backdrop down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Member names double as Resources paths: AdjustPaneDepth loads the prefab named
        /// TargetList.ToString(), so renaming a member changes which asset is loaded. None means
        /// the prefab is passed in by the caller instead.
        /// </summary>
        public enum UIList
        {
            None,
            FlagWindow,
            FriendUIBasic,
            RankingUI_Ver2,
            VipClub,
            ToolPanel_NEW,
            MailBox,
            PurchaseUI,
            ChatRoomWindow,
            PlayerInfo,
            TicketDoubleUpMsg,
            ContestRank,
            ContestPlayer,
            ContestDetail,
            ContestDescription,

            //賽車2.0
            SlotsRaceWaitNextRace,
            BeStartBoard,
            ChooseBoard,
            WinnerBoard,

            SlotsRaceScoreMsg,

            WebWindow_Msg,

            TreasureGame,

            FishHunterRaceRankAwardMsg,
            TigerSharkBetUI,

            //2016/02/22 成就系統新增 
            FH_LeaderBoard, 

            //2016/02/18 20160218版本調整 
            VpObtainedUP_Msg, 
            RotaryWheelMsg,
            VIP_UP_Msg,
            MONA_StringMsg,
            WebNormalRewardMsg,
            DailyContestAwardMsg,
            WeeklyContestAwardMsg,
            TycoonRankAwardMsg,
            RankAwardMsg,

            /* 雲端提示訊息 */
            TextMsg,
            //2015/12/07 新增 社群領獎訊息
            ReceiveSocialGiftMsg,
            //小鎮_20151208_ADD
            BindRewardMsg,
            //下載檔案
            DownloadMsg,
            //2016/01/06 新增 瘋狂搶購
            FlashSale,      
            FH_NotificationWindow,
            FH_NoticeBoard,
            JackpotWinners,

            //2016/04/21
            NewsMsg,
            ArenaGameFinWindow,
            ArenaGiveUpWindow,

            ShouldUpdateAppMsg,
            CouldUpdateAppMsg,

            Disconnet,
            CheckDeleteAssetBundleMsg,
            NetworkErrorHint,
            GameLoadingPage,

            /// <summary>
            /// Numbering restarts at 500 here, so the members below are 501 and up. AdjustPaneDepth
            /// adds windows to m_CheckSpinList only when TargetList &gt; CheckStopSpin, which
            /// covers them but not CheckStopSpin itself. Members inserted above this line get
            /// values under 500 and are not tracked.
            /// </summary>
            CheckStopSpin = 500,
            LV_UP_Msg,

            NewSlotMachine,
            HintFBLoginMsg,
            RateCommentMsg,
        };

        //用來儲存UI是那種類型
        [SerializeField]
        private DynamicList<UIManagerData> m_NormalList = new DynamicList<UIManagerData>();
        [SerializeField]
        private DynamicList<UIManagerData> m_PopUPList = new DynamicList<UIManagerData>();
        [SerializeField]
        private DynamicList<UIManagerData> m_SystemList = new DynamicList<UIManagerData>();
        //用來暫時存轉動赤轱輪的視窗，如果有則不會轉，沒有則會轉
        public DynamicList<GameObject> m_CheckSpinList = new DynamicList<GameObject>();

        /// <summary>
        /// Backing field for Instance, set lazily on first access rather than by a component placed
        /// in the scene.
        /// </summary>
        private static UIManager instance = null;
        /// <summary>
        /// First access creates a new GameObject with this component and keeps it across scene
        /// loads. It does not call OnInit, so the roots and mask atlas stay null until OnInit runs.
        /// </summary>
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    //自動掛一個UIMananger
                    instance = new GameObject("UIManager").AddComponent<UIManager>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
        //抓出根層及3個主要深度的UI
        public UICamera m_UIRootCamera;
        /// <summary>
        /// Roots created by OnInit under the UICamera's object; windows opened without an explicit
        /// parent are instantiated under the root for their layer.
        /// </summary>
        private GameObject m_UINormalWindowRoot;
        private GameObject m_UIPopUpWindowRoot;
        private GameObject m_UISystemWindowRoot;
        //產生順序的深度
        private int DefaultDepth = 3000;//固定值3000，讓圖最上層
        //UI深度
        private int m_NormalDepth = 1;
        private int m_PopUpDepth = 500;
        private int m_SystemDepth = 1500;
        //遮罩材質球
        private UIAtlas m_MaskAtlas;
        private void Start()
        {
        }
        //第一次開啟初始化
        public void OnInit()
        {
            // m_UIRootCamera doubles as the initialized flag: UIManagerTool calls OnInit only
            // while it is null. Calling OnInit again elsewhere would build a second set of roots
            // and clear the three lists.
            m_UIRootCamera = FindObjectOfType(typeof(UICamera)) as UICamera;
            OnCreatRoot(m_UIRootCamera.gameObject);

            // The atlas supplies the sprite for WithBg backdrops in AddColliderBgToTarget.
            m_MaskAtlas = (Resources.Load("00Loading_Atlas") as GameObject).GetComponent<UIAtlas>();
        }
        /// <summary>
        /// 建立根
        /// </summary>
        /// <param name="UIRootparent"></param>
        private void OnCreatRoot(GameObject UIRootparent)
        {
            //依序建立所有根
            m_UINormalWindowRoot = CreatRoot(UIRootparent, m_UINormalWindowRoot, "UINormalRoot",m_NormalList);
            m_UIPopUpWindowRoot = CreatRoot(UIRootparent, m_UIPopUpWindowRoot, "UIPopUpRoot", m_PopUPList);
            m_UISystemWindowRoot = CreatRoot(UIRootparent, m_UISystemWindowRoot, "UISystemRoot", m_SystemList);

            //初始化3個層的深度
            m_NormalDepth = 1;
            m_PopUpDepth = 500;
            m_SystemDepth = 1500;
            //初始化3個層的深度
            m_NormalDepth = GetDefaultDepth(m_NormalDepth);
            m_PopUpDepth = GetDefaultDepth(m_PopUpDepth);
            m_SystemDepth = GetDefaultDepth(m_SystemDepth);
        }
        //建CreatRoot
        private GameObject CreatRoot(GameObject UIRootparent, GameObject UIRoot,string RootName, DynamicList<UIManagerData> DataList)
        {
            //建立
            UIRoot = new GameObject(RootName);
            // The UIRoot argument is overwritten by the new object, so the value the caller passes
            // is ignored and the caller must store the returned object. Clearing DataList below
            // drops records of windows made before this root existed.
            UIRoot.transform.parent = UIRootparent.transform;
            UIRoot.transform.localPosition = UnityEngine.Vector3.zero;
            UIRoot.transform.localScale = UnityEngine.Vector3.one;
            //放置UI管理腳本
            UIRoot.AddComponent<ScreenControl>();
            //初始化
            DataList.Clear();

            return UIRoot;
        }
        //讓層永遠比固定值高
        private int GetDefaultDepth(int Depth)
        {
            // Adds the 3000 base to a layer's starting value, so OnCreatRoot turns 1, 500 and 1500
            // into 3001, 3500 and 4500. The lower clamp bound is Depth itself, so if the sum
            // wrapped past int.MaxValue to a negative number the result falls back to Depth.
            return Mathf.Clamp(DefaultDepth + Depth, Depth, int.MaxValue);
        }

        #region 1.選擇甚麼視窗2.選擇甚麼層3.是否存入UIRoot清單4.選擇是否為父親建立5.選擇碰撞器種類6.選擇關閉方法7.選擇進來的時候要不要關閉自己(0:不需要,1:即時關閉 未實行,2:等待下個視窗完成)
        /// <summary>
        /// 將場景設定為相對於攝影機的相同比例
        /// </summary>
        /// <param name="LayerType">呼叫的Layer列的種類</param>
        /// <param name="ShowUI">要開啟的視窗</param>
        /// <param name="AddList">要不要加入這 Layer管理列</param>
        /// <param name="goParent">自己要建立給誰當爸爸</param>
        /// <param name="ColliderType">碰撞器的種類</param>
        /// <param name="CloseType">要不要關閉自己的視窗</param>
        /// <param name="TweenType">要播甚麼Tween</param>
        /// <param name="PrefabUI">父視窗為空時，可直接打PrefabUI當UI使用時又不適合直接連結，所以我們提供PrfabUI，讓非空的的方式開啟</param>
        /// <returns></returns>
        public GameObject AdjustPaneDepth(UIList TargetList, UILayerType LayerType, bool AddList, GameObject goParent, UIColliderType ColliderType, UICloseType CloseType, UIOtherType OtherWindowType, UITweenType TweenType, GameObject PrefabUI)
        {
            //宣告建立根層位置
            GameObject UIRootparent = null;
            // Picks the layer root and record list; for an unknown layer both stay null after the
            // error is logged. goParent, when given, only changes where the window is parented;
            // its depth and record still come from this layer.
            DynamicList<UIManagerData> DataList = null;
            //判斷是要打開甚麼層
            if (LayerType == UILayerType.Normal)
            {
                UIRootparent = m_UINormalWindowRoot;
                DataList = m_NormalList;
            }
            else if (LayerType == UILayerType.PopUp)
            {
                UIRootparent = m_UIPopUpWindowRoot;
                DataList = m_PopUPList;
            }
            else if (LayerType == UILayerType.System)
            {
                UIRootparent = m_UISystemWindowRoot;
                DataList = m_SystemList;
            }
            else
            {
                Debug.LogError("UIManager Error:Dont Have LayerType" + LayerType);
            }
            //先判別在我要開此視窗前先判斷視窗要不要加入清單，再判斷何時的視窗其清單最後一個為這個視窗，再將這視窗打開
            GameObject go = OpenHideUI(TargetList, LayerType, ColliderType, CloseType,TweenType,DataList,PrefabUI);
            // A revived window is returned as is and is added to m_CheckSpinList only if not
            // already there. A newly built window below is added without that check.
            if (go != null)
            {
                if (TargetList > UIList.CheckStopSpin && m_CheckSpinList.Find(m_GO => m_GO == go) == null)
                {
                    m_CheckSpinList.Add(go);
                }
                return go;
            }

            //宣告是放置視窗變數
            GameObject UIShowPane = null;
            //宣告讀取視窗變數
            GameObject LoadPrefabUI = null;
            //判斷哪個要播放
            if (TargetList == UIList.None)
            {
                // With None the caller's object is instantiated as the prefab, which is how
                // UIManagerTool.OnAddUI opens arbitrary objects.
                LoadPrefabUI = PrefabUI;
            }
            else
            {
                LoadPrefabUI = Resources.Load(TargetList.ToString()) as GameObject;
            }
           
            //判斷讀取是否有值
            if (LoadPrefabUI != null)
            {
                //父親為空則歸於一般層，不為空則歸於父層
                if (goParent == null)
                {
                    UIShowPane = AddChild(UIRootparent, LoadPrefabUI);
                }
                else
                {
                    UIShowPane = AddChild(goParent, LoadPrefabUI);
                }
            }
            else
            {
                Debug.LogError("Error:" + TargetList.ToString());
            }

            //判斷是否有面版
            UIPanel mytargetUIPanel = UIShowPane.GetComponent<UIPanel>();
            if (mytargetUIPanel == null)
            {
                mytargetUIPanel = UIShowPane.AddComponent<UIPanel>();
            }
            //播放動畫
            PlayUIAnimation(UIShowPane, 0.2f, TweenType, true);
            //播放碰撞器
            GameObject colliderBg = AddColliderBg(UIShowPane, ColliderType);
            // Only the newest backdrop should take clicks. The last record holding a collider has
            // it switched off, but only if that record's window is active. If that record's window
            // is hidden, no earlier record is searched.
            if (ColliderType != UIColliderType.None)
            {
                if (DataList.Count > 0 && colliderBg != null)
                {
                    UIManagerData tempData = DataList.FindLast(tempCollider => tempCollider.m_UICollider != null);                    
                    if (tempData != null&&tempData.m_UIGameObject.activeSelf)
                    {
                        tempData.m_UICollider.SetActive(false);                        
                    }
                }
            }
            
            //暫時存放一個深度
            int MinDepth = 0;
            //暫存深度
            int MaxDepth = 0;
            //設定深度
            if (LayerType == UILayerType.Normal)
            {
                // MinDepth is the counter before the shift, and MaxDepth is one above the highest
                // panel after it. Example: with the Normal counter at 3001, panels at 0 and 2
                // become 3001 and 3003. MaxDepth and the new counter are then 3004, where the next
                // window starts.
                MinDepth = m_NormalDepth;
                MaxDepth = SetTargetPanelMaxDepth(UIShowPane, m_NormalDepth);
                m_NormalDepth = MaxDepth;
            }
            else if (LayerType == UILayerType.PopUp)
            {
                MinDepth = m_PopUpDepth;
                MaxDepth = SetTargetPanelMaxDepth(UIShowPane, m_PopUpDepth);
                m_PopUpDepth = MaxDepth;
            }
            else if (LayerType == UILayerType.System)
            {
                MinDepth = m_SystemDepth;
                MaxDepth = SetTargetPanelMaxDepth(UIShowPane, m_SystemDepth);
                m_SystemDepth = MaxDepth;
            }
            else
            {
                Debug.LogError("UIManager Error:Dont Have LayerType" + LayerType);
            }
            //執行是否要加入UIRoot 
            if (AddList == true)
            {
                // Only recorded windows can be found by OnCloseUI, revived by OpenHideUI, or have
                // their backdrop collider toggled. With AddList false the window still advances
                // the counter but is otherwise untracked.
                UIManagerData tempData = new UIManagerData();
                tempData.m_UIItemList = TargetList;
                tempData.m_UIGameObject = UIShowPane;
                tempData.m_iMinDepth = MinDepth;
                tempData.m_iMaxDepth = MaxDepth;
                tempData.m_CloseType = CloseType;
                tempData.m_UICollider = colliderBg;
                tempData.m_PrefabUI = PrefabUI;
                //暫存視窗
                DataList.Add(tempData);
            }

            if(TargetList>UIList.CheckStopSpin)
            {
                m_CheckSpinList.Add(UIShowPane);
            }


            return UIShowPane;
        }
        //先判別在我要開此視窗前先判斷視窗要不要加入清單，再判斷何時的視窗其清單最後一個為這個視窗，再將這視窗打開
        GameObject OpenHideUI(UIList TargetList, UILayerType LayerType, UIColliderType ColliderType, UICloseType CloseType, UITweenType TweenType, DynamicList<UIManagerData> DataList, GameObject PrefabUI)
        {
            //檢查UICloseType.WaitThisWindow、UICloseType.MoveThisWindow是不是唯一的
            if (CloseType == UICloseType.WaitThisWindow || CloseType == UICloseType.MoveThisWindow)
            {
                //大於等於清單 檢查是否之前關閉過 有關閉過再打開應能重複使用
                if (DataList.Count > 0)
                {
                    // Reuse only applies to WaitThisWindow and MoveThisWindow windows, since only
                    // those stay in the list after closing. DestroyThisWindow entries are removed
                    // on close, so they are never revived here. Windows opened from a prefab share
                    // the list value None, so they are revived only for their own prefab.
                    UIManagerData tempData = DataList.FindLast(TypeList => TypeList.m_UIItemList == TargetList && (TargetList != UIList.None || TypeList.m_PrefabUI == PrefabUI));
                    
                    //檢查其中是不是全部是停止狀態沒有，如果沒有則直接下去產生新的視窗，如果有則直接打開視窗(回覆),播放對應 UI 的動畫，並記錄當前 UI 的狀態為顯示狀態
                    if (tempData != null)
                    {
                        //視窗再顯示前先把碰撞器關掉
                        if(ColliderType!=UIColliderType.None)
                        {
                            // Scans from the newest record down and switches off the first active
                            // backdrop belonging to another window, so input goes to the revived
                            // window.
                            for (int i = DataList.Count - 1; i >= 0; i--)
                            {
                                if (DataList[i].m_UIGameObject == null)
                                {
                                    Debug.LogError("Dont Find GameObject:" + DataList[i].m_UIItemList);
                                }
                                if (DataList[i].m_UIGameObject.activeSelf && DataList[i].m_UICollider != null && DataList[i] != tempData)
                                {
                                    DataList[i].m_UICollider.SetActive(false);
                                    break;
                                }
                            }
                        }
                        //顯示前執行Tween方式
                        PlayUIAnimation(tempData.m_UIGameObject, 0.2f, TweenType, false);
                        //做顯示收回的動作
                        if (CloseType == UICloseType.WaitThisWindow)
                        {
                            tempData.m_UIGameObject.SetActive(true);
                        }
                        else if (CloseType == UICloseType.MoveThisWindow)
                        {
                            // MoveThisWindow windows are passed to TigerCtrl.MoveGameObject rather
                            // than toggled with SetActive, matching how CloseUI put them away.
                            TigerCtrl.MoveGameObject(tempData.m_UIGameObject, true);
                        }
                        //暫時存放一個深度
                        int MinDepth = 0;
                        //暫存深度
                        int MaxDepth = 0;
                        //設定深度
                        if (LayerType == UILayerType.Normal)
                        {
                            // The revived window is re-shifted from the current counter, not its
                            // old position. This works because CloseUI subtracted its old
                            // MinDepth, which returned its panels to their relative depths.
                            MinDepth = m_NormalDepth;
                            MaxDepth = SetTargetPanelMaxDepth(tempData.m_UIGameObject, m_NormalDepth);
                            m_NormalDepth = MaxDepth;
                        }
                        else if (LayerType == UILayerType.PopUp)
                        {
                            MinDepth = m_PopUpDepth;
                            MaxDepth = SetTargetPanelMaxDepth(tempData.m_UIGameObject, m_PopUpDepth);
                            m_PopUpDepth = MaxDepth;
                        }
                        else if (LayerType == UILayerType.System)
                        {
                            MinDepth = m_SystemDepth;
                            MaxDepth = SetTargetPanelMaxDepth(tempData.m_UIGameObject, m_SystemDepth);
                            m_SystemDepth = MaxDepth;
                        }
                        else
                        {
                            Debug.LogError("UIManager Error:Dont Have LayerType" + LayerType);
                        }
                        tempData.m_iMinDepth = MinDepth;
                        tempData.m_iMaxDepth = MaxDepth;
                        //先關閉再打開
                        DataList.Remove(tempData);
                        DataList.Add(tempData);
                        return tempData.m_UIGameObject;
                    }

                    // null tells AdjustPaneDepth to build a new window; any close type other than
                    // WaitThisWindow or MoveThisWindow always gets this result.
                    return null;
                }
            }
            return null;
        }

        #endregion
        /// <summary>
        /// 關閉並且播放動畫
        /// </summary>
        /// <param name="goTarget">被關閉的GameObject</param>
        /// <param name="TweenType">Tween的種類</param>
        /// <param name="InCallBack">回呼函式</param>
        public void OnCloseUI(GameObject goTarget, UITweenType TweenType, Action InCallBack)
        {
            //移除要被刪除視窗
            m_CheckSpinList.Remove(m_CheckSpinList.Find(m_GO => m_GO == goTarget));
            
            UIManagerData tempData = null;
            //4.雙重檢查確認是在哪一層
            tempData = m_NormalList.FindLast(Name => Name.m_UIGameObject == goTarget);
            if (tempData != null)
            {
                //放在此判斷MaxDepth 用來判斷關掉最上層的視窗需要調整深度
                if (tempData.m_iMaxDepth >= m_NormalDepth)
                {
                    m_NormalDepth = tempData.m_iMinDepth;
                }
                StartCoroutine(CloseUI(m_NormalList, tempData, TweenType, InCallBack));
                return;
            }
            //--------------------
            tempData = m_PopUPList.FindLast(Name => Name.m_UIGameObject == goTarget);
            if (tempData != null)
            {
                //放在此判斷MaxDepth 用來判斷關掉最上層的視窗需要調整深度
                if (tempData.m_iMaxDepth >= m_PopUpDepth)
                {
                    m_PopUpDepth = tempData.m_iMinDepth;
                }
                StartCoroutine(CloseUI(m_PopUPList, tempData, TweenType, InCallBack));
                return;
            }
            //--------------------
            tempData = m_SystemList.FindLast(Name => Name.m_UIGameObject == goTarget);
            if (tempData != null)
            {
                //放在此判斷MaxDepth 用來判斷關掉最上層的視窗需要調整深度
                if (tempData.m_iMaxDepth >= m_SystemDepth)
                {
                    m_SystemDepth = tempData.m_iMinDepth;
                }
                StartCoroutine(CloseUI(m_SystemList, tempData, TweenType, InCallBack));
                return;
            }
            //--------------------
            if (tempData == null)
            {
                //output null
                Debug.LogError("Dont Find GameObject:" + goTarget.name);
                return;
            }

        }
        IEnumerator CloseUI(DynamicList<UIManagerData> DataList, UIManagerData TempData, UITweenType TweenType, Action InCallBack)
        {
            // The Contains check skips the close if the record was already removed, for example by
            // an earlier DestroyThisWindow close of the same window. The backdrop scan and
            // callback below still run.
            if (DataList.Count > 0 && DataList.Contains(TempData))
            {
                if (TweenType != UITweenType.None)
                {
                    PlayUIAnimation(TempData.m_UIGameObject, 0.2f, TweenType, false);
                    // The wait matches the 0.2 second tween, so the window is hidden or destroyed
                    // only after it has shrunk.
                    yield return new WaitForSeconds(0.2f);
                }
                //判斷要被關閉的視窗為哪一種
                if (TempData.m_CloseType == UICloseType.DestroyThisWindow)
                {
                    // Only DestroyThisWindow removes the record. WaitThisWindow and MoveThisWindow
                    // records stay in the list so OpenHideUI can revive them, which also keeps
                    // OnCheckHaveUI true while they are hidden.
                    DataList.Remove(TempData);
                    Destroy(TempData.m_UIGameObject);
                }
                else if (TempData.m_CloseType == UICloseType.WaitThisWindow)
                {
                    // Subtracting the MinDepth that was added on open returns the panels to their
                    // relative depths, for example 3001 and 3003 back to 0 and 2. They are then
                    // ready to be shifted again from wherever the counter is at reopening.
                    TempData.m_UIGameObject.SetActive(false);
                    //讓消失的深度為負數再屬於視窗
                    SetTargetPanelMaxDepth(TempData.m_UIGameObject, -TempData.m_iMinDepth);
                }
                else if (TempData.m_CloseType == UICloseType.MoveThisWindow)
                {
                    TigerCtrl.MoveGameObject(TempData.m_UIGameObject, false);
                    //讓消失的深度為負數再屬於視窗
                    SetTargetPanelMaxDepth(TempData.m_UIGameObject, -TempData.m_iMinDepth);
                }
            }
            //判斷要將關閉的那個視窗前一個視窗打開
            if (DataList.Count > 0)
            {
                // Re-enables the backdrop of the newest record whose window is active and has a
                // collider, so the window now on top blocks input again.
                for(int i = DataList.Count - 1; i >= 0; i--)
                {
                    if(DataList[i].m_UIGameObject == null)
                    {
                        Debug.LogError("Dont Find GameObject:" + DataList[i].m_UIItemList);
                    }                    
                    if (DataList[i].m_UIGameObject.activeSelf && DataList[i].m_UICollider != null)
                    {                   
                        DataList[i].m_UICollider.SetActive(true);
                        break;
                    }
                }           
            }
            // The callback runs after the tween wait and the hide or destroy, so callers see the
            // final state. UIManagerTool's m_CloseAction, by contrast, fires right after the
            // coroutine starts.
            if (InCallBack != null)
            {
                InCallBack();
            }
        }

        #region 排層
        /// <summary>
        /// Returns each UIPanel under target, the root included, sorted by ascending depth, or null
        /// when there is none.
        /// </summary>
        private List<UIPanel> GetPanelChildren(GameObject target, bool includeInactive = false)
        {
            UIPanel[] childPans = target.transform.GetComponentsInChildren<UIPanel>(includeInactive);
            if (childPans.Length > 0)
            {
                List<UIPanel> AllChildPanel = new List<UIPanel>(childPans);
                AllChildPanel.Sort(delegate(UIPanel x, UIPanel y) { return x.depth - y.depth; });

                return AllChildPanel;
            }

            return null;
        }
        /// <summary>
        /// Renumbers the panels consecutively from depth in their current order and returns the
        /// next free value. Example: panels at 5, 2 and 9 with depth 100 become 2 to 100, 5 to 101
        /// and 9 to 102, and 103 is returned. With no panels, depth comes back unchanged.
        /// </summary>
        private int SetTargetPanelDepth(GameObject window, int depth)
        {
            List<UIPanel> AllChildPanel = GetPanelChildren(window, true);

            if (AllChildPanel != null)
            {
                int i;
                for (i = 0; i < AllChildPanel.Count; i++)
                {
                    AllChildPanel[i].depth = depth + i;
                }

                return depth = depth + i;
            }
            return depth;
        }
        /// <summary>
        /// 設定視窗的深度與丟回視窗自己位置
        /// </summary>
        /// <param name="window">要排的視窗</param>
        /// <param name="depth">先前視窗最大層</param>
        /// <returns></returns>
        private int SetTargetPanelMaxDepth(GameObject window, int depth)
        {
            // Unlike SetTargetPanelDepth, this keeps the gaps between panels by adding depth to
            // each one, inactive ones included, and returns one above the highest result. A
            // negative depth is how CloseUI undoes the shift.
            UIPanel[] childPans = window.transform.GetComponentsInChildren<UIPanel>(true);
            if (childPans.Length > 0)
            {
                int evenBP = 0;
                int i;
                for (i = 0; i < childPans.Length; i++)
                {
                    childPans[i].depth += depth;
                    if (childPans[i].depth > evenBP)
                    {
                        evenBP = childPans[i].depth;
                    }
                }
                // evenBP starts at 0, so if every shifted depth is zero or below the result is 1.
                // With no panels the input depth is returned and the layer counter does not move.
                return evenBP + 1;
            }
            return depth;
        }
        #endregion 

        #region 碰撞器相關
        /// <summary>
        /// Normal gives an invisible blocker and WithBg a tinted sprite. The returned object is
        /// what records keep as m_UICollider and what later SetActive calls toggle.
        /// </summary>
        private GameObject AddColliderBg(GameObject goTarget, UIColliderType ColliderType)
        {
            switch (ColliderType)
            {
                case UIColliderType.None:
                    return null;

                case UIColliderType.Normal:
                    return AddColliderBgToTarget(goTarget, true);

                case UIColliderType.WithBg:
                    return AddColliderBgToTarget(goTarget, false);

            }

            return null;
        }
        private GameObject AddColliderBgToTarget(GameObject goTarget, bool isTransparent)
        {
            // An existing DarkScreen child is removed so the window does not end up with two
            // backdrops.
            Transform targetChild = goTarget.transform.Find("DarkScreen");
            if (targetChild != null)
            {
                Destroy(targetChild.gameObject);
            }

            // The hierarchy is window, then BGCollider, then MaskCollider. OnHideBG deactivates
            // BGCollider, and while it is inactive, reactivating MaskCollider in CloseUI does not
            // bring the backdrop back.
            GameObject grandChildBg = NGUITools.AddChild(goTarget);
            grandChildBg.name = "BGCollider";
            UIWidget myWidget = null;

            if (!isTransparent)
            {
                // WithBg draws the sprite from the mask atlas loaded in OnInit; Normal uses a bare
                // UIWidget that blocks input without drawing a sprite.
                myWidget = NGUITools.AddSprite(grandChildBg, m_MaskAtlas, "F_loading_04");
            }
            else
            {
                myWidget = NGUITools.AddWidget<UIWidget>(grandChildBg);
            }

            myWidget.name = "MaskCollider";
            GameObject temp_go = myWidget.gameObject;
            // Stretching both axes to 1.5 times the stretch area makes the backdrop reach past the
            // edges. Depth -100 keeps it below the window's own widgets, and AddWidgetCollider
            // gives it a collider sized to the widget so clicks behind the window are caught.
            UIStretch tempStretch = temp_go.AddComponent<UIStretch>();
            tempStretch.style = UIStretch.Style.Both;
            tempStretch.relativeSize = new UnityEngine.Vector2(1.5f, 1.5f);
            myWidget.depth = -100;
            myWidget.alpha = 0.6f;
            NGUITools.AddWidgetCollider(temp_go.gameObject);
            return temp_go.gameObject;
        }
        #endregion

        #region 動畫相關
        private void PlayUIAnimation(GameObject goTarget, float duration, UITweenType TweenType, bool isForward)
        {
            // Only Pop is handled; any other TweenType leaves the window as it is.
            if (TweenType == UITweenType.Pop)
            {
                TweenScale tScale = goTarget.GetComponent<TweenScale>();
                // The first call sets the start scale and lets TweenScale.Begin attach a tween.
                // Later calls reuse that component and play it forward or in reverse.
                if (tScale == null)
                {
                    if (isForward)
                    {
                        goTarget.transform.localScale = Vector3.zero;
                        TweenScale.Begin(goTarget, duration, Vector3.one);
                    }
                    else
                    {
                        goTarget.transform.localScale = Vector3.one;
                        TweenScale.Begin(goTarget, duration, Vector3.zero);
                    }
                }
                else
                {
                    if (isForward)
                    {
                        tScale.PlayForward();
                    }
                    else
                    {
                        tScale.PlayReverse();
                    }
                }
            }
        }

        #endregion

        #region 複製Unity_NGUI 裡的函式可以版鎖更改清單，自己複製一份避免更改與其他方式衝突
        GameObject AddChild(GameObject parent, GameObject prefab)
        {
            // Instantiates the prefab and, when both copy and parent exist, parents the copy and
            // resets its local position, rotation and scale. With a null parent the copy stays at
            // the scene root with the prefab's transform.
            GameObject go = Instantiate(prefab) as GameObject;

            if (go != null && parent != null)
            {
                Transform t = go.transform;
                t.parent = parent.transform;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;
            }
            return go;
        }
        #endregion

        public bool OnCheckHaveUI
        {
            get
            {
                // Counts records, not visible windows. Hidden WaitThisWindow and MoveThisWindow
                // windows stay recorded, and windows opened with AddList false are never counted.
                return m_NormalList.Count > 0 || m_PopUPList.Count > 0 || m_SystemList.Count > 0;
            }
        }
    }

    //紀錄每個視窗的變數
    [Serializable]
    public class UIManagerData
    {
        //紀錄UI視窗
        public UIManager.UIList m_UIItemList;
        //抓出父親物件
        public GameObject m_UIGameObject;
        //最小深度
        public int m_iMinDepth;
        //最大深度
        public int m_iMaxDepth;
        //視窗要如何關閉，是否能讓他關閉
        public UICloseType m_CloseType;
        //保留視窗碰撞器
        public GameObject m_UICollider;
        //視窗的Prefab (清單值為None時)
        public GameObject m_PrefabUI;
    }

    //改名為UIManager 如果上版有用舊名字請用 Ctrl+h 直接轉換
    public class UIManagerTool : MonoBehaviour
    {
        public static UIManagerTool s_UIManageTool = new UIManagerTool();
        private UIManagerTool() { s_UIManageTool = this; }

        public System.Action m_OpenAction = null;
        public System.Action m_CloseAction = null;
        /// <summary>
        /// The defaults open a normal-layer window with a tinted backdrop that is destroyed on
        /// close and has no tween. The window is always recorded and parented to the layer root,
        /// and m_OpenAction fires once AdjustPaneDepth returns.
        /// </summary>
        public GameObject OnOpenUI(UIManager.UIList ShowUI, UILayerType LayerType = UILayerType.Normal, UIColliderType ColliderType = UIColliderType.WithBg, UICloseType CloseType = UICloseType.DestroyThisWindow, UIOtherType OtherType = UIOtherType.DoNothing, UITweenType TweenType = UITweenType.None, GameObject PrefabUI = null)
        {
            if (UIManager.Instance.m_UIRootCamera == null)
            {
                UIManager.Instance.OnInit();
            }
            GameObject result = UIManager.Instance.AdjustPaneDepth(ShowUI, LayerType, true, null, ColliderType, CloseType, OtherType, TweenType, PrefabUI);
            if (m_OpenAction != null)
            {
                m_OpenAction();
            }
            return result;
        }
        /// <summary>
        /// ShowUI is passed as the prefab with list value None, so a copy is instantiated rather
        /// than ShowUI itself being used. With InList false, OnCloseUI cannot find the copy later;
        /// unlike OnOpenUI, this does not invoke m_OpenAction.
        /// </summary>
        public GameObject OnAddUI(GameObject ShowUI, UILayerType LayerType, bool InList, GameObject Parent, UIColliderType ColliderType = UIColliderType.None, UICloseType CloseType = UICloseType.DestroyThisWindow, UIOtherType OtherType = UIOtherType.DoNothing, UITweenType TweenType = UITweenType.None)
        {
            if (UIManager.Instance.m_UIRootCamera == null)
            {
                UIManager.Instance.OnInit();
            }
            GameObject result = UIManager.Instance.AdjustPaneDepth(UIManager.UIList.None, LayerType, InList, Parent, ColliderType, CloseType, OtherType, TweenType, ShowUI);

            return result;
        }
        public void OnCloseUI(GameObject CloseUI, UITweenType TweenType = UITweenType.None, Action InCallBack = null)
        {
            // m_CloseAction fires as soon as the close coroutine starts, before the tween and the
            // hide or destroy have finished.
            UIManager.Instance.OnCloseUI(CloseUI, TweenType, InCallBack);
            if (m_CloseAction != null)
            {
                m_CloseAction();
            }
        }
        public bool CheckCanAutoSpin()
        {
            // Auto-spin is allowed only while m_CheckSpinList is empty, whether its entries came
            // from AdjustPaneDepth or from AddCheckAutoSpinList.
            if (UIManager.Instance.m_CheckSpinList.Count > 0)
            {
                return false;
            }
            return true;
        }
        public void AddCheckAutoSpinList(GameObject m_GO)
        {
            // No duplicate check is made. An entry added here stays until RemoveCheckAutoSpinList
            // or UIManager.OnCloseUI is called with the same object.
            UIManager.Instance.m_CheckSpinList.Add(m_GO);
        }
        public void RemoveCheckAutoSpinList(GameObject m_GO)
        {
            UIManager.Instance.m_CheckSpinList.Remove(m_GO);
        }
        public void OnHideBG(GameObject m_GO)
        {
            // Looks for the BGCollider child that AddColliderBgToTarget creates, so it applies
            // only to windows opened with a backdrop.
            m_GO.transform.Find("BGCollider").gameObject.SetActive(false);
        }
        /// <summary>
        /// 判別現在是否有UI開啟
        /// True 現在有視窗 False 現在沒有視窗
        /// </summary>
        /// <returns></returns>
        public bool isHaveUI()
        {
            return UIManager.Instance.OnCheckHaveUI;
        }
    }
}
