/*
 * Writes one win string and font to every Text in the array, so the layered copies always match.
 */
using QUAVATO.GenericGameDataSet;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G94_CollectTextCtrl : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Text[] m_TextAry;

        public void ChangeWinNum(string _win, Font _font)
        {
            for (int i = 0; i < m_TextAry.Length; i++)
            {
                m_TextAry[i].text = _win;
                m_TextAry[i].font = _font;
            }
        }
    }
}
