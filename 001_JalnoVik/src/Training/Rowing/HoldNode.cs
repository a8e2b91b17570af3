/*
 * A hold node whose head stops where it is pressed or at the centre; its tail then slides toward
 * the head along the old direction while the connecting line grows. A press before the centre
 * scores the press accuracy, and a press within the 0.2 s window after the centre scores the
 * decaying bonus. A release scores by how close the tail is to the head, within RangeThreshold,
 * and destroys the node; a far release or a missed press scores 0 and greys the tail and line.
 */
using UnityEngine;
using Messenger = CyroNix.Utility.Messenger;

namespace JalnoVik.Training.Rowing
{
        public class HoldNode : NodeBehaviourBase
        {
            [SerializeField]
            private NodeScript nodeScript;
            [SerializeField]
            private SpriteRenderer spriteRenderer;
            [SerializeField]
            private Sprite alternateColorSprite;
            [SerializeField]
            private Sprite alternateColorLine;
            [SerializeField]
            private GameObject connectingLine;
            [SerializeField]
            private GameObject tail;
            [SerializeField]
            private GameObject rightNodeEffect;
            [SerializeField]
            private GameObject leftNodeEffect;

            private RowingTrainingManager gameManager;
            private Vector3 tailDirection;
            private bool headPressed;
            private bool tailMoving;
            private float headXposition;
            private float tailRange;
            private float accBonus;

            void Start()
            {
                gameManager = nodeScript.GameManager;

                if (nodeScript.Direction.x == 1f)
                {
                    tail.transform.Translate(Vector3.left * 11.2f);
                    connectingLine.transform.localScale -= Vector3.right * 2f;
                    spriteRenderer.sprite = alternateColorSprite;

                    tail.GetComponent<SpriteRenderer>().sprite = alternateColorSprite;
                    connectingLine.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = alternateColorLine;
                }

            }

            void Update()
            {
                if (tailMoving)
                {
                    tail.transform.Translate(tailDirection * nodeScript.Speed * Time.deltaTime);
                    // The line's x scale grows by 0.7 per second times the tail's x direction.
                    connectingLine.transform.localScale += Vector3.right * 0.7f * tailDirection.x * Time.deltaTime;

                    // Arrival at the head only matches when tailDirection.x is exactly 1 or -1.
                    if ((tail.transform.position.x <= headXposition && tailDirection.x == -1) || (tail.transform.position.x >= headXposition && tailDirection.x == 1))
                    {
                        tailMoving = false;
                        tail.transform.position = new Vector3(headXposition, 0f, 0.15f);

                        // A held head gets a fresh 100 bonus that starts decaying; a node that is
                        // not held is destroyed at once.
                        if (headPressed)
                        {
                            accBonus = 100f;
                        }
                        else
                        {
                            Destroy(gameObject);
                        }
                    }
                }

                // accBonus falls by 500 per second, so 100 lasts 0.2 s; a press 0.1 s after the
                // centre scores 50.
                if (accBonus > 0f)
                {
                    accBonus -= 500 * Time.deltaTime;
                    if (accBonus < 0f)
                    {
                        accBonus = 0f;
                        // The bonus ran out with no press: score a miss, remove the node from the
                        // manager and grey it; it stays until its tail reaches the head.
                        if (!headPressed)
                        {
                            gameManager.ScoreCallback(0f);
                            gameManager.RemoveNode(this.gameObject, false);
                            Deactivate();
                        }
                        else if (!tailMoving)
                        {
                            gameManager.ScoreCallback(0f);
                            Destroy(gameObject);
                        }
                    }
                }
            }

            public override void OnPress(float acc)
            {
                if (nodeScript.Direction.x == 1f)
                {
                    GameObject effect = Instantiate(leftNodeEffect, Vector3.zero, Quaternion.identity);
                    effect.transform.parent = this.transform.parent;
                }
                else
                {
                    GameObject effect = Instantiate(rightNodeEffect, Vector3.zero, Quaternion.identity);
                    effect.transform.parent = this.transform.parent;
                }

                // Before the centre, the press itself stops the head and starts the tail, and the
                // tap accuracy is scored.
                if (!tailMoving)
                {
                    TailMoves();
                    gameManager.ScoreCallback(acc);
                }
                else
                {
                    // After ReachCenter the head is already stopped, so the score is whatever
                    // remains of the decaying bonus.
                    gameManager.ScoreCallback(accBonus);
                }

                // The node stays alive here; OnRelease, the bonus timer or the tail's arrival ends
                // it later.
                gameManager.RemoveNode(this.gameObject, false);
                headPressed = true;
            }

            public override void OnRelease()
            {
                // The distance in x between the tail and where the head stopped.
                tailRange = Mathf.Abs(tail.transform.position.x - headXposition);

                if (tailRange <= gameManager.RangeThreshold)
                {
                    if (nodeScript.Direction.x == 1f)
                    {
                        GameObject effect = Instantiate(leftNodeEffect, Vector3.zero, Quaternion.identity);
                        effect.transform.parent = this.transform.parent;
                    }
                    else
                    {
                        GameObject effect = Instantiate(rightNodeEffect, Vector3.zero, Quaternion.identity);
                        effect.transform.parent = this.transform.parent;
                    }

                    // Linear closeness score: threshold 2 and range 0.5 give (2 - 0.5) * 100 / 2 =
                    // 75; range 0 gives 100.
                    gameManager.ScoreCallback((gameManager.RangeThreshold - tailRange) * 100 / gameManager.RangeThreshold);
                    Destroy(gameObject);
                }
                else
                {
                    gameManager.ScoreCallback(0f);
                    Deactivate();
                    // Clearing headPressed makes the tail's arrival destroy the node.
                    headPressed = false;
                }
            }

            public override void ReachCenter()
            {
                TailMoves();
                // Reaching the centre unpressed opens the 100-point bonus window.
                accBonus = 100f;
            }

            private void TailMoves()
            {
                tailMoving = true;
                // The head's x at this moment is where the tail stops and what OnRelease measures
                // from.
                headXposition = transform.position.x;
                tailDirection = nodeScript.Direction;
                nodeScript.ChangeDirection(Vector3.zero);
            }

            private void Deactivate()
            {
                // Greys the tail and line to 0.3 to mark a missed hold.
                tail.GetComponent<SpriteRenderer>().color = new Color(.3f, .3f, .3f);
                connectingLine.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(.3f, .3f, .3f);
            }
        }
    }
