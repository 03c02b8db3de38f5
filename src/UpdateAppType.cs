/*
 * Update urgency levels, from no update to should update, with -1 as the default.
 */
using UnityEngine;

public enum UpdateAppType
{
	Default = -1,
	DonnotNeedUpdate = 0,
	CouldUpdate = 1,
	ShouldUpdate = 2,
}
