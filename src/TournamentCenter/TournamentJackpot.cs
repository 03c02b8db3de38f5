/*
 * Declares a tournament jackpot behaviour whose Start and Update are both empty.
 */
using UnityEngine;
using TournamentCenter;
using PKTournament;

namespace TournamentCenter
{
    public class TournamentJackpot : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
