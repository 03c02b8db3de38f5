/*
 * Each frame copies the text of every main-game jackpot label onto the jackpot-game label at the
 * same index; the second array must be at least as long.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
  /// <summary>
  /// 主要取得MG的Jackpot數字
  /// 並且使顯示相同
  /// </summary>
  public class G107_JackpotGameUICtrl : UnityEngine.MonoBehaviour
  {
      [SerializeField]
      private Text[] m_MGJackpotUI;
      [SerializeField]
      private Text[] m_JPGameJackpotUI;

      private void Update()
      {
          for (int i = 0; i < m_MGJackpotUI.Length; i++)
          {
              m_JPGameJackpotUI[i].text = m_MGJackpotUI[i].text;
          }
      }
  }
}
