/*
 * A rowing node drawn as two halves. Until it reaches the centre, each frame translates the paired
 * half by -2 times the node's direction and speed; ReachCenter snaps both halves to the origin,
 * sends the node down and fades them together. A press scores the given accuracy and removes the
 * node; sinking past y -1.23 reports it out of bounds once, and past -3.5 destroys it.
 */
using UnityEngine;

namespace JalnoVik.Training.Rowing
{
        public class CombinationNode : NodeBehaviourBase
        {
            [SerializeField]
            private NodeScript nodeScript;
            [SerializeField]
            private SpriteRenderer spriteRenderer;
            [SerializeField]
            private GameObject pairedNode;
            [SerializeField]
            private SpriteRenderer pairedSprite;
            [SerializeField]
            private GameObject nodeEffect;

            private RowingTrainingManager gameManager;
            private float alpha;
            private bool fade;
            private bool outOfBound;

            void Start()
            {
                gameManager = nodeScript.GameManager;
                alpha = 1f;
            }

            void Update()
            {
                if (fade)
                {
                    // Alpha drops by 2 per second, so the halves vanish 0.5 s after fading starts;
                    // the paired sprite copies the whole colour.
                    alpha -= Time.deltaTime * 2f;
                    spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
                    pairedSprite.color = spriteRenderer.color;
                }
                else
                {
                    pairedNode.transform.Translate(nodeScript.Direction * -2f * nodeScript.Speed * Time.deltaTime);
                }

                // outOfBound lets NodeOB fire only once; the else-if then handles destruction on
                // later frames.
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
                // The effect spawns at the world origin under the node's parent.
                GameObject effect = Instantiate(nodeEffect, Vector3.zero, Quaternion.identity);
                effect.transform.parent = this.transform.parent;
                gameManager.ScoreCallback(acc);
                Debug.Log("ASD");
                gameManager.RemoveNode(this.gameObject, true);
            }

            public override void OnRelease()
            {

            }

            public override void ReachCenter()
            {
                transform.position = Vector3.zero;
                pairedNode.transform.position = Vector3.zero;
                nodeScript.ChangeDirection(Vector3.down);
                fade = true;
            }
        }
    }
