/*
 * Exception whose message carries the same "[ArkDebug.Error] " prefix that ArkDebug.LogError uses.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Ark
{
	public class ArkException : Exception
	{
		public ArkException(string msg) : base("[ArkDebug.Error] " + msg)
		{
		}
	}
}
