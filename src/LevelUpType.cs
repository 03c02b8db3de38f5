/*
 * Level-up kinds: Default is -1, so WithoutMaxBetUp is 0 and WithMaxBetUp is 1.
 */
using UnityEngine;

public enum LevelUpType
{
    Default = -1,
    WithoutMaxBetUp,
    WithMaxBetUp,
}
