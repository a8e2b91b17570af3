/*
 * Arranges child objects in a grid in local units and sizes the CanvasComponent to fit. A positive
 * column count with row <= 0 fills row by row. A positive row count with column <= 0 fills column
 * by column. Any other combination does nothing. selectionObject is left out of the grid. Update
 * relayouts only when the number of active non-selection children changes. GetLayoutPosition
 * returns a cell's world position without moving anything. SetObjectID numbers TouchableObject
 * children by child order.
 */
using UnityEngine;
using TMPro;

namespace CyroNix.UI.Canvas
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(CanvasComponent))]
    public class CanvasLayout : MonoBehaviour
    {
        [SerializeField]
        private CanvasComponent canvasComponent;
        [SerializeField]
        private GameObject selectionObject;

        [Header("")]
        [SerializeField]
        private int column;
        [SerializeField]
        private int row;
        [SerializeField]
        private float columnDistance;
        [SerializeField]
        private float rowDistance;
        [SerializeField]
        private float columnDistanceOffset;
        [SerializeField]
        private float rowDistanceOffset;

        [Header("")]
        [SerializeField]
        private CanvasComponent minimumSizeReference;
        [SerializeField]
        private Vector2 minimumSize;

        /// <summary>
        /// Grid slot of the next child to place, counted over non-selection children.
        /// </summary>
        private int objectIndex;

        /// <summary>
        /// Counts active children other than selectionObject; when the count changes, Update
        /// relayouts.
        /// </summary>
        private int childNumber, currChildNumber;

        [ContextMenu("Set Object ID")]
        private void SetObjectID()
        {
            // Counts the selection object once it is passed, so later IDs shift down by one.
            // Example: children A, Sel, B give A = 0 and B = 1. Inactive children still use an
            // index.
            int selectionNumber = 0;
            for (int i = 0; i < transform.childCount; i++)
            {

                if (transform.GetChild(i).gameObject == selectionObject)
                {
                    selectionNumber++;
                }
                if (transform.GetChild(i).GetComponent<TouchableObject>() != null)
                {
                    transform.GetChild(i).GetComponent<TouchableObject>().objectID = i - selectionNumber;
                }
            }
        }

        private void Reset()
        {
            canvasComponent = GetComponent<CanvasComponent>();
            childNumber = GetChildNumber();
            currChildNumber = childNumber;
        }

        private void OnValidate()
        {
            childNumber = GetChildNumber();
            currChildNumber = childNumber;
            LayoutPanel();
        }

        [ContextMenu("LayoutPanel")]
        private void LayoutPanel()
        {
            Vector2 minSize;
            if (minimumSizeReference != null)
            {
                // The reference size is in pixels, so it is divided by DPI; minimumSize is used
                // directly as units.
                minSize = minimumSizeReference.size / minimumSizeReference.DPI;
            }
            else
            {
                minSize = minimumSize;
            }

            // Both counts positive, or both zero or less, match neither branch and leave the
            // layout untouched.
            if (row <= 0 && column > 0)
            {
                float columnTemp = Mathf.Abs(column * columnDistance);
                // (n - 1) / column + 1 is integer ceiling division. Example: 7 children in 3
                // columns gives 6 / 3 + 1 = 3 rows. With 0 children, -1 / 3 truncates to 0, which
                // still gives 1 row. Abs keeps the size positive when distances are negative.
                float rowTemp = Mathf.Abs((((currChildNumber - 1) / column) + 1) * rowDistance);
                canvasComponent.size = Vector2.Max(new Vector2(columnTemp, rowTemp), minSize);
                // Converts the unit size back to pixels, which CanvasComponent stores.
                canvasComponent.size *= canvasComponent.DPI;
                objectIndex = 0;

                // Every child except selectionObject gets a slot here, active or not.
                for (int i = 0; i < transform.childCount; i++)
                {
                    GameObject obj = transform.GetChild(i).gameObject;

                    if (obj != selectionObject)
                    {
                        // Cell centres: index 4 with 3 columns, columnDistance 1 and rowDistance
                        // -0.5 lands at x = 1.5 and y = -0.75, plus the offsets. The child keeps
                        // its z.
                        obj.transform.localPosition = new Vector3((objectIndex % column + 0.5f) * columnDistance + columnDistanceOffset,
                        (objectIndex / column + 0.5f) * rowDistance + rowDistanceOffset, obj.transform.localPosition.z);

                        objectIndex++;
                    }
                }
            }
            else if (column <= 0 && row > 0)
            {
                // Same as the column case with the axes swapped: 7 children in 2 rows gives 4
                // columns.
                float columnTemp = Mathf.Abs((((currChildNumber - 1) / row) + 1) * columnDistance);
                float rowTemp = Mathf.Abs(row * rowDistance);
                canvasComponent.size = Vector2.Max(new Vector2(columnTemp, rowTemp), minSize);
                canvasComponent.size *= canvasComponent.DPI;
                objectIndex = 0;
                for (int i = 0; i < transform.childCount; i++)
                {

                    GameObject obj = transform.GetChild(i).gameObject;

                    if (obj != selectionObject)
                    {
                        obj.transform.localPosition = new Vector3((objectIndex / row + 0.5f) * columnDistance + columnDistanceOffset,
                        (objectIndex % row + 0.5f) * rowDistance + rowDistanceOffset, obj.transform.localPosition.z);

                        objectIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Repeats LayoutPanel's math for a single index and also rewrites canvasComponent.size as
        /// a side effect. Returns Vector3.zero when neither grid mode applies. The index is not
        /// checked against the child count.
        /// </summary>
        public Vector3 GetLayoutPosition(int index)
        {
            Vector2 minSize;
            int objIndex = index;
            if (minimumSizeReference != null)
            {
                minSize = minimumSizeReference.size / minimumSizeReference.DPI;
            }
            else
            {
                minSize = minimumSize;
            }

            if (row <= 0 && column > 0)
            {
                float columnTemp = Mathf.Abs(column * columnDistance);
                float rowTemp = Mathf.Abs((((currChildNumber - 1) / column) + 1) * rowDistance);
                canvasComponent.size = Vector2.Max(new Vector2(columnTemp, rowTemp), minSize);
                canvasComponent.size *= canvasComponent.DPI;

                return transform.TransformPoint(new Vector3((objIndex % column + 0.5f) * columnDistance + columnDistanceOffset,
                        (objIndex / column + 0.5f) * rowDistance + rowDistanceOffset, 0f));
            }
            else if (column <= 0 && row > 0)
            {
                float columnTemp = Mathf.Abs((((currChildNumber - 1) / row) + 1) * columnDistance);
                float rowTemp = Mathf.Abs(row * rowDistance);
                canvasComponent.size = Vector2.Max(new Vector2(columnTemp, rowTemp), minSize);
                canvasComponent.size *= canvasComponent.DPI;

                return transform.TransformPoint(new Vector3((objIndex / row + 0.5f) * columnDistance + columnDistanceOffset,
                        (objIndex % row + 0.5f) * rowDistance + rowDistanceOffset, 0f));
            }

            return Vector3.zero;
        }

        private int GetChildNumber()
        {
            int num = 0;

            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject != selectionObject && transform.GetChild(i).gameObject.activeSelf)
                {
                    num++;
                }
            }

            return num;
        }

        /// <summary>
        /// Runs in edit mode too. Only a change in the count triggers a relayout; reordering or
        /// editing distances needs OnValidate or the context menu.
        /// </summary>
        private void Update()
        {
            childNumber = GetChildNumber();

            if (currChildNumber != childNumber)
            {
                currChildNumber = childNumber;
                LayoutPanel();
            }
        }
    }
}
