/*
 * Runs a timed tap prompt. After both spheres flicker three times (about 0.6 seconds), the
 * indicator sphere grows by 1.25 scale units per second. A click scores by how close the scale is
 * to 1.0, and reaching 1.2 ends the prompt with zero accuracy. Either way the object destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Competition.PencakSilat
{
	public class WaitingInput : MonoBehaviour
	{

		[SerializeField]
		private GameObject initialSphere;
		[SerializeField]
		private GameObject indicatorSphere;
		[SerializeField]
		private GameObject glowEffect;
		[SerializeField]
		private GameObject tapEffect;

		PencakSilatTournament gameManager;
		float size;
		float perfectSize;
		bool isInteractable;

		// Use this for initialization
		void Start ()
		{
			this.gameManager = transform.parent.GetComponent<PencakSilatTournament>();
			this.size = indicatorSphere.transform.localScale.x;
			this.perfectSize = 1.0f;
			StartCoroutine(Flicker());
		}

		void Update ()
		{
			if (isInteractable)
			{
				size += Time.deltaTime * 1.25f;
				indicatorSphere.transform.localScale = new Vector3(size, size, size);
				// The glow appears at 0.8, which is where a tap's accuracy reaches 0.
				if (size >= 0.8f && !glowEffect.activeSelf)
				{
					glowEffect.SetActive(true);
				}
				if (size >= 1.2f)
				{
					SendInputResult(0);
				}
			}
		}

		void OnMouseDown ()
		{
			if (isInteractable)
			{
				// Accuracy is 100 at scale 1.0 and falls to 0 at 0.2 away. For example, scale 0.9
				// gives (0.2 - 0.1) / 0.2 * 100 = 50.
				SendInputResult((0.2f - Mathf.Abs(size - perfectSize)) / 0.2f * 100);
			}
		}

		void SendInputResult (float accuracy)
		{
			// Above 30 means the scale was within 0.14 of 1.0. Those taps add a fixed 14.3; others
			// add nothing.
			if (accuracy > 30 && accuracy <= 100)
			{
				this.gameManager.StoreScore(14.3f);
			}
			Destroy(gameObject);
		}

		IEnumerator Flicker ()
		{
			for (int i = 0; i < 3; i++)
			{
				this.initialSphere.SetActive(false);
				this.indicatorSphere.SetActive(false);
				yield return new WaitForSeconds(0.1f);
				this.initialSphere.SetActive(true);
				this.indicatorSphere.SetActive(true);
				yield return new WaitForSeconds(0.1f);
			}
			isInteractable = true;
		}

	}
}
