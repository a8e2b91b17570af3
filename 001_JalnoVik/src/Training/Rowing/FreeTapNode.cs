/*
 * A free-tap node with two mirrored halves. Before the centre, the paired half translates opposite
 * to the node; ReachCenter snaps both to the origin, stops the node, and starts the two tails and
 * connecting lines moving in opposite directions. Every press while the node is alive counts up
 * and reports scaled accuracy with the running count. When the tail reaches x = 0, the final count
 * goes to FreeNodeFinish and the node is removed.
 */
using UnityEngine;
using Messenger = CyroNix.Utility.Messenger;

namespace JalnoVik.Training.Rowing
{
        public class FreeTapNode : NodeBehaviourBase
        {
            [SerializeField]
            private NodeScript nodeScript;
            [SerializeField]
            private GameObject pairedNode;
            [SerializeField]
            private GameObject connectingLine;
            [SerializeField]
            private GameObject tail;
            [SerializeField]
            private GameObject pairedConnectingLine;
            [SerializeField]
            private GameObject pairedTail;
            [SerializeField]
            private GameObject nodeEffect;

            private RowingTrainingManager gameManager;
            private Vector3 tailDirection;
            private bool tailMoving;
            private int amountPressed;

            void Start()
            {
                gameManager = nodeScript.GameManager;
            }

            void Update()
            {
                if (!tailMoving)
                {
                    pairedNode.transform.Translate(nodeScript.Direction * -2f * nodeScript.Speed * Time.deltaTime);
                }
                else
                {
                    tail.transform.Translate(tailDirection * nodeScript.Speed * Time.deltaTime);
                    // The line widens by 0.58 per second in the tail's direction; the paired line
                    // mirrors it with the opposite sign.
                    connectingLine.transform.localScale += Vector3.right * 0.58f * tailDirection.x * Time.deltaTime;
                    pairedTail.transform.Translate(-tailDirection * nodeScript.Speed * Time.deltaTime);
                    pairedConnectingLine.transform.localScale += Vector3.right * 0.58f * tailDirection.x * Time.deltaTime * -1;

                    // Stops only when tailDirection.x is exactly 1 or -1 and the tail has crossed
                    // x = 0 in that direction.
                    if ((tail.transform.position.x <= 0f && tailDirection.x == -1) || (tail.transform.position.x >= 0f && tailDirection.x == 1))
                    {
                        tailMoving = false;
                        tail.transform.position = new Vector3(0f, 0f, 0.15f);
                        gameManager.FreeNodeFinish(amountPressed);
                        gameManager.RemoveNode(this.gameObject, true);
                    }

                }
            }

            public override void OnPress(float acc)
            {
                GameObject effect = Instantiate(nodeEffect, Vector3.zero, Quaternion.identity);
                effect.transform.parent = this.transform.parent;
                amountPressed++;
                // Accuracy is scaled by 0.05, so 100 becomes 5.
                gameManager.FreeTap(acc * 0.05f, amountPressed);
            }

            public override void OnRelease()
            {

            }

            public override void ReachCenter()
            {
                transform.position = Vector3.zero;
                pairedNode.transform.position = Vector3.zero;
                tailMoving = true;
                // The direction is copied before ChangeDirection is called, so the tail keeps the
                // node's old heading.
                tailDirection = nodeScript.Direction;
                nodeScript.ChangeDirection(Vector3.zero);
            }
        }
    }
