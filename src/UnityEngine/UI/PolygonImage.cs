/*
 * Replaces a simple Image's quad with the sprite's own polygon mesh. Each sprite vertex is
 * normalized against the sprite bounds and mapped into the rect's local corners, keeping its UV
 * and taking the image color. The sprite's triangle indices are copied unchanged and replace the
 * helper's contents.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI {
    [AddComponentMenu("UI/Effects/PolygonImage", 16)]
    [RequireComponent(typeof(Image))]
    public class PolygonImage : BaseMeshEffect {

        static Vector3[] fourCorners = new Vector3[4];
        static UIVertex vertice = new UIVertex();

        private RectTransform rectTransform;
        private Image image;

        protected PolygonImage() {

        }

        public override void ModifyMesh(VertexHelper vh) {
            if (!isActiveAndEnabled)
                return;

            if (rectTransform == null) {
                rectTransform = GetComponent<RectTransform>();
            }
            if (image == null) {
                image = GetComponent<Image>();
            }

            //只有simpleType 才有效果
            if (image.type != Image.Type.Simple) {
                return;
            }
            Sprite sprite = image.overrideSprite;
            // Six indices means the sprite mesh is a plain quad, which the default mesh already
            // matches.
            if (sprite == null || sprite.triangles.Length == 6) {
                return;
            }

            // Only the four-vertex quad that a simple Image builds is replaced.
            if (vh.currentVertCount != 4) {
                return;
            }
            rectTransform.GetLocalCorners(fourCorners);

            int count = sprite.vertices.Length;
            List<UIVertex> newVertices = new List<UIVertex>(count);
            Vector2 center = sprite.bounds.center;
            Vector2 boundRatio = new Vector2(1 / sprite.bounds.size.x, 1 / sprite.bounds.size.y);
            for (int i = 0; i < count; i++) {
                // Maps the vertex into 0..1 across the bounds: with center 0 and width 2, x = -1
                // gives 0 and x = 1 gives 1.
                float normalX = (sprite.vertices[i].x - center.x) * boundRatio.x + 0.5f;
                float normalY = (sprite.vertices[i].y - center.y) * boundRatio.y + 0.5f;

                // Corner 0 is bottom-left and corner 2 is top-right, so the normalized point
                // stretches with the rect.
                vertice.position = new Vector2(
                        Mathf.Lerp(fourCorners[0].x, fourCorners[2].x, normalX),
                        Mathf.Lerp(fourCorners[0].y, fourCorners[2].y, normalY));
                vertice.color = image.color;
                vertice.uv0 = sprite.uv[i];

                newVertices.Add(vertice);
            }


            count = sprite.triangles.Length;
            List<int> newTriangles = new List<int>(count);
            for (int i = 0; i < count; i++) {
                newTriangles.Add(sprite.triangles[i]);
            }

            vh.Clear();
            vh.AddUIVertexStream(newVertices, newTriangles);
        }
    }
}
