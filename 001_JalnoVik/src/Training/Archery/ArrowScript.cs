/*
 * Moves a fired arrow forward every physics step, slowing to a fifth of its speed past z = 1.35,
 * and casts a 0.8-long ray ahead every frame. A ray hit marks the target as not alive, notifies
 * it, spawns the hit effect beside the arrow and destroys the arrow after 0.5 s. An arrow reaching
 * z = 5 unscored reports a miss to the parent ArcheryTraining and is destroyed.
 */
using UnityEngine;
using CyroNix.Utility;

namespace JalnoVik.Training.Archery 
{
	public class ArrowScript : MonoBehaviour 
	{
		[SerializeField] private GameObject effect;
		[SerializeField] private float speed;
		private RaycastHit rayHit;
		private bool hit;
		/// <summary>
		/// Set on a hit, so an arrow still flying during its 0.5 s destroy delay does not also
		/// report a miss.
		/// </summary>
		private bool hitOnce;

		private void FixedUpdate() 
		{
			if (transform.position.z < 1.35f)
			{
				transform.Translate(Vector3.forward * speed * Time.deltaTime);
			}
			else
			{
				transform.Translate(Vector3.forward * speed * 0.2f * Time.deltaTime);
			}
		}

		private void Update() 
		{
			if (transform.position.z >= 5 && !hitOnce)
			{
				if (!hit)
					transform.parent.GetComponent<ArcheryTraining>().ScoreCallback(-1);
				Destroy(gameObject);
			}

			if (Physics.Raycast(transform.position, transform.forward, out rayHit, 0.8f))
			{
				hit = true;
				if(hit)
				{
					hit = false;
					hitOnce = true;
					rayHit.collider.GetComponent<ArcheryTarget>().isAlive = false;
					rayHit.collider.GetComponent<ArcheryTarget>().TargetHitted(gameObject.transform);
					GameObject newEffect = Instantiate(effect, transform.position, Quaternion.identity);
					newEffect.transform.parent = transform.parent;
					Destroy(gameObject, 0.5f);
				}
			}
		}
	}
}
