/*
 * Draws the mouse stroke with a LineRenderer and, on release, hands its points to
 * TrampolineGestureRecognizer, then passes the result to the trampoline manager. Pressing the left
 * button starts a new stroke and holding it adds points. Releasing clears both the line and the
 * point list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProtoLineDrawer : MonoBehaviour {

    private struct myLine
    {
        public Vector3 StartPoint;
        public Vector3 EndPoint;
    };

    private LineRenderer line;
    private bool isMousePressed;
    private List<Vector3> pointsList;
    private Vector3 mousePos;
    [SerializeField]
    private JalnoVik.Competition.Trampoline.TrampolineTournamentManager trampolineManager;

    void Awake () {
        // Get line renderer component
        line = transform.GetComponent<LineRenderer>();
        isMousePressed = false;
        pointsList = new List<Vector3>();
    }

    // Update is called once per frame
    void Update ()
    {

        if (Input.GetMouseButtonDown(0))
        {
            isMousePressed = true;
            line.SetVertexCount(0);
            pointsList.RemoveRange(0, pointsList.Count);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Release();
        }

        if (isMousePressed)
        {

            mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Points are flattened to z = -1. A point is added only if x is above the fixed bound
            // and no exactly equal point is already stored, so holding the mouse still adds
            // nothing.
            mousePos.z = -1f;
            if (!pointsList.Contains(mousePos) && mousePos.x > -10004.32f)
            {
                pointsList.Add(mousePos);
                line.SetVertexCount(pointsList.Count);
                line.SetPosition(pointsList.Count - 1, pointsList[pointsList.Count - 1]);
            }
        }
    }

    void Release()
    {
        isMousePressed = false;
        // The finished stroke reaches the trampoline as a gesture name, ignored while drawing is off.
        trampolineManager.CheckGesture(JalnoVik.Competition.Trampoline.TrampolineGestureRecognizer.Recognize(pointsList));
        line.SetVertexCount(0);
        pointsList.RemoveRange(0, pointsList.Count);
    }
}
