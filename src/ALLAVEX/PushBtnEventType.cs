/*
 * Lists follow-up actions for server replies, from plain or loud money and ticket updates to
 * returning to a lobby, reconnecting or quitting.
 */
namespace ALLAVEX
{
    /// <summary>
    /// Client發送request與server交互，針對server的服務response不同type訊息給client，client收到不同訊息進行下一動作
    /// </summary>
	public enum PushBtnEventType
	{
		/// <summary>
		/// NONE is 0, and each later member counts up by one.
		/// </summary>
		NONE,
        UpdateMoney,
        UpdateMoneyLoud,
        UpdateTicket,
        UpdateTicketLoud,
        BackToLobby,
        BackToTourLobby,
        ReloadTourRoom,
        ReconnetAndBackToLobby,
        Quit,
        BackToTicketCenter,
        BackToPKLobby,
        ReconnetAndBackToLogin
    }
}
