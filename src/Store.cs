/*
 * Store platforms: Default -1 means none, AppStore is 0 and GooglePlay is 1.
 */
using UnityEngine;

public enum Store
{
	    Default = -1,
        AppStore = 0,
        GooglePlay = 1,

    
}
