/*
 * Hides this marker once its x reaches or crosses zero from the side it started on. The starting x
 * is captured in Start, and a marker that starts exactly at x=0 is never hidden.
 */
using UnityEngine;

namespace JalnoVik.Training.Rowing
{
    public class RowingNodeMarkings : MonoBehaviour
    {
        private float initialPosition;
        // Use this for initialization
        void Start()
        {
            initialPosition = this.transform.position.x;
        }

        // Update is called once per frame
        void Update()
        {
            if ((initialPosition < 0 && this.transform.position.x >= 0) || (initialPosition > 0 && this.transform.position.x <= 0))
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
