/*
 * Runs a three-arrow swipe prompt. At start it picks a random direction for each arrow, rotates
 * the arrow to match, and subscribes to a swipe message channel. A Down event records the touch
 * origin. Each Moved event classifies the drag by its larger axis and, when that direction matches
 * the current arrow, moves on to the next arrow. After the last match it reports success to the
 * parent's tournament controller and destroys itself, and OnDestroy then removes the listener.
 */
using UnityEngine;
using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.Competition.PencakSilat
{
	public class SwipeInput : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] arrowParent;
		[SerializeField]
		private GameObject tapEffect;

		private PencakSilatTournament gameManager;
		private Vector2 initialTouchPosition;
		private int tapAmount;
		private int maxTap;
		private string inputDirection;
		/// <summary>
		/// Only the first maxTap slots are filled and read. arrowParent needs at least maxTap
		/// entries because tapAmount indexes it directly.
		/// </summary>
		private string[] intendedDirection = new string[9];

		// Use this for initialization
		void Start ()
		{
			this.gameManager = transform.parent.GetComponent<PencakSilatTournament>();
			maxTap = 3;
			for (int i = 0; i < maxTap; i++)
			{
				// Random.Range with int arguments excludes the upper bound, so this yields 0 to 3,
				// one case per direction.
				switch (Random.Range(0, 4))
				{
				case 0:
					intendedDirection[i] = "left";
					arrowParent[i].transform.rotation = Quaternion.Euler(0, 0, 90);
					break;
				case 1:
					intendedDirection[i] = "right";
					arrowParent[i].transform.rotation = Quaternion.Euler(0, 0, 270);
					break;
				case 2:
					// Up keeps the arrow's existing rotation; the other cases turn it 90, 180 or
					// 270 degrees about z.
					intendedDirection[i] = "up";
					break;
				case 3:
					intendedDirection[i] = "down";
					arrowParent[i].transform.rotation = Quaternion.Euler(0, 0, 180);
					break;
				}
			}
			Messenger.AddListener<ButtonHandler, ButtonState>("SwipeInputEvent", SwipeInputHandler);
		}

		void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>("SwipeInputEvent", SwipeInputHandler);
		}

		private void SwipeInputHandler(ButtonHandler eventObject, ButtonState buttonState)
		{
			if (buttonState == ButtonState.Down)
			{
				this.initialTouchPosition = eventObject.currPos;
			}
			else if (buttonState == ButtonState.Moved)
			{
				// The axis with the larger movement wins, and on a tie the vertical branch runs.
				// For example, a drag from (0,0) to (30,-10) gives 30 > 10, so right. If the drag
				// has not moved on the chosen axis, inputDirection keeps its previous value.
				if (Mathf.Abs(this.initialTouchPosition.x - eventObject.currPos.x) > Mathf.Abs(this.initialTouchPosition.y - eventObject.currPos.y))
				{
					if (this.initialTouchPosition.x < eventObject.currPos.x)
					{
						inputDirection = "right";
					}
					else if (this.initialTouchPosition.x > eventObject.currPos.x)
					{
						inputDirection = "left";
					}
				}
				else
				{
					if (this.initialTouchPosition.y < eventObject.currPos.y)
					{
						inputDirection = "up";
					}
					else if (this.initialTouchPosition.y > eventObject.currPos.y)
					{
						inputDirection = "down";
					}
				}
				// Checked on every Moved event, so one long drag can advance several arrows if
				// it keeps matching. A wrong direction is ignored, not penalised.
				if (inputDirection == intendedDirection[tapAmount])
				{
					tapAmount++;
					GameObject tapFx = Instantiate(tapEffect, arrowParent[tapAmount - 1].transform.position, Quaternion.identity);
					// The effect is parented to the grandparent, not to this object, so it is not
					// removed by the Destroy below.
					tapFx.transform.parent = transform.parent.transform.parent;
					if (tapAmount >= maxTap)
					{
						this.gameManager.InputSuccessful(true);
						Destroy(gameObject);
					}
					else
					{
						// Hide the matched arrow and show the first child of the next one.
						arrowParent[tapAmount - 1].SetActive(false);
						arrowParent[tapAmount].transform.GetChild(0).gameObject.SetActive(true);
					}
				}
			}
		}

	}
}
