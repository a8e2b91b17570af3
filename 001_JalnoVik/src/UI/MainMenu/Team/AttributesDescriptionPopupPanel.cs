/*
 * Shows a popup whose title is the detail message plus " Attributes", with three attribute names
 * and descriptions filled in for the given sport. A call made while the popup is already active
 * does nothing.
 */
using System;
using UnityEngine;
using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu.Team
{
	public class AttributesDescriptionPopupPanel : BasePopupPanel
	{
		[SerializeField]
		private	TMPro.TextMeshPro[]	attributesName;

		[SerializeField]
		private	TMPro.TextMeshPro[]	attributesDescription;

		public	AttributesDescriptionPopupPanel()
		{
		}
		
		/// <summary>
		/// Both serialized arrays need at least three entries, because each sport case writes slots
		/// 0, 1 and 2.
		/// </summary>
		public void ShowPopup(PopupDetail _popupDetail, Sport sport)
		{
			if(isPopupActive == false)
			{
				popupDetail		= _popupDetail;
				popupTextMessage.text	= popupDetail.message + " Attributes";

				// A sport with no case here leaves the texts from the previous call, or the
				// scene's defaults if there was none.
				switch(sport)
				{
				case Sport.Archery:
					attributesName[0].text = "Grip Strength";
					attributesDescription[0].text = "Steadier Crosshair";

					attributesName[1].text = "Thrusting";
					attributesDescription[1].text = "Reduces Wind Effect";

					attributesName[2].text = "Accuracy";
					attributesDescription[2].text = "Increases shooting accuracy";
					break;
				case Sport.Badminton:
					attributesName[0].text = "Footwork";
					attributesDescription[0].text = "Increases movement speed";

					attributesName[1].text = "Smash";
					attributesDescription[1].text = "Increases chance to Smash";

					attributesName[2].text = "Swing Skill";
					attributesDescription[2].text = "Decreases Shuttlecock elevation";
					break;
				case Sport.Football:
					attributesName[0].text = "Dribble Speed";
					attributesDescription[0].text = "Increases movement speed";

					attributesName[1].text = "Stamina";
					attributesDescription[1].text = "Decreases velocity drop overtime";

					attributesName[2].text = "Move Cooldown";
					attributesDescription[2].text = "Increases move cooldown duration";
					break;
				case Sport.PencakSilat:
					attributesName[0].text = "Endurance";
					attributesDescription[0].text = "Increases player’s health";

					attributesName[1].text = "Damage";
					attributesDescription[1].text = "Increases attack score";

					attributesName[2].text = "Instinct";
					attributesDescription[2].text = "Increases time limit per action";
					break;
				case Sport.PoleVault:
					attributesName[0].text = "Sprint Speed";
					attributesDescription[0].text = "Increases Speed per step";

					attributesName[1].text = "Jump Power";
					attributesDescription[1].text = "Increases Jump Height (Bonus Height)";

					attributesName[2].text = "Foot Balance";
					attributesDescription[2].text = "Decreases Penalty from staggering";
					break;
				case Sport.Rowing:
					attributesName[0].text = "Paddling Speed";
					attributesDescription[0].text = "Increases Paddling cooldown";

					attributesName[1].text = "Hydrodynamics";
					attributesDescription[1].text = "Decreases Boat deceleration";

					attributesName[2].text = "Paddling Strength";
					attributesDescription[2].text = "Increases speed per Paddling";
					break;
				case Sport.SynchronizeSwimming:
					attributesName[0].text = "Concentration";
					attributesDescription[0].text = "Increases Hints cooldown";

					attributesName[1].text = "Lung Capacity";
					attributesDescription[1].text = "Increases time limit to input moves";

					attributesName[2].text = "Memory";
					attributesDescription[2].text = "Increases cooldown to correct (maximum 3 stacks)";
					break;
				case Sport.Trampoline:
					attributesName[0].text = "Acrobatic";
					attributesDescription[0].text = "Decreases delay between designated pose";

					attributesName[1].text = "Jumping Power";
					attributesDescription[1].text = "Increases starting jump height";

					attributesName[2].text = "Rotate Skill";
					attributesDescription[2].text = "Increases rotate Speed";
					break;
				}

				// The object is enabled before the show effect starts; ActivatePopup is given as
				// the callback for the effect.
				gameObject.SetActive(true);
				DoShowEffect(ActivatePopup);
			}
		}
	}
}
