/*
 * Ranking time spans run from 0 to 5, with Default at -1, and Size is 6, their count.
 */
using UnityEngine;


namespace ALLAVEX
{
/// <summary>
/// 廳藍統一排行個類別的排行榜時間類別
/// </summary>
public enum RankTimeRange
{
	Default				= -1,
    
#region Daily Period
	Daily				= 0,
	ThisWeek			= 1,
	All					= 2,
	Yesterday			= 3,
	LastWeek			= 4,
	Activity			= 5,
	Size				,
#endregion
};
}
