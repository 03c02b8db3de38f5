/*
 * Chooses between showing a disconnect and trying to reconnect; -1 is unset.
 */
using UnityEngine;

namespace ALLAVEX
{
	public enum DisconntType
	{
		Default				= -1,
		ShowDisConnt		= 0,
		TryToReconnt		= 1,
	}
}
