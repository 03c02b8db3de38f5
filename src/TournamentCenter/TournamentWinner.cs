/*
 * Declares a tournament winner behaviour with empty Start and Update.
 */
using UnityEngine;

namespace TournamentCenter
{
    public class TournamentWinner : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }

    }
}
