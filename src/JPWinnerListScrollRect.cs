/*
 * A ScrollRect that invokes optional begin-drag and end-drag callbacks before the standard drag
 * handling runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class JPWinnerListScrollRect : ScrollRect
{
    public Action Event_OnBeginDrag;
    public Action Event_OnEndDrag;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (Event_OnBeginDrag != null)
        {
            Event_OnBeginDrag();
        }
        base.OnBeginDrag(eventData);
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (Event_OnEndDrag != null)
        {
            Event_OnEndDrag();
        }
        base.OnEndDrag(eventData);
    }
}
