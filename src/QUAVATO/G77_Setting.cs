/*
 * Keeps game-specific settings in sync with two global events: it subscribes in Awake and
 * unsubscribes in OnDestroy. After each start-game request, it looks for key "7" inside the
 * "sg_map" object of the special game JSON. When present, the value goes to the jackpot ball as
 * its text value. CheckIsFastSpin mirrors the last fast-spin flag sent by SlotGDK.
 */
namespace QUAVATO
{
    using UnityEngine;

    /// <summary>
    /// 遊戲特有的設定訊息
    /// </summary>
    public class G77_Setting : MonoBehaviour
    {
        #region === Private Var ===        
        [SerializeField] private G77_JackpotBall m_JackpotBall;
        #endregion === Private Var ===

        #region === Public Var ===
        /// <summary>
        /// Kept out of Unity serialization, so it starts false on load and only OnCheckFastSpin
        /// changes it.
        /// </summary>
        [System.NonSerialized]
        public bool CheckIsFastSpin;
        #endregion === Public Var

        #region === Private Function ===
        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGameRequest;
            SlotGDK.Instance.Event_CheckFastSpin -= OnCheckFastSpin;
        }

        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGameRequest;
            SlotGDK.Instance.Event_CheckFastSpin += OnCheckFastSpin;
        }

        private void OnStartGameRequest(System.EventArgs Args)
        {
            SlotGameEx.StartGameExArgs StartData = Args as SlotGameEx.StartGameExArgs;
            JSON GameJson = StartData.GameStatusData.SpecialGameJsonData;
            // Missing or empty special data leaves the jackpot ball untouched.
            if (GameJson != null && GameJson.fields.Count > 0)
            {
                JSON SpecialJson = GameJson.ToJSON("sg_map");
                // Without key "7", the ball keeps its previous text.
                if (SpecialJson.fields.ContainsKey("7"))
                {
                    int TotalBet = SpecialJson.ToInt("7");
                    m_JackpotBall.SetTextValue(TotalBet);
                }
            }
        }
        
        private void OnCheckFastSpin(bool IsFastSpin)
        {
            CheckIsFastSpin = IsFastSpin;
        }
        #endregion === Private Function ===
    }
}
