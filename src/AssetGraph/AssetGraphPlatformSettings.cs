/*
 * Provides a shared, modifiable list of five platform name strings for AssetGraph.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssetGraph
{
	public class AssetGraphPlatformSettings {
		public static List<string> platforms = new List<string> {
			"Web",
			"Standalone",
			"iPhone",
			"Android",
			"WebGL"
		};
	}
}
