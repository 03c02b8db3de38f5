using UnityEngine;

namespace QUAVATO
{
    /// <summary>The pick part of the special game; its stages name what a picked item awards.</summary>
    public class G83_SG_SelectPartCtrl : MonoBehaviour
    {
        public enum StageType
        {
            NONE = 0,
            FREE_SPINS,
            EXTRA_WILD,
            MULTIPLIER,
        }
    }
}
