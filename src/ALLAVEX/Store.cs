/*
 * Names the storefronts, numbered from 0, with Default at -1.
 */
using UnityEngine;


namespace ALLAVEX
{
public enum Store
{
	Default = -1,
	AppStore,
	GooglePlay,
	Facebook,
	CCNET,
	Amazon,
}
}
