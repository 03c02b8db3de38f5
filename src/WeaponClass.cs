/*
 * Declares an empty WeaponClass with no members.
 */
using UnityEngine;

public class WeaponClass
{
}
