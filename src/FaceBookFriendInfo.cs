/// <summary>A Facebook friend who does not play yet (one entry of "me/invitable_friends").</summary>
public class FaceBookFriendInfo
{
    public string m_FBID = string.Empty;
    public string m_sName = string.Empty;
    public string m_FBPicUrl = string.Empty;
}
