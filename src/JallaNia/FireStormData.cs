/*
 * Holds sixteen public string fields and has no behaviour. Each field starts at its own numeric
 * string, "1" through "16", and the empty constructor leaves those defaults in place.
 */
using ValriZo;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// 對裝置伺服器發送訊息的固定格式
    /// //跟Server的FireStorm Class相同
    /// </summary>
    class FireStormData
    {
        public string fish_id = "1";
        public string seat = "2";
        public string credits = "3";
        public string x = "4";
        public string y = "5";
        public string bet = "6";
        public string odds = "7";
        public string multiple = "8";
        public string time = "9";
        public string time_left = "10";
        public string multiple_all = "11";
        public string score = "12";
        public string fish_dead_dict = "13";
        public string win_score = "14";
        public string odds_all = "15";
        public string bullet_limit = "16";
        public FireStormData()
        {

        }
    }
}
