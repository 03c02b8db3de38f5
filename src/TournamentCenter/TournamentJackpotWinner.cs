/*
 * Declares a jackpot winner behaviour with empty Start and Update.
 */
using UnityEngine;

namespace TournamentCenter
{
    public class TournamentJackpotWinner : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }

}
