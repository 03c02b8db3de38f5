using UnityEngine;
using Ark;

/// <summary>
/// Grid of MessageListItem rows bound to PlayerMessageListData entries.
/// </summary>
public class MessageList : CommonGridListView<MessageListItem, PlayerMessageListData>
{

    void Start()
    {

    }

	// Update is called once per frame
    void Update()
    {

    }
}
