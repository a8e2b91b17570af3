/*
 * Holds a thrown object's lane, score value and rigidbody for the training controller and the
 * player. It destroys the object once it falls below y -4 and can spawn a contact effect at its
 * position.
 */
using UnityEngine;

namespace JalnoVik.Training.Soccer
{
    public class ObjectController : MonoBehaviour
    {
        [SerializeField]
        private TrailRenderer trailRenderer;
        [SerializeField]
        private Rigidbody rbody;
        /// <summary>
        /// PlayerController passes this straight to ScoreCallback and treats a negative value as a
        /// hazard hit.
        /// </summary>
        [SerializeField]
        private int value;
        [SerializeField]
        private GameObject contactEffect;

        private int area;

        #region Public Fields
        public Rigidbody Rbody
        {
            get
            {
                return rbody;
            }
        }

        public int Value
        {
            get
            {
                return value;
            }
        }

        public int Area
        {
            get
            {
                return area;
            }
        }
        #endregion

        #region Monobehaviour Functions
        void Start()
        {
            // A high sorting order draws the trail over renderers with lower orders.
            trailRenderer.sortingOrder = 6990;
        }

        void Update()
        {
            if (transform.transform.position.y < -4f)
                Destroy(gameObject);
        }
        #endregion

        #region Public Methods
        public void SetArea(int receivedArea)
        {
            area = receivedArea;
        }

        public void GenerateEffect()
        {
            GameObject contactEffectClone = Instantiate(contactEffect, transform.position, Quaternion.identity);
            // The effect becomes a sibling rather than a child, so it is not destroyed along with
            // this object.
            contactEffectClone.transform.parent = transform.parent;
        }
        #endregion
    }
}
