/*
 * A test harness that drives the G60 free-game, fight and start boards straight from UI hooks,
 * with a score that starts at 100 and grows with frame time each time an enemy is added.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using QUAVATO;

namespace QUAVATO
{
    public class G60_Test : MonoBehaviour
    {
        [SerializeField] private G60_FeverGame m_FGCtrl = null;
        [SerializeField] private G60_FightCtrl m_FightCtrl = null;
        [SerializeField] private G60_WinBoard m_WinBoard = null;
        [SerializeField] private G60_StartBoard m_StartBoard = null;

        private int m_Score;

        // Use this for initialization
        public void Awake() 
        {
            m_Score = 100;
        }

        public void SetFGSize()
        {
            m_FGCtrl.SetToFreeGameBackground();
            m_FightCtrl.ShowFightBoard(new int[] { 8, 4, 2, 1 }, new int[] { 10000, 2000, 80, 20 });
        }

        public void PlayMonkeyFight()
        {
            m_FightCtrl.Fight();
        }

        public void PlayAddEnemy(int Index)
        {
            m_FightCtrl.AddEnemy(Index, m_Score);
            // The enemy gets the score from before this increase. The score then grows by the
            // frame time in milliseconds, truncated; at about 60 fps (deltaTime 0.0167) each call
            // adds 16.
            m_Score += (int)(Time.deltaTime * 1000f);
        }

        public void ShowStartBoard(bool IsMystery)
        {
            JSON DataArg = new JSON();
            JSON SG_MAP_ARG = new JSON();
            // Builds {"sg_map":{"12":IsMystery}} as the data passed to the start board.
            SG_MAP_ARG["12"] = IsMystery;
            DataArg["sg_map"] = SG_MAP_ARG;
            m_StartBoard.ShowStartBoard(DataArg); //初始化opening 資訊
        }
    }
}
