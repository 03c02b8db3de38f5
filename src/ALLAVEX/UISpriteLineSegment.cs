/*
 * Draws one link of a chained line as a sliced sprite that runs from this node's local position
 * toward the next node's. Nodes form a doubly linked list through prevSeg and nextSeg, and
 * CheckConnectivity makes each neighbour point back at this node. UpdateSegment rotates and scales
 * the transform along the span. It then picks a sprite name by whether the node is at an end of
 * the chain and whether the path bends at either end. config keeps the last layout, which
 * CheckMovement compares against the transform. A node with no next neighbour is collapsed to zero
 * width.
 */
using System;
using UnityEngine;

namespace ALLAVEX {
    [ExecuteInEditMode]
    [RequireComponent(typeof(UISlicedSprite))]
	[AddComponentMenu("NGUI/Interaction/UISprite Line Segment")]
	public class UISpriteLineSegment : MonoBehaviour, IControlNode
    {
        /// <summary>
        /// Fetched again from the GameObject in UpdateSegment and UpdateSegmenetColor, so a value
        /// assigned here is overwritten.
        /// </summary>
        public UISlicedSprite sprite;
        [HideInInspector]
        public UISpriteLineSegment prevSeg;
        [HideInInspector]
        public UISpriteLineSegment nextSeg;

        /// <summary>
        /// Nearest ControlNode neighbours, skipping AutoSegNode entries, filled by
        /// FindPrevControlSegment and FindNextControlSegment; null when none exists in that
        /// direction.
        /// </summary>
        protected UISpriteLineSegment prevControlSeg;
        protected UISpriteLineSegment nextControlSeg;

        public int index;

        /// <summary>
        /// Added to index to give the sprite draw depth, so later nodes in the chain draw above
        /// earlier ones.
        /// </summary>
        public int depth_bias;

        public UISpriteLine parent;
        private bool bConnected;

        /// <summary>
        /// Each value's integer is an index into LineTypeNames, so the two lists must stay in the
        /// same order.
        /// </summary>
        public enum LineType
        {
            First,
            Middle,
            Last,
            Full,

            HeadFirst,
            HeadLast,
            HeadFull,
        }

        public enum NodeType
        {
            ControlNode,
            AutoSegNode,
        }

        public LineType typeSpriteLine;
        public NodeType typeNode;

        /// <summary>
        /// Compared with 1 minus the dot product of two unit directions, so a bend of more than
        /// about 26 degrees (cosine below 0.9) counts as a corner.
        /// </summary>
        private const float angleCheckThreshold = 0.1f;

        public static string[] LineTypeNames = new string[]
        {
            "Line30L",
            "Line30M",
            "Line30R",
            "Line30",
            "Line30HL",
            "Line30HR",
            "Line30H",
        };

        /// <summary>
        /// Last position, length, rotation and flip applied to the transform; CheckMovement reads
        /// Position from it.
        /// </summary>
        public UISpriteLineConfig config = new UISpriteLineConfig();

        public Color32 color = Color.white;

        public Vector3 GetPosition()
        {
            return transform.localPosition;
        }

        public void SetPosition(Vector3 position)
        {

            transform.localPosition = position;
        }

        /// <summary>
        /// True when the transform has moved since UpdateSegment or MinimizeSegment last stored
        /// config.Position; false when config is null.
        /// </summary>
        public bool CheckMovement()
        {
            bool bChanged = false;
            if(config != null)
            {
                bChanged = (config.Position.Equals(transform.localPosition) == false);
            }

            return bChanged;
        }

