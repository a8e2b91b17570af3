/*
 * Spawns and places the 3D model of one gym equipment item for a linked character. SetGymEquipment
 * clears any earlier models through Reset and loads the prefab from the "others/gym" bundle by
 * enum name. It instantiates the prefab under this transform, with a second copy for dumbbells,
 * and for hand-held items reparents this controller to a hand dummy. It starts any Animation on
 * items that have one, then applies position, scale and rotation in that order. The helpers share
 * the current equipment and linked character fields.
 */
using CyroNix.UI.Canvas;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Gym
{
    public class GymEquipmentController : MonoBehaviour
    {
        [SerializeField]
        CanvasComponent canvasComponent;

        GameObject gymEquipmentObject;
        /// <summary>
        /// Only assigned for Dumbell, where it holds the left-hand copy.
        /// </summary>
        GameObject additionalGymEquipmentObject;
        /// <summary>
        /// Only set for GripStrengthener, JumpRope and MiniTrampoline, so PlayAnimation does
        /// nothing for other equipment.
        /// </summary>
        Animation gymEquipmentAnimation;
        Character.CharacterController currLinkedCharacter;
        GymEquipment currGymEquipment;

        /// <summary>
        /// Destroys the spawned models and clears the references but leaves this transform's parent
        /// unchanged, so after a hand-held item the controller stays under the hand dummy until the
        /// next item reparents it. Unity's Destroy takes effect at the end of the frame.
        /// </summary>
        public void Reset()
        {
            if(gymEquipmentObject != null)
            {
                Destroy(gymEquipmentObject);
            }

            if(additionalGymEquipmentObject != null)
            {
                Destroy(additionalGymEquipmentObject);
            }

		    gymEquipmentAnimation = null;
		    currLinkedCharacter = null;
		    currGymEquipment = GymEquipment.Null;
        }

        public void PlayAnimation()
        {
            if(gymEquipmentAnimation != null)
            {
                gymEquipmentAnimation.Play();
            }
        }

        public void SetGymEquipment(GymEquipment gymEquipment, Character.CharacterController linkedCharacter)
        {
            Reset();
            currGymEquipment = gymEquipment;
            currLinkedCharacter = linkedCharacter;

            GameObject gymEquipmentPrefab = CyroNix.AssetBundleManager.RequestAsset<GameObject>("others/gym", gymEquipment.ToString());

            // The value must be one of the listed cases; under the default branch
            // gymEquipmentObject stays null after Reset, and the localPosition line below throws.
            switch (gymEquipment)
            {
                case GymEquipment.DipStation:
                    gymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);
                    break;
                case GymEquipment.Dumbell:
                    gymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);
                    // Both copies start under this controller, then the controller moves to the
                    // right hand dummy, carrying the first copy with it, and the second copy moves
                    // to the left hand dummy.
                    additionalGymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);
                    transform.SetParent(currLinkedCharacter.GetRightHandDummy());
                    additionalGymEquipmentObject.transform.SetParent(currLinkedCharacter.GetLeftHandDummy());
                    break;
                case GymEquipment.GripStrengthener:
                    gymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);
                    transform.SetParent(currLinkedCharacter.GetRightHandDummy());

                    gymEquipmentAnimation = gymEquipmentObject.GetComponent<Animation>();
                    gymEquipmentAnimation.Play();
                    break;
                case GymEquipment.JumpRope:
                    gymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);

			        gymEquipmentAnimation = gymEquipmentObject.GetComponent<Animation>();
                    gymEquipmentAnimation.Play();
                    break;
                case GymEquipment.MiniTrampoline:
                    gymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);

                    gymEquipmentAnimation = gymEquipmentObject.GetComponent<Animation>();
                    gymEquipmentAnimation.Play();
                    break;
                case GymEquipment.PunchingBag:
                    gymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);
                    break;
                case GymEquipment.Treadmill:
                    gymEquipmentObject = Instantiate(gymEquipmentPrefab, transform);
                    break;
                default:
                    break;
            }

            // The model sits at the controller's origin, so the per-equipment offsets below are
            // applied to the controller itself.
            gymEquipmentObject.transform.localPosition = Vector3.zero;
            SetPosition();
            SetScale();
            SetEulerAngles();
        }

        private void SetPosition()
        {
            // Scale is set to one before positioning, and SetScale then sets the final value.
            transform.localScale = Vector3.one;
            if(currGymEquipment == GymEquipment.Dumbell)
            {
                transform.localPosition = new Vector3(0f, 0f, 0f);
                additionalGymEquipmentObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            else if (currGymEquipment == GymEquipment.GripStrengthener)
            {
                transform.localPosition = new Vector3(0.01f, 0.01f, 0.05f);
            }
            else
            {
                // Floor equipment is offset 3 units down and 2 units along negative z from its
                // parent.
                transform.localPosition = new Vector3(0f, -3f, -2f);
            }
        }

        private void SetScale()
        {
            if(currGymEquipment == GymEquipment.Dumbell)
            {
                transform.localScale = Vector3.one;
                additionalGymEquipmentObject.transform.localScale = Vector3.one;
            }
            else if (currGymEquipment == GymEquipment.GripStrengthener)
            {
                transform.localScale = Vector3.one;
            }
            else if(currGymEquipment == GymEquipment.Treadmill)
            {
                // Treadmill is doubled in size, and other floor equipment is scaled by 2.5.
                transform.localScale = Vector3.one * 2f;
            }
            else
            {
                transform.localScale = Vector3.one * 2.5f;
            }
        }

        private void SetEulerAngles()
        {
            // A world yaw of 180 degrees is set first. The hand-held branches then overwrite it
            // with local angles, so it only remains for floor equipment.
            transform.eulerAngles = new Vector3(0f, 180f, 0f);
            if(currGymEquipment == GymEquipment.Dumbell)
            {
                transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                additionalGymEquipmentObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
            else if(currGymEquipment == GymEquipment.GripStrengthener)
            {
                // The grip strengthener gets a fixed tilt relative to the right-hand dummy it is
                // parented to.
                transform.localEulerAngles = new Vector3(-10f, -70f, -35f);
            }
        }
    }
}
