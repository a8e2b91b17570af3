/*
 * Places a UI object on a pixel-based canvas. Its position is kept in pixels relative to one of
 * nine anchors, taken from a CanvasHandler parent (top level) or from a parent CanvasComponent.
 * Each Update re-resolves the parent when it changes. It turns any move of the transform into a
 * pixel delta (times DPI) and snaps the transform back onto anchor plus position / DPI. Anchors
 * are the corners, edge midpoints and centre of the size rectangle. Sorting order chains down from
 * the parent.
 */
using UnityEngine;
using TMPro;

namespace CyroNix.UI.Canvas
{
    [ExecuteInEditMode]
    public class CanvasComponent : MonoBehaviour
    {
        [SerializeField]
        public Vector3 lastPosition;
        [SerializeField]
        public float zOffset;

        [Header("")]
        public CameraHandler cameraHandler;
        public CanvasHandler canvasHandler;
        public CanvasComponent parentCanvasComponent;

        [Header("")]
        public int orderInLayerOffset;

        public bool isParentCanvas;
        public bool isValidComponent;

        [HideInInspector]
        [SerializeField]
        private GameObject parentObject;

        public int orderInLayer;

        [SerializeField]
        public AnchorPoint anchor = AnchorPoint.MiddleCenter;
        [SerializeField]
        public Vector3 position = Vector3.zero;
        [SerializeField]
        public Vector2 size = new Vector2(0f, 0f);

        /// <summary>
        /// The same array instance is reused; the Anchors getter refills it from the current
        /// transform and size on every read.
        /// </summary>
        private Vector3[] anchors = new Vector3[9];
        public Vector3[] Anchors
        {
            get
            {
                UpdateAnchors();
                return anchors;
            }
        }

        /// <summary>
        /// Falls back to 100 when no CameraHandler is found in the parents.
        /// </summary>
        public float DPI
        {
            get
            {
                if (cameraHandler == null)
                {
                    cameraHandler = GetComponentInParent<CameraHandler>();
                }

                if (cameraHandler != null)
                {
                    return cameraHandler.DPI;
                }
                else
                {
                    return 100f;
                }
            }
        }

        /// <summary>
        /// Reading this recomputes the order up the parent chain. Example: a top-level order of 0,
        /// a child with offset 2 gets 12, and its child with offset 0 gets 22.
        /// </summary>
        public int OrderInLayer
        {
            get
            {
                UpdateSpriteOrder();
                return orderInLayer;
            }
        }

        public void Reset()
        {
            if (transform.parent != null)
            {
                parentObject = transform.parent.gameObject;
            }

            InitCanvasComponent();
        }

        [ContextMenu("Init Canvas Component")]
        private void InitCanvas()
        {
            InitCanvasComponent();
        }

