/*
 * Abstract MonoBehaviour that sets how a game info panel is set up, given odds keyed by int, and
 * shown or hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QUAVATO;

namespace QUAVATO
{
public abstract class GameInfoControllerBase : MonoBehaviour
{
    public abstract void Init();
    public abstract void SetOddsDic(Dictionary<int, int[]> OddsDic);
    public abstract void Show();
    public abstract void Hide();
}
}
