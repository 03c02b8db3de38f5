using UnityEngine;

/// <summary>
/// Base of an entry in a CommonGridListView: the list keeps each entry's position in the data it
/// was built from.
/// </summary>
public class UIListItemCommon : MonoBehaviour
{
    public int m_iListIndex = -1;
}
