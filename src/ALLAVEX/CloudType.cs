/*
 * Names the two cloud kinds, with S3 as 0 and TS as 1.
 */
using UnityEngine;

namespace ALLAVEX
{
	public enum CloudType
	{
		S3=0,
		TS=1
	}
}
