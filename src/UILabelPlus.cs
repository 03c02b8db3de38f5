/*
 * Subclasses UILabel without adding behaviour, keeping all inherited members unchanged.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class UILabelPlus : UILabel
{
    /// <summary>
    /// Only calls the base parameterless constructor.
    /// </summary>
    public UILabelPlus():base()
    {
    }
}
