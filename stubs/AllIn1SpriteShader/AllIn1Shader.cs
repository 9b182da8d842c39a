// Stand-in for the AllIn1SpriteShader asset's AllIn1Shader component: ApplyMaterialToHierarchy gives the material
// of this object's renderer or UI graphic to the renderers and graphics of its children. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace AllIn1SpriteShader
{
    public class AllIn1Shader : MonoBehaviour
    {
        public void ApplyMaterialToHierarchy()
        {
            Material material = null;
            var ownRenderer = GetComponent<Renderer>();
            var ownGraphic = GetComponent<Graphic>();
            if (ownRenderer != null) material = ownRenderer.material;
            else if (ownGraphic != null) material = ownGraphic.material;
            if (material == null) return;

            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
                if (renderer != ownRenderer) renderer.material = material;
            foreach (var graphic in GetComponentsInChildren<Graphic>(true))
                if (graphic != ownGraphic) graphic.material = material;
        }
    }
}
