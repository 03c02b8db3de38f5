using UnityEngine;

/// <summary>
/// TTSQueue Mode
/// </summary>
public enum TTSQueueMode
{
	/// <summary>
	/// Flush is 0 and so is the default value of this enum; Add is 1.
	/// </summary>
	Flush,
	/// <summary>
	/// 加入Queue
	/// </summary>
	Add
}
