/*
 * Declares an empty tournament info behaviour with no members.
 */
using UnityEngine;

namespace TournamentCenter
{
    public class TournamentInfo : MonoBehaviour
    {
    }
}
