/*
 * Per-type component singletons added lazily to the ArkObject root; EnsureExist returns true if
 * one was cached, false if it just created one.
 */
using UnityEngine;

namespace Ark
{
	public class ArkSingletonBehavior<T> : MonoBehaviour where T : Component
	{
		private static T inst;
		public static T Inst
		{
			get
			{
				if (inst == null)
				{
					inst = ArkObject.AddComponent<T>();
				}
				return inst;
			}
		}

		public static bool EnsureExist()
		{
			if (inst == null)
			{
				inst = ArkObject.AddComponent<T>();
				return false;
			}
			return true;
		}
	
	}
}
