// Stand-in for the SoftMask library (SoftMasking.IMaterialReplacer): the interface of a material
// replacer that the game's MaterialReplacerChain implements and chains.
using UnityEngine;

namespace SoftMasking
{
    public interface IMaterialReplacer
    {
        /// <summary>Replacers are tried in ascending order.</summary>
        int order { get; }
        /// <summary>The replacement for the material, or null when this replacer doesn't handle it.</summary>
        Material Replace(Material material);
    }
}
