/*
 * Holds spawn data for a fish group. The JSON constructor reads only "id", "type", "num", "x" and
 * "y" into ID, Types, FishAmount, PosX and PosY, so every other field stays zero unless set
 * directly.
 */
using UnityEngine;

namespace JallaNia
{
    public class CreateFishData
    {
        public int ID            = 0;
        public int Types         = 0;
        public int Feature       = 0;
        public int FeaturePos    = 0;

        public float PosX        = 0.0f;
        public float PosY        = 0.0f;
        public float CocosPosX   = 0.0f;
        public float CocosPosY   = 0.0f;
        public float Angle       = 0.0f;
        public int FishAmount    = 0;

        /// <summary>
        /// Leaves every field at zero for callers that fill it in by hand.
        /// </summary>
        public CreateFishData() { }

        public CreateFishData(JSON Data)
        {
            ID = Data.ToInt("id");
            Types = Data.ToInt("type");
            FishAmount = Data.ToInt("num");
            PosX = Data.ToFloat("x");
            PosY = Data.ToFloat("y");
        }
    }
}