        /// <summary>
        /// If prevSeg's next link pointed at some other node that pointed back at prevSeg, that
        /// node's prev link is cleared before the relink. The same happens on the next side.
        /// Returns true when any link was rewritten.
        /// </summary>
        public bool CheckConnectivity()
        {
            bool bChanged = false;
            if(prevSeg != null)
            {
                if(prevSeg.nextSeg != this)
                {
                    if(prevSeg.nextSeg != null)
                    {
                        if(prevSeg.nextSeg.prevSeg == prevSeg){
                            prevSeg.nextSeg.prevSeg = null;
                        }
                    }
                    prevSeg.nextSeg = this;
                    bChanged = true;
                }
            }

            if(nextSeg != null)
            {
                if(nextSeg.prevSeg != this)
                {
                    if(nextSeg.prevSeg != null)
                    {
                        if(nextSeg.prevSeg.nextSeg == nextSeg){
                            nextSeg.prevSeg.nextSeg = null;
                        }
                    }
                    nextSeg.prevSeg = this;
                    bChanged = true;
                }
            }

            return bChanged;
        }

        public void MinimizeSegment()
        {
            // set config to default
            if (config != null)
            {
                config.Position = GetPosition();
                config.Length = 0.0f;
                config.Rotation = Quaternion.identity;
            }

            // Zero x scale hides the sprite while keeping its height and depth scale.
            transform.localScale = new Vector3(0.0f, transform.localScale.y, transform.localScale.z);
            transform.localRotation = Quaternion.identity;
        }

        public void UpdateSegmenetColor()
        {
            sprite = gameObject.GetComponent<UISlicedSprite>();
            if (sprite != null)
            {
                sprite.color = color;
            }
        }

        protected void FindPrevControlSegment()
        {
            prevControlSeg = null;
            UISpriteLineSegment line = prevSeg;
            while (line != null)
            {
                if(line.typeNode == NodeType.ControlNode)
                {
                    prevControlSeg = line;
                    break;
                }
                line = line.prevSeg;
            }
        }

        protected void FindNextControlSegment()
        {
            nextControlSeg = null;
            UISpriteLineSegment line = nextSeg;
            while (line != null)
            {
                if (line.typeNode == NodeType.ControlNode)
                {
                    nextControlSeg = line;
                    break;
                }
                line = line.nextSeg;
            }
        }

