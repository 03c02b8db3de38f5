/*
 * Holds queued shots: ShootQueueData pairs a gap countdown with a list of this namespace's
 * ShootData, each holding position, gun, bullet IDs, bet, a target defaulting to -1, and a violent
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{
    public class ShootQueueData
    {
        public float fShootGapCountdown = 0.0f;
        public List<ShootData> ShootDataList = new List<ShootData>();
    }

    public class ShootData
    {
        public int index;
        public Vector3 vShootPos;
        public int iGunType;
        public string[] sBulletID;
        public int iBulletType;
        public int iBet;
        public int target = -1;
        public bool isViolent = false;
    }
}
