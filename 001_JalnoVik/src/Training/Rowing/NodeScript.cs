using UnityEngine;

namespace JalnoVik.Training.Rowing
{
    /// <summary>
    /// Moves a rowing note toward the centre: a note spawned left of x 0 travels right and one
    /// spawned right travels left, at Speed units per second. When it reaches x 0 the note's
    /// behaviour gets ReachCenter once; the behaviour then turns it down or stops it through
    /// ChangeDirection, so the centre check does not fire again.
    /// </summary>
    public class NodeScript : MonoBehaviour
    {
        [SerializeField]
        private float speed = 4f;

        private RowingTrainingManager gameManager;
        private NodeBehaviourBase nodeBehaviour;
        private Vector3 direction;

        /// <summary>
        /// Looked up on first use, because the manager parents the note under its node parent only
        /// after it is instantiated.
        /// </summary>
        public RowingTrainingManager GameManager
        {
            get
            {
                if (gameManager == null)
                {
                    gameManager = GetComponentInParent<RowingTrainingManager>();
                }
                return gameManager;
            }
        }

        /// <summary>
        /// Exactly Vector3.right or Vector3.left until ChangeDirection, so behaviours can test
        /// Direction.x == 1 to know the note came from the left.
        /// </summary>
        public Vector3 Direction { get { return direction; } }
        public float Speed { get { return speed; } }

        void Awake()
        {
            nodeBehaviour = GetComponent<NodeBehaviourBase>();

            // The spawn position is set before Awake, so it tells which side the note came from.
            if (transform.position.x < 0f)
            {
                direction = Vector3.right;
            }
            else
            {
                direction = Vector3.left;
            }
        }

        void Update()
        {
            transform.Translate(direction * speed * Time.deltaTime);

            if ((direction.x == 1f && transform.position.x >= 0f) || (direction.x == -1f && transform.position.x <= 0f))
            {
                nodeBehaviour.ReachCenter();
            }
        }

        /// <summary>
        /// Vector3.down makes the note fall, Vector3.zero holds it where it is.
        /// </summary>
        public void ChangeDirection(Vector3 newDirection)
        {
            direction = newDirection;
        }
    }
}
