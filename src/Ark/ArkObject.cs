/*
 * Lazily makes one persistent GameObject named "ArkObject" as a shared root: other objects are
 * parented under it and components are attached to it. Every public method first runs
 * ensureArkObjExist, which builds the root again if it was destroyed.
 */
using System;
using UnityEngine;

namespace Ark
{
	public class ArkObject 
	{
		public const string Name = "ArkObject";
		static GameObject arkObject = null;
		static Transform arkTransform;

		public static bool AddGameObject(GameObject go)
		{
			ensureArkObjExist();

			// Children are matched by name alone, so an object whose name is already taken is
			// refused, left unparented and false is returned.
			var child = arkTransform.Find(go.name);
			if (child != null) {
				return false; // fail
			}

			go.transform.parent = arkTransform;
			return true;
		}

		public static T AddComponent<T>() where T : Component
		{
			ensureArkObjExist();
			return arkObject.AddComponent<T>();
		}


		/// <returns>
		/// `true` if already exist
		/// `false` if create new one.
		/// </returns>
		/// 
		public static bool EnsureComponentExist<T>() where T : Component
		{
			bool componentExistAlready = true;

			ensureArkObjExist();

			var comp = arkObject.GetComponent<T>();
			if (comp == null)
			{
				AddComponent<T>();
				componentExistAlready = false;
			}
			return componentExistAlready;
		}


		static void ensureArkObjExist()
		{
			// A destroyed root compares equal to null in Unity, so this check also catches a root
			// removed by other code.
			if (arkObject == null || arkTransform == null)
			{
				arkObject = new GameObject(ArkObject.Name);
				UnityEngine.Object.DontDestroyOnLoad(arkObject);
				arkTransform = arkObject.transform;
			}
		}
	}
}