		/// <summary>
		/// Needs the UISlicedSprite required by the class attribute, since sprite is dereferenced
		/// without a null check.
		/// </summary>
		public void UpdateSegment()
		{
            sprite = gameObject.GetComponent<UISlicedSprite>();
			if(nextSeg != null)
			{
                bool bLRInvert = false;

                bool bCheckLineAngle = false;
                bool bCheckHead = false;
                bool bCheckHeadFull = false;
                // Fraction of the sprite height added to the length so neighbouring sprites
                // overlap at the joint.
                float sizeCheck = 0.1f;

                Vector3 v1 = GetPosition();
                Vector3 v2 = nextSeg.GetPosition();

                Vector3 dir = v2 - v1;
                dir.z = 0;

                // Looks two nodes ahead to see whether the far end of this span turns a corner.
                if (nextSeg.nextSeg != null)
                {
                    Vector3 v3 = nextSeg.nextSeg.GetPosition();
                    Vector3 dir2 = v3 - v2;
                    dir2.z = 0;
                    dir2.Normalize();

                    // 0 when the two spans are parallel, 1 at a right angle, 2 when the path
                    // doubles back.
                    float ff = 1 - Vector3.Dot(dir2, dir.normalized);
                   if (Mathf.Abs(ff) >= angleCheckThreshold)
                    {
                        bCheckHeadFull = true;
                    }

                    if(bCheckHeadFull == true)
                    {

                        // A steeper outgoing span gets a larger overlap: 0.3 of the height,
                        // against 0.2 for a flatter one.
                        if(Mathf.Abs(dir2.x) < Mathf.Abs(dir2.y))
                        {
                            sizeCheck = 0.3f;
                        }
                        else
                        {
                            sizeCheck = 0.2f;
                        }

                        // For a non-horizontal span, the end point is pushed along the next span's
                        // direction by 0.27 or 0.2 of the height, so the corner is covered.
                        if(Mathf.Abs(dir.y) > 0.01f)
                        {
                            if (Mathf.Abs(dir2.x) < Mathf.Abs(dir2.y))
                            {
                                dir2 *= transform.localScale.y * 0.27f;
                            }
                            else
                            {
                                dir2 *= transform.localScale.y * 0.2f;
                            }

                            v2 += dir2;
                            dir = v2 - v1; // update dir
                        }
                      }


                }


                // Left pivot anchors the sprite at v1 so it grows toward v2.
                sprite.pivot = UIWidget.Pivot.Left;

                if (prevSeg != null)
                {
                    Vector3 v0 = prevSeg.GetPosition();

                    Vector3 prevDir = v1 - v0;
                    prevDir.z = 0;

                    // Same corner test as above, applied to the joint at v1 with the previous
                    // span.
                    float ff = 1 - Vector3.Dot(prevDir.normalized, dir.normalized);
                    if (Mathf.Abs(ff) >= angleCheckThreshold)
                    {
                        bCheckHead = true;
                    }

                }

                // A leftward span is mirrored so the rotation stays within ±90 degrees and the
                // sprite is not drawn upside down. The right pivot still keeps v1 as the anchor.
                // For example, dir (-3,0) becomes (3,0) with identity rotation, and the sprite
                // extends left from v1 to v2.
                if(dir.x < 0)
                {
                    sprite.pivot = UIWidget.Pivot.Right;
                    dir = -dir;
                    bLRInvert = true;
                }

                Transform tran = transform;
                if (config == null) {
                    config = new UISpriteLineConfig();
                }

                // set config
                config.Position = v1;
                config.isLRInvert = bLRInvert;
                config.Length = dir.magnitude;
                config.Rotation = Quaternion.FromToRotation(Vector3.right,dir);
                // set line form config
                tran.localPosition = config.Position;
                // Example: length 10, height 4, sizeCheck 0.2 gives an x scale of 10.8.
                tran.localScale = new Vector3(config.Length + tran.localScale.y * sizeCheck, tran.localScale.y, tran.localScale.z);
                tran.localRotation = config.Rotation;

                bConnected = true;

                // End spans use the First shapes, interior spans choose among the Head shapes or
                // Middle by bends at each end, and the final span uses Last or HeadFull. For
                // example, a middle span with a bend only at v1 gets HeadFirst.
                if (prevSeg == null)
				{
					if(nextSeg.nextSeg == null) {
						typeSpriteLine = LineType.First;
					}else if(bCheckHeadFull) {
                        typeSpriteLine = LineType.HeadFull;
					}else {
						typeSpriteLine = LineType.First;
					}
				}
				else
				{
					if(nextSeg.nextSeg != null)
					{
						if(bCheckHead)
						{
                            if(bCheckHeadFull) {
                                typeSpriteLine = LineType.HeadFull;
                            }else{
							    typeSpriteLine = LineType.HeadFirst;
                            }
						}else if(bCheckHeadFull) {
							typeSpriteLine = LineType.HeadLast;
						} else {
							typeSpriteLine = LineType.Middle;
						}
					}
					else
					{
                        if (bCheckHead)
						{
							typeSpriteLine = LineType.HeadFull;
						}
						else
						{
							typeSpriteLine = LineType.Last;
						}
					}
				}

                sprite.color = color;
				sprite.depth = this.index + depth_bias;

				// The name comes from the table by the LineType integer, and the z scale is reset
				// to 1.
				if(LineTypeNames != null && LineTypeNames.Length >= 4)
				{
                    sprite.spriteName = LineTypeNames[(int)typeSpriteLine];
                    tran.localScale = new Vector3(tran.localScale.x, tran.localScale.y, 1f);
				}


			}
			else
			{
                // A node with no successor is the end of the chain and draws nothing.
                MinimizeSegment();

				bConnected = false;
			}
		}

		/// <summary>
		/// Ensures config exists before CheckMovement or UpdateSegment run, in case serialization
		/// left it null.
		/// </summary>
		void Start()
		{
            if (config == null)
            {
                config = new UISpriteLineConfig();
            }
		}

		void Update()
		{

        }

        private void OnDestroy()
        {
            // In the editor, deleting a node tells the owning line through RemoveSegment.
            if(Application.isEditor && parent != null) parent.RemoveSegment(this);
        }
	}
}
