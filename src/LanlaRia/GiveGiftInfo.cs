/*
 * Holds the data for one gift being given: the prefab to show, its start and end positions, its
 * gift type and an integer position value.
 */
using UnityEngine;
namespace LanlaRia
{
    public class GiveGiftInfo
    {
        public GameObject GiftPrefab;
        public Vector3 Startpoint;
        public Vector3 Endpoint;
        public GiftType GiftType;
        public int Pos;
        public GiveGiftInfo (GameObject go, Vector3 startV3, Vector3 endV3, GiftType gifttype, int pos)
        {
            GiftPrefab = go;
            Startpoint = startV3;
            Endpoint = endV3;
            GiftType = gifttype;
            Pos = pos;
        }
    }
}
