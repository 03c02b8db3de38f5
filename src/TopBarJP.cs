/*
 * Shows three jackpot amounts in a bar that is hidden by zero scale: Start hides it, EnterScene
 * shows it and writes the values with digit grouping and no decimals, and Close hides it again.
 */
using UnityEngine;

public class TopBarJP : MonoBehaviour {
    public UILabel m_GrandScoreLabel;
    public UILabel m_MajorScoreLabel;
    public UILabel m_MinorScoreLabel;

    public void Start()
    {
        transform.localScale = new Vector3(0, 0, 0);
    }
    public void EnterScene(double _grand, double _major, double _minor) {
        transform.localScale = new Vector3(1, 1, 1);
        m_GrandScoreLabel.text = _grand.ToString("N0");
        m_MajorScoreLabel.text = _major.ToString("N0");
        m_MinorScoreLabel.text = _minor.ToString("N0");
    }

    public void Close() {
        transform.localScale = new Vector3(0, 0, 0);
    }
}
