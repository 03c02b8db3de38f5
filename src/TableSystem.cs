/*
 * Listens for the server's "shutdown" message, registered under the "table" name. It stores the
 * message's "min" value as text and passes it to OnShutdownEvent; OnDestroy drops all subscribers.
 */
using JallaNia;
using UnityEngine;

public class TableSystem : ValriZo.BaseSystem
{
    public System.Action<string> OnShutdownEvent;
    public string min = string.Empty;

    public TableSystem(ValriZo.GameClient gameClient) : base(gameClient, "table")
    {
    }

    public override void Init()
    {
        Register("shutdown", onShutdownInfo);
    }

    public override void OnDestroy()
    {
        OnShutdownEvent = null;
    }

    public void onShutdownInfo(JSON data)
    {
        min = data.ToString("min");
        if (OnShutdownEvent != null)
        {
            OnShutdownEvent(min);
        }
    }
}
