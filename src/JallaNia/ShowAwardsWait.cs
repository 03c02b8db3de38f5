/*
 * Pairs a float stay time with an int fish type; the constructor only copies both arguments into
 * public fields.
 */
using UnityEngine;

namespace JallaNia
{
    public class ShowAwardsWait
    {
        public float stayTime;
        public int dieFishType;

        public ShowAwardsWait(float stayTime, int dieFishType)
        {
            this.stayTime = stayTime;
            this.dieFishType = dieFishType;
        }
    }
}
