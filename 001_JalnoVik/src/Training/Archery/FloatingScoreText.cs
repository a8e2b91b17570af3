/*
 * Drifts a score label up and sideways while fading it. It starts fading at once and is
 * deactivated 0.3 s after Start, so the alpha drops by about 0.6 from its starting value.
 */
using UnityEngine;
using System.Collections;
using TMPro;

namespace JalnoVik.Training.Archery 
{
	public class FloatingScoreText : MonoBehaviour 
	{
		[SerializeField] private TextMeshPro textComponent;
		private int floatingX;
		private float alpha;
		private bool isFloating;

		private void Start() 
		{
			// The integer range excludes 2, giving a drift of -1, 0 or 1.
			floatingX = Random.Range(-1, 2);
			alpha = textComponent.color.a;
			StartCoroutine(FloatingText());
		}

		private void FixedUpdate() 
		{
			transform.Translate(new Vector2(floatingX, 1) * 2f * Time.deltaTime);

			if (isFloating)
			{
				alpha -= Time.deltaTime * 2f;
				textComponent.color = new Color(textComponent.color.r, textComponent.color.g, textComponent.color.b, alpha);
			}
		}

		private IEnumerator FloatingText()
		{
			isFloating = true;
			yield return new WaitForSeconds(0.3f);
			this.gameObject.SetActive(false);
		}
	}
}
