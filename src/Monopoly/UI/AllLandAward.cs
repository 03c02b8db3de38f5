/*
 * Empty MonoBehaviour component with only an explicit parameterless constructor.
 */
using Monopoly.UI;
using UnityEngine;

namespace Monopoly.UI
{
    public class AllLandAward : MonoBehaviour
    {
        public AllLandAward()
        {

        }
    }
}
