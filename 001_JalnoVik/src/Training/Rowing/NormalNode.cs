/*
 * A single tap node. It uses the alternate sprite when moving right, and a press spawns the left
 * or right effect, scores the accuracy and removes the node. ReachCenter turns it downward and
 * fades it by 2 alpha per second; crossing y -1.23 reports it out of bounds once, and y -3.5
 * destroys it. Release does nothing.
 */
using UnityEngine;
using Messenger = CyroNix.Utility.Messenger;

namespace JalnoVik.Training.Rowing
{
        public class NormalNode : NodeBehaviourBase
        {
            [SerializeField]
            private NodeScript nodeScript;
            [SerializeField]
            private SpriteRenderer spriteRenderer;
            [SerializeField]
            private Sprite alternateColorSprite;
            [SerializeField]
            private GameObject rightNodeEffect;
            [SerializeField]
            private GameObject leftNodeEffect;

            private RowingTrainingManager gameManager;
            private float alpha;
            private bool fade;
            private bool outOfBound;

            void Start()
            {
                gameManager = nodeScript.GameManager;
                alpha = 1f;
                if (nodeScript.Direction.x == 1f)
                {
                    spriteRenderer.sprite = alternateColorSprite;
                }
            }

            void Update()
            {
                if (fade)
                {
                    alpha -= Time.deltaTime * 2f;
                    spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
                }

                // outOfBound limits NodeOB to one call; destruction is checked only on later
                // frames.
                if (transform.position.y <= -1.23f && !outOfBound)
                {
                    outOfBound = true;
                    gameManager.NodeOB(gameObject);
                }
                else if (transform.position.y <= -3.5f)
                {
                    Destroy(gameObject);
                }
            }

            public override void OnPress(float acc)
            {
                // A direction x of exactly 1 picks leftNodeEffect and anything else picks
                // rightNodeEffect; the effect spawns at the world origin under the node's parent.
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

                gameManager.ScoreCallback(acc);
                gameManager.RemoveNode(this.gameObject, true);
            }

            public override void OnRelease()
            {

            }

            public override void ReachCenter()
            {
                // Unlike CombinationNode, the node is not snapped to the origin before it turns
                // down.
                nodeScript.ChangeDirection(Vector3.down);
                fade = true;
            }
        }
    }
