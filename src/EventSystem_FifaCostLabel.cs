/*
 * Shows a floating "-N" cost label that rises and then hides itself. InitLabel puts the label back
 * at its offset with unit scale. ShowLabel sets the text, activates this object, tweens it upward
 * over 1.3 seconds and restarts a 1.5-second timer that deactivates it.
 */
using System.Collections;
using UnityEngine;
using SolleZa;
public class EventSystem_FifaCostLabel : MonoBehaviour {

    [SerializeField] private UILabel m_CostLabel;
    [SerializeField] private float m_fOffsetX = 0;
    [SerializeField] private float m_fOffsetY = 0;

    [SerializeField] private float m_fHeight = 25;

    private Coroutine m_ShowCoroutine;

    public void InitLabel()
    {
        m_CostLabel.transform.localPosition = new Vector3(m_fOffsetX, m_fOffsetY, 0);
        m_CostLabel.transform.localScale = Vector3.one;
    }

    public void ShowLabel(double dCostNum )
    {
        m_CostLabel.text = "-" + dCostNum.ToString();
        gameObject.SetActive(true);
        TweenPosition.Begin(this.gameObject, 1.3f, new Vector3(m_CostLabel.transform.localPosition.x, m_CostLabel.transform.localPosition.y + m_fHeight, 0));
        // Restarting the timer gives every call its own full 1.5 seconds before the label hides.
        if (null != m_ShowCoroutine)
        {
            StopCoroutine(m_ShowCoroutine);
        }
        m_ShowCoroutine = StartCoroutine(DelayToCloseLabel());
    }

    IEnumerator DelayToCloseLabel()
    {
        yield return new WaitForSeconds(1.5f);
        this.gameObject.SetActive(false);
        m_ShowCoroutine = null;
    }
    void OnDestroy()
    {
        if (null != m_ShowCoroutine)
        {
            StopCoroutine(m_ShowCoroutine);
        }
    }
}
