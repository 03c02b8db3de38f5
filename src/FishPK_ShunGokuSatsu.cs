/*
 * An empty MonoBehaviour component that declares no fields or methods.
 */
using DG.Tweening;
using JallaNia;
using UnityEngine;

public class FishPK_ShunGokuSatsu : MonoBehaviour
{
}
