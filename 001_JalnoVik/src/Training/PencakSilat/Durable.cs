/*
 * Makes an enemy guard briefly when hit: speed changes by -4, its attack stops and the guard
 * animation plays, then after 0.75 s speed changes by 9 and it returns to idle.
 */
using CyroNix.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Training.PencakSilat
{
    public class Durable : EnemyBehaviourBase
    {
        [SerializeField]
        private EnemyScript enemyScript;

        #region Public Methods
        public override void OnAttack()
        {

        }

        public override void OnHit()
        {
            enemyScript.ChangeSpeed(-4f);
            enemyScript.StopAttack();
            enemyScript.PlayAnim("PencakSilatEnemyGuard");
            // Each hit starts its own coroutine, so rapid hits leave several pending restores.
            StartCoroutine(StaggerKnockback());
        }
        #endregion

        #region Coroutines
        IEnumerator StaggerKnockback()
        {
            yield return new WaitForSeconds(0.75f);
            enemyScript.ChangeSpeed(9f);
            enemyScript.PlayAnim("PencakSilatIdle");
        }
        #endregion
    }
}