        /// <summary>
        /// Runs in the editor too. A new parent triggers a full re-init. Losing the parent marks
        /// the component invalid, and it stays invalid until InitCanvasComponent runs again.
        /// </summary>
        private void Update()
        {
            if (transform.parent != null)
            {
                if (transform.parent.gameObject != parentObject)
                {
                    parentObject = transform.parent.gameObject;
                    InitCanvasComponent();
                }
            }
            else
            {
                DisableCanvasComponent();
            }
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            if (isValidComponent)
            {
                if (canvasHandler != null || parentCanvasComponent != null)
                {
                    // Acts only on a changed localPosition. Example: a move of 0.5 units with DPI
                    // 100 adds 50 pixels to position.
                    if (lastPosition != transform.localPosition)
                    {
                        position += (transform.localPosition - lastPosition) * DPI;

                        if (isParentCanvas)
                        {
                            // Top-level elements sit at the camera distance plus zOffset, in
                            // pixels like the rest of position. The anchors lie in the canvas's
                            // own space, which shares the camera's turn and centre line, so the
                            // point is placed from the camera's space, where that distance counts.
                            position.z = (cameraHandler.cameraDistance + zOffset) * DPI;
                            transform.position = cameraHandler.transform.TransformPoint(canvasHandler.Anchors[(int)anchor] + position / DPI);
                        }
                        else
                        {
                            position.z = parentCanvasComponent.transform.position.z + zOffset;
                            // The z set above (parent world z plus zOffset) is divided by DPI here
                            // along with the rest of position, then added to the anchor's z.
                            transform.position = parentCanvasComponent.Anchors[(int)anchor] + position / DPI;
                        }

                        // Stores the snapped localPosition, so the next frame sees no change
                        // unless the object is moved again.
                        lastPosition = transform.localPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Example: a size of (200, 100) with DPI 100 puts TopLeftCorner at local (-1, 0.5) before
        /// TransformPoint maps it to world space.
        /// </summary>
        private void UpdateAnchors()
        {
            anchors[(int)AnchorPoint.TopLeftCorner] = transform.TransformPoint(new Vector3(size.x * -0.5f, size.y * 0.5f) / DPI);
            anchors[(int)AnchorPoint.TopCenter] = transform.TransformPoint(new Vector3(size.x * 0.0f, size.y * 0.5f) / DPI);
            anchors[(int)AnchorPoint.TopRightCorner] = transform.TransformPoint(new Vector3(size.x * 0.5f, size.y * 0.5f) / DPI);

            anchors[(int)AnchorPoint.MiddleLeft] = transform.TransformPoint(new Vector3(size.x * -0.5f, size.y * 0.0f) / DPI);
            anchors[(int)AnchorPoint.MiddleCenter] = transform.TransformPoint(new Vector3(size.x * 0.0f, size.y * 0.0f) / DPI);
            anchors[(int)AnchorPoint.MiddleRight] = transform.TransformPoint(new Vector3(size.x * 0.5f, size.y * 0.0f) / DPI);

            anchors[(int)AnchorPoint.BottomLeftCorner] = transform.TransformPoint(new Vector3(size.x * -0.5f, size.y * -0.5f) / DPI);
            anchors[(int)AnchorPoint.BottomCenter] = transform.TransformPoint(new Vector3(size.x * 0.0f, size.y * -0.5f) / DPI);
            anchors[(int)AnchorPoint.BottomRightCorner] = transform.TransformPoint(new Vector3(size.x * 0.5f, size.y * -0.5f) / DPI);
        }

        /// <summary>
        /// Uses the SpriteRenderer's world-space bounds when there is one, otherwise the collider's
        /// bounds if they are not zero. The Vector2 cast drops depth. With neither, size is left as
        /// it was.
        /// </summary>
        public void UpdateSize()
        {
            SpriteRenderer renderer = this.gameObject.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                size = (Vector2)(gameObject.GetComponent<Renderer>().bounds.size * DPI);
            }
            else
            {
                Collider collider = gameObject.GetComponent<Collider>();
                if (collider != null)
                {
                    if (collider.bounds.size != Vector3.zero)
                    {
                        size = (Vector2)(gameObject.GetComponent<Collider>().bounds.size * DPI);
                    }
                }
            }
        }

        public void UpdateSpriteOrder()
        {
            // A top-level component keeps its orderInLayer as set; only children derive theirs.
            if (!isParentCanvas && parentCanvasComponent != null)
            {
                orderInLayer = parentCanvasComponent.OrderInLayer + 10 + orderInLayerOffset;
            }

            SpriteRenderer renderer = this.gameObject.GetComponent<SpriteRenderer>();
            // A SpriteRenderer takes priority; TextMeshPro is used only when there is no
            // SpriteRenderer.
            if (renderer != null)
            {
                renderer.sortingOrder = orderInLayer;
            }
            else
            {
                TextMeshPro textMeshPro = this.gameObject.GetComponent<TextMeshPro>();
                if (textMeshPro != null)
                {
                    textMeshPro.sortingOrder = orderInLayer;
                }
            }
        }

        public void UpdateSpriteOrderIncursive()
        {
            UpdateSpriteOrder();

            // Descends only through children that have a CanvasComponent; a child without one
            // stops the walk into its subtree.
            for (int i = 0; i < transform.childCount; i++)
            {
                CanvasComponent childCanvasComponent = transform.GetChild(i).GetComponent<CanvasComponent>();

                if (childCanvasComponent != null)
                {
                    childCanvasComponent.UpdateSpriteOrderIncursive();
                }
            }
        }

        private void OnValidate()
        {
            // Runs on inspector edits, so changes to position, size or order show at once while
            // the component is valid.
            if (isValidComponent)
            {
                UpdatePosition();
                UpdateSize();
                UpdateSpriteOrder();
            }
        }

        /// <summary>
        /// Expects transform.parent to be set. A CanvasHandler parent makes this component top
        /// level; otherwise it needs a parent CanvasComponent or it is marked invalid.
        /// </summary>
        private void InitCanvasComponent()
        {
            canvasHandler = null;
            parentCanvasComponent = null;

            isParentCanvas = true;
            isValidComponent = true;
            canvasHandler = transform.parent.GetComponent<CanvasHandler>();

            if (canvasHandler == null)
            {
                isParentCanvas = false;
                parentCanvasComponent = transform.parent.GetComponent<CanvasComponent>();

                if (parentCanvasComponent == null)
                {
                    DisableCanvasComponent();
                }
            }

            if (cameraHandler == null)
            {
                cameraHandler = GetComponentInParent<CameraHandler>();
            }

            UpdateAnchors();
            UpdatePosition();
            UpdateSize();
            UpdateSpriteOrderIncursive();
            // Set last so that the next Update does not count the current localPosition as a move.
            lastPosition = transform.localPosition;
        }

        private void DisableCanvasComponent()
        {
            isValidComponent = false;
        }

        private void OnDrawGizmos()
        {
        }
    }
}
