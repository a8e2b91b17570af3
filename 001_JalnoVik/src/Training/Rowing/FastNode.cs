/*
 * A node that does not use NodeBehaviourBase. It slides horizontally toward x = 0 at 7 units per
 * second from whichever side it spawns on, then snaps to the origin and sinks at 4 units per
 * second while fading. Crossing y -1.23 reports it to the RowingTrainingManager on its
 * grandparent, and y -3.5 destroys it.
 */
using UnityEngine;

namespace JalnoVik.Training.Rowing
{
    public class FastNode : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private int direction;
        private float alpha;
        private bool nodeDescend;

        void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            alpha = 1f;

            // A spawn at exactly x = 0 gets direction -1, and the centre check then triggers on
            // the first frame.
            if (transform.position.x < 0f)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }
        }

        void Update()
        {
            if (!nodeDescend)
            {
                transform.Translate(Vector3.right * direction * 7f * Time.deltaTime);
            }
            else
            {
                transform.Translate(Vector3.down * 4f * Time.deltaTime);
                alpha -= Time.deltaTime * 2f;
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
            }

            if (transform.position.y < -1.23f && direction != 0)
            {
                transform.parent.transform.parent.GetComponent<RowingTrainingManager>().NodeOB(gameObject);
                // Zero marks the node as reported and also stops the centre check below from
                // matching.
                direction = 0;
            }
            else if (transform.position.y <= -3.5f)
            {
                Destroy(gameObject);
            }

            if ((transform.position.x >= 0 && direction == 1) || (transform.position.x <= 0 && direction == -1))
            {
                if (!nodeDescend)
                {
                    transform.position = new Vector3(0f, 0f, 0f);
                    nodeDescend = true;
                }
            }
        }

    }
}
