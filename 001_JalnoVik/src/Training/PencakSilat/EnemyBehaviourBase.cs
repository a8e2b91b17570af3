/*
 * Shared contract for enemy reactions: each subclass supplies its attack and on-hit behaviour.
 */
using UnityEngine;

namespace JalnoVik.Training.PencakSilat
{
    public abstract class EnemyBehaviourBase : MonoBehaviour
    {
        #region Public Methods
        public abstract void OnAttack();
        public abstract void OnHit();
        #endregion
    }
}
