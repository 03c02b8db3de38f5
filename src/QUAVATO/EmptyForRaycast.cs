/* We need UI_Image component(even it is a null UI) for the raycast to trigger*/
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// A Graphic with an empty mesh, so the area blocks and receives UI raycasts without drawing
    /// anything.
    /// </summary>
    public class EmptyForRaycast : MaskableGraphic
    {
        protected EmptyForRaycast()
        {
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            // Clearing the helper leaves no vertices, so nothing is rendered.
            toFill.Clear();
        }
    }
}
