/*
 * Combines several material replacers into one that asks them in ascending order and returns the
 * first non-null replacement.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


namespace SoftMasking
{
    public class MaterialReplacerChain : SoftMasking.IMaterialReplacer
    {
        private readonly List<IMaterialReplacer>   _replacers;
    
        /// <summary>
        /// The extra replacer joins the list before sorting, so its order competes with the
        /// others'; the list is never empty.
        /// </summary>
        public MaterialReplacerChain(IEnumerable<IMaterialReplacer> replacers, IMaterialReplacer yetAnother)
        {
            _replacers = replacers.ToList();
            _replacers.Add(yetAnother);
            Initialize();
        }
    
        public int order                            { get; private set; }


        /// <summary>
        /// Returns null only when every replacer returned null.
        /// </summary>
        public Material Replace(Material material)
        {
            for (int i=0;i<_replacers.Count;++i)
            {
                Material result = _replacers[i].Replace(material);
                if (result != null) return result;
            }
    
            return null;
        }
    
        private void Initialize()
        {
            // The chain takes its members' lowest order; List.Sort is not stable, so equal orders
            // may run in any sequence.
            order   = _replacers.Min(x => x.order);
            _replacers.Sort((a, b) => a.order.CompareTo(b.order));
        }
    }
    
    
    [AttributeUsage(AttributeTargets.Class)]
    public class GlobalMaterialReplacerAttribute : Attribute
    {
    }
}
