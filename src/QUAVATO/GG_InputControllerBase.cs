/*
 * Abstract base for UI input controllers, with an Event_UserInput action for input arguments and
 * abstract Init and UIOutput methods.
 */
using System;
using UnityEngine;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public abstract class GG_InputControllerBase : MonoBehaviour
    {
        public Action<InputUIArgs> Event_UserInput;

        public abstract void Init();
        public abstract void UIOutput(OutputUIArgs _outputArgs, Action _callBack = null);
    }
}
