/*
 * Receives Animator events on a bomb symbol and forwards each one unchanged to the same-named
 * method on the G103_BombSymCtrl in MainCtrl. MainCtrl must be assigned in the Inspector.
 */
using UnityEngine;

namespace QUAVATO
{
    // <summary>
    // 炸彈動畫調用控制，簡單說就是用來給Animator調用的
    // </summary>
    public class G103_BombAnimCallCtrl : MonoBehaviour
    {
        /// <summary>
        /// 主控器
        /// </summary>
        [SerializeField] private G103_BombSymCtrl MainCtrl;
         
        /// <summary>
        /// 動畫調用方法->爆炸之後
        /// </summary>
        public void CallAnimWithExplosion()
        {
            MainCtrl.CallAnimWithExplosion();
        }

        /// <summary>
        /// 動畫調用方法->獎金出來之後
        /// </summary>
        public void CallAnimWithShowAward()
        {
            MainCtrl.CallAnimWithShowAward();
        }

        /// <summary>
        /// 動畫調用方法->獎金盤對齊中央播動畫方法
        /// </summary>
        public void CallAnimWithApeearComplete()
        {
            MainCtrl.CallAnimWithApeearComplete();
        }
    }
}
