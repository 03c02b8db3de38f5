using UnityEngine;

/// <summary>
/// The invite-rewards window's friend list, set in the inspector; the window's code holds it and
/// calls none of its members (the list is filled through FaceBookInviteRewardsCtrl).
/// </summary>
public class FaceBookInviteRewardsList : MonoBehaviour
{
}
