/*
 * Pairs a weapon type with a bullet ID string, both set once by the constructor.
 */
using UnityEngine;

namespace OceanKing
{
    public class FeatureWeaponInfo
    {
        public string        ID     ; // 子彈的ID。
        public WeaponType   Type   ;

        public FeatureWeaponInfo(WeaponType type, string id)
        {
            this.ID = id;
            this.Type = type;
        }
    }
}
