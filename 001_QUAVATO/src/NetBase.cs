using UnityEngine;
using Fish;
using Product;
using PokerOwner;
using Service;
using Message;

/// <summary>
/// Empty MonoBehaviour with no members beyond a constructor.
/// </summary>
public class NetBase : MonoBehaviour
{
    public NetBase()
    {
    }
}
