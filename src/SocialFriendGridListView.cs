using UnityEngine;

/// <summary>
/// The friend list's scrolling grid: GoTop / GoBottom move the list to its first or last row and
/// then tell the window (m_CallbackTarget: GotoTopfinishedCallback / GotoBottomfinishedCallback),
/// which blocks scrolling until then.
/// </summary>
public class SocialFriendGridListView : MonoBehaviour
{
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public GameObject m_CallbackTarget;

    public void GoTop()
    {
        if (m_ScrollView != null)
            m_ScrollView.ResetPosition();
        Notify("GotoTopfinishedCallback");
    }

    /// <summary>Moves the content up by the rows that do not fit in the view.</summary>
    public void GoBottom()
    {
        if (m_ScrollView != null)
        {
            m_ScrollView.ResetPosition();
            if (m_Grid != null)
            {
                int iRows = 0;
                foreach (Transform child in m_Grid.transform)
                    if (child.gameObject.activeSelf)
                        iRows++;
                float fOverflow = iRows * m_Grid.cellHeight - m_ScrollView.panel.height;
                if (fOverflow > 0f)
                    m_ScrollView.MoveRelative(new Vector3(0f, fOverflow, 0f));
            }
        }
        Notify("GotoBottomfinishedCallback");
    }

    private void Notify(string _sFuncName)
    {
        if (m_CallbackTarget != null)
            m_CallbackTarget.SendMessage(_sFuncName, SendMessageOptions.DontRequireReceiver);
    }
}
