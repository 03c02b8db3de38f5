/*
 * Holds one scene-wide handler that owns four seat slots of user info and player UI controllers,
 * and answers position queries by seat index. Awake publishes the instance. Start numbers each
 * seat, rotates the gear on seats 2 and 3, and finds the UI and main cameras. After the game is
 * entered, InitAfterEnterGame caches each seat's effect position and seat position, offset by the
 * canvas camera's x and y. GetPlayerUIPos and GetPlayerEffectUIPos return those cached values.
 * Pull-back positions add a fixed offset to a seat's effect position, and that offset is mirrored
 * for flipped seats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
namespace JallaNia
{
    public class MainGameHandler : MonoBehaviour
    {

        /// <summary>
        /// Set by the first Awake and cleared by OnDestroy.
        /// </summary>
        public static MainGameHandler Instance;
        private Camera m_MainCamera;
        private Camera m_UICamera;

        [SerializeField]
        private UserInfoHandler[] m_UserInfoHandler = new UserInfoHandler[4];
        [SerializeField]
        private PlayerUICtrl[] m_PlayerUICtrl = new PlayerUICtrl[4];
        /// <summary>
        /// Filled per seat by InitAfterEnterGame and left at zero until then.
        /// </summary>
        private Vector3[] m_fPlayerEffectPosUILayer = new Vector3[4];
        private Vector3[] m_fPlayerPosUILayer = new Vector3[4];

        /// <summary>
        /// Offsets from a seat's effect position, indexed by pull-back ID. Slot 0 also serves
        /// GetOtherPullBackPos, and an ID above 3 throws.
        /// </summary>
        private Vector3[] m_DefaultPullBackPositin = new Vector3[] { new Vector3(0.0f, -44.325f), new Vector3(-57.327f, -13.593f), new Vector3(69.738f, 17.139f), new Vector3(0.0f, 47.871f) };
        private List<List<Vector3>> m_PullBackPosList = new List<List<Vector3>>();

        public event Action OpenFishScreenction;

        void Awake()
        {
            //公開自己
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Debug.LogError("MainGameHandler has more than one file");
            }
        }

        void Start()
        {
            for (int i = 0; i < m_UserInfoHandler.Length; i++)
            {
                // The seat index is passed on to each handler, which also uses it to set up that
                // seat's weapon items.
                m_UserInfoHandler[i].SetPlayerIndex(i);
            }

            //Rotate gear only at flipped side
            if (m_UserInfoHandler.Length > 2)
            {
                m_UserInfoHandler[2].RotateGear();
                m_UserInfoHandler[3].RotateGear();
            }

            //取得UICamera
            if (m_UICamera == null)
            {
                // Needs an object tagged CanvasCamera that carries a Camera component in the
                // scene.
                m_UICamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }

            for (int i = 0; i < 3; i++)
            {
                m_PullBackPosList.Add(new List<Vector3>());
            }

            //取得是主要Camera
            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }
        }

        void OnDestroy()
        {
            Instance = null;
        }

        public void OpenFishScreen()
        {
            // With no subscriber the event is null, so the check lets the call do nothing.
            if (OpenFishScreenction != null)
            {
                OpenFishScreenction();
            }
        }

        public void InitAfterEnterGame()
        {
            for (int i = 0; i < m_UserInfoHandler.Length; i++)
            {
                //呼叫UserInfoHandler初始化
                if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() == i && m_UserInfoHandler[i] != null)
                {
                    m_UserInfoHandler[i].InitAfterEnterGame();
                }
                //呼叫UserInfoHandler初始化結束
                //取得特效位置
                Vector3 tEffectPos = m_UserInfoHandler[i].GetEffectPos().transform.position;
                //取得CanvasCamera的位置
                Vector3 camPos = GameObject.FindGameObjectWithTag("CanvasCamera").transform.position;
                //加上camPos的xy
                tEffectPos.x += camPos.x;
                // For example, an effect at (10, 5, 3) with the canvas camera at (100, 200, -50)
                // is cached as (110, 205, 0).
                tEffectPos.y += camPos.y;
                //將z歸零
                tEffectPos.z = 0;
                m_fPlayerEffectPosUILayer[i] = tEffectPos;
                // The same variable is reused for the seat object's own position, which is offset
                // the same way.
                tEffectPos = m_UserInfoHandler[i].gameObject.transform.position;
                tEffectPos.x += camPos.x;
                tEffectPos.y += camPos.y;
                tEffectPos.z = 0;
                m_fPlayerPosUILayer[i] = tEffectPos;
            }
        }

        public Vector3 GetEffectPos(int iSeatID)
        {
            Vector3 tEffectPos = new Vector3();
            // If the seat has no effect object, this zero is returned after the warning.
            tEffectPos = Vector3.zero;
            GameObject tempEffectPos = m_UserInfoHandler[iSeatID].GetEffectPos();
            if (tempEffectPos != null)
            {
                tEffectPos = tempEffectPos.transform.position;
            }
            else
            {
                Debug.LogWarning("Get Effect position fail!");
            }
            return tEffectPos;
        }

        public Vector3 GetFishPullbackPos(int iSeatID, int PullBackPosID, bool IsTop = false)
        {
            // IsTop negates the slot's x and y before it is added. For example, slot 1 (-57.327,
            // -13.593) becomes (57.327, 13.593).
            var v = IsTop ? GetFlipPosWorld(m_DefaultPullBackPositin[PullBackPosID]) : m_DefaultPullBackPositin[PullBackPosID];
            return GetEffectPos(iSeatID) + v;
        }

        public Vector3 GetOtherPullBackPos(int iSeatID, bool IsMoney = false, bool IsTop = false)
        {
            // The money case shifts the result by 88.5 on y.
            var ParentPos = IsMoney ? new Vector3(0.0f, 88.5f, 0.0f) : Vector3.zero;
            Vector3 v;
            // Seats above 1 use mirrored slot 0 and add the money shift unless IsTop. Seats 0 and
            // 1 use slot 0 as it is and subtract the shift only when IsTop. For example, seat 2
            // with money and not top gives (0, 44.325) + (0, 88.5) = (0, 132.825) from the effect
            // position.
            if (iSeatID > 1)
            {
                v = GetFlipPosWorld(m_DefaultPullBackPositin[0]);
                v = IsTop ? v : v + ParentPos;
            }
            else
            {
                v = m_DefaultPullBackPositin[0];
                v = IsTop ? v - ParentPos : v;
            }
            return GetEffectPos(iSeatID) + v;
        }

        public Vector3 GetPlayerUIPos(int iSeatID)
        {
            // Returns the value cached by InitAfterEnterGame, or zero if that has not run yet. A
            // seat above 3 throws.
            return m_fPlayerPosUILayer[iSeatID];
        }

        public Vector3 GetPlayerEffectUIPos(int iSeatID)
        {
            return m_fPlayerEffectPosUILayer[iSeatID];
        }

        public Vector3 GetWeaponPos(int iSeatID)
        {
            // A seat index at or past the array length logs a warning and gives zero.
            if (iSeatID < m_UserInfoHandler.Length)
            {
                return m_UserInfoHandler[iSeatID].transform.position;
            }
            Debug.LogWarning("Get Weapon position fail!");
            return Vector3.zero;
        }

        public Vector3 GetPlayerPos(int iSeatID)
        {
            if (m_UserInfoHandler.Length > iSeatID)
            {
                return m_UserInfoHandler[iSeatID].transform.position;
            }
            else
            {
                Debug.LogError("GetPlayerPos fail");
                return Vector3.zero;
            }
        }

        /*UI座標轉換成世界座標*/
        public Vector3 UIToWorld(Vector3 Pos)
        {
            // Passes the UI camera first and the main camera last, and WorldToUI swaps their
            // order.
            return UnityExtensionMethods.TransPosition(m_UICamera, Pos, m_MainCamera);
        }

        /*世界座標轉換成UI座標*/
        public Vector3 WorldToUI(Vector3 Pos)
        {
            return UnityExtensionMethods.TransPosition(m_MainCamera, Pos, m_UICamera);
        }

        public Vector3 GetFlipPosWorld(Vector3 Pos)
        {
            // Negates x and y and keeps z, so (3, -2, 5) becomes (-3, 2, 5).
            return new Vector3(-Pos.x, -Pos.y, Pos.z);
        }

        public Vector3 GetFlipPosUI(Vector3 Pos)
        {
            // Shifts x and y by 20000 before negating them, so (20010, 20005, 0) becomes (-10, -5,
            // 0).
            Pos -= new Vector3(2 * 10000.0f, 2 * 10000.0f, 0.0f);
            return new Vector3(-Pos.x, -Pos.y, Pos.z);
        }

        public UserInfoHandler[] GetUserInfoHandler()
        {
            // Returns the field's own array, so callers share it with this handler.
            return m_UserInfoHandler;
        }

        public UserInfoHandler GetUserInfoHandler(int iSeatID)
        {
            // Past the array length the method gives null, so callers have to check the result.
            if (m_UserInfoHandler.Length > iSeatID)
            {
                return m_UserInfoHandler[iSeatID];
            }
            else
            {
                Debug.LogError("GetUserInfoHandler fail");
                return null;
            }
        }

        public PlayerUICtrl[] GetPlayerUICtrl()
        {
            return m_PlayerUICtrl;
        }

        public PlayerUICtrl GetPlayerUICtrl(int iSeatID)
        {
            if (m_PlayerUICtrl.Length > iSeatID)
            {
                return m_PlayerUICtrl[iSeatID];
            }
            else
            {
                Debug.LogError("GetPlayerUICtrl fail");
                return null;
            }
        }
        private IEnumerator SetJoinTableTimer()
        {
            int count = 0;

            // Waits twelve times for five seconds each, logging the elapsed 5, 10, and so on up to
            // 60 seconds.
            while (!(count >= 12))
            {
                count++;
                yield return new WaitForSeconds(5);
                Debug.LogError("waiting for join table: " + 5 * count + " sec");
            }
        }
        private IEnumerator SetUpdateTableTimer()
        {
            int count = 0;
            while (!(count >= 12))
            {
                count++;
                yield return new WaitForSeconds(5);
                Debug.LogError("waiting for update table: " + 5 * count + "sec");
            }
        }
    }
}
