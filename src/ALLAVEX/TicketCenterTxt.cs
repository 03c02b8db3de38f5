/*
 * Ticket-center text ids; the values skip 6 and 7, so BACK is 8.
 */
namespace ALLAVEX
{
public enum TicketCenterTxt
{
	PLAY					= 1,
	COLLECT					= 2,
	TICKET_GODWILD_DESC		= 3,
	TICKET_HOTCILIES_OPENING= 4,
	TICKET_HOTCILIES_RESLUT	= 5,
	BACK					= 8,
	WIN						= 9,
};
}
