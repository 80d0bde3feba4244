/*
 * Releases the assigned render texture's hardware resources on every fixed-timestep tick.
 */
using UnityEngine;

namespace CymeRo.UI
{
    [AddComponentMenu(itemName: "IPO N7 and guild Zalreria/UI/Update Render Texture")]
    public class UIUpdateRenderTexture : MonoBehaviour
    {
        public RenderTexture renderTexture;

        private void FixedUpdate()
        {
            renderTexture.Release();
        }
    }
}
