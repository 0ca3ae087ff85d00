/*
 * Draws a mesh built elsewhere through Unity UI. OnPopulateMesh leaves the generated geometry
 * empty, and both the PreRender rebuild and every Update hand sharedMesh straight to the
 * CanvasRenderer. Nothing in this class fills sharedMesh, so it draws whatever that mesh holds.
 * Setting texture marks the material dirty so the canvas picks up the change, and mainTexture
 * falls back to the material's texture while no texture is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DragonBones
{
    /// <summary>
    /// - Unity GUI display object.
    /// </summary>
    /// <version>DragonBones 5.0</version>
    /// <language>en_US</language>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
    public class UnityUGUIDisplay : MaskableGraphic
    {
        /// <summary>
        /// - The mesh of display object.
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>en_US</language>
        [HideInInspector]
        public Mesh sharedMesh;
        private Texture _texture;
        /// <inheritDoc/>
        public override Texture mainTexture { get { return _texture == null ? this.material.mainTexture : _texture; } }
        /// <summary>
        /// - Sets the texture of display object.
        /// </summary>
        /// <version>DragonBones 5.6</version>
        /// <language>en_US</language>
        public Texture texture { get { return _texture; } set { if (_texture == value) { return; } _texture = value; this.SetMaterialDirty(); } }
        /// <inheritDoc/>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Clearing keeps the Graphic from emitting its default quad, so the only geometry is
            // sharedMesh.
            vh.Clear();
        }
        /// <inheritDoc/>
        public override void Rebuild(CanvasUpdate update)
        {
            base.Rebuild(update);

            // A culled renderer gets no mesh upload.
            if (canvasRenderer.cull)
            {
                return;
            }

            if (update == CanvasUpdate.PreRender)
            {
                canvasRenderer.SetMesh(sharedMesh);
            }
        }

        /// <summary>
        /// Re-sends the mesh every frame, so edits to sharedMesh show even when no canvas rebuild
        /// is triggered.
        /// </summary>
        private void Update()
        {
            canvasRenderer.SetMesh(sharedMesh);
        }
    }
}
