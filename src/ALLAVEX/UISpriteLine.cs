/*
 * Unlinks one segment from a doubly linked chain of UISpriteLineSegment objects, joins its two
 * neighbours and redraws them through UpdateSegment; segments call it from OnDestroy in the
 * editor.
 */
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>A line drawn with chained UISpriteLineSegment sprites.</summary>
    public class UISpriteLine : MonoBehaviour
    {
        /// <summary>Takes a segment out of the chain: its neighbours are joined and redrawn.</summary>
        public void RemoveSegment(UISpriteLineSegment Segment)
        {
            if (Segment == null)
            {
                return;
            }

            UISpriteLineSegment _Prev = Segment.prevSeg;
            UISpriteLineSegment _Next = Segment.nextSeg;
            // A neighbour is relinked only if it still points back at the removed segment, so a
            // link already changed elsewhere stays.
            if (_Prev != null && _Prev.nextSeg == Segment)
            {
                _Prev.nextSeg = _Next;
            }
            if (_Next != null && _Next.prevSeg == Segment)
            {
                _Next.prevSeg = _Prev;
            }
            Segment.prevSeg = null;
            Segment.nextSeg = null;
            Segment.parent = null;

            // A previous neighbour left with no next segment is minimized by UpdateSegment.
            if (_Prev != null)
            {
                _Prev.UpdateSegment();
            }
            if (_Next != null)
            {
                _Next.UpdateSegment();
            }
        }
    }
}
