/*
 * Rank sort keys run from 0 to 4, and Size is 5, their count.
 */
using UnityEngine;

namespace ALLAVEX
{
public enum RankSortType
{
	Default				= -1,
	TotalWin			= 0,
	SingleWin			= 1,
	SendGift			= 2,
	ReceivedGift		= 3,
	Exp					= 4,
	Size				,
};
}
