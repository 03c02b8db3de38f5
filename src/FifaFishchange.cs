/*
 * Declares an empty MonoBehaviour component that holds no fields or methods.
 */
using JallaNia;
using UnityEngine;
using UnityEngine.Networking;

public class FIfaFishchange : MonoBehaviour
{
}
