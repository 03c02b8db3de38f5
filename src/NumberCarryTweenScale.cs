/*
 * Replays a tween whenever a label's text grows longer, such as a rolling number gaining a digit,
 * by checking its length every 0.05 seconds after a half-second delay.
 */
using UnityEngine;
using System.Collections;

//数字滚动单位变化时缩放的脚本
public class NumberCarryTweenScale : MonoBehaviour
{
    public UILabel m_NumberUI;
    public UITweener m_tween;

    private int m_iLeng;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(ScaleCorountine());
    }

    IEnumerator ScaleCorountine()
    {
        yield return new WaitForSeconds(0.5f);
        m_iLeng = m_NumberUI.text.Length;
        while (true)
        {
            // A shorter text never lowers the stored length, so after the text drops from 5 to 3
            // characters, the tween plays again only once it passes 5.
            if(m_NumberUI.text.Length > m_iLeng)
            {
                m_iLeng = m_NumberUI.text.Length;
                m_tween.enabled = true;
                m_tween.ResetToBeginning(true); //防止连续放
                m_tween.PlayForward();
            }

            yield return new WaitForSeconds(0.05f);
        }
       
    }
}
