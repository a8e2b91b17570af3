/*
 * While in the Normal state, destroys any log or stone obstacle that enters this trigger, matched
 * by the names RowingLevelManager gives them. Other states do nothing.
 */
using UnityEngine;

namespace JalnoVik.Competition.Rowing
{
    public class RowingTrigger : MonoBehaviour
    {
        [SerializeField] private TriggerState triggerState;

        private void OnTriggerEnter(Collider other)
        {
            switch (triggerState)
            {
                case TriggerState.Normal:
                    if (other.gameObject.name == "KayakWood" || other.gameObject.name == "KayakStone")
                    {
                        Destroy(other.gameObject);
                    }
                    break;
            }
        }
    }
}
