/*
 * A list item exposing one label; its Unity callbacks are empty.
 */
using UnityEngine;

public class TestGridViewItem : UIListItemCommon
{
    public UILabel m_LevelLabel;

    void Start ()
    {
    }

    void Update ()
    {
    }
}
