/*
 * Shows one nation on the conquest map: SetupConquestNationPanel loads its flag from an asset
 * bundle, sets its name from the CountryCode description, toggles the lock overlay and fills the
 * medal text, while OnValidate keeps the overlay matching isLocked in the Editor.
 */
using UnityEngine;
using TMPro;
using JalnoVik.Data;
using CyroNix;
using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu.Conquest 
{
    public class ConquestNationPanel : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer mapFlag;

        [SerializeField]
        private SpriteRenderer medalSprite;

        [SerializeField]
        private TextMeshPro medalText;

        [SerializeField]
        private TextMeshPro nationNameText;

        [SerializeField]
        private GameObject lockedComponent;

        private int nationID;
        public int NationID
        {
            get { return nationID; }
        }
        public bool isLocked = true;
        public bool IsLocked
        {
            get { return isLocked; }
        }

        public void SetupConquestNationPanel(int conquestNationality, int conquestMedalNeeded, bool locked)
        {
            nationID = conquestNationality;

            // The flag sprite key is the CountryCode enum name, so conquestNationality should map
            // to a defined enum value.
            mapFlag.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquestmap", ((CountryCode)nationID).ToString());
            nationNameText.text = EnumHelper.GetDescriptionValue<CountryCode>((CountryCode)nationID);
            isLocked = locked;
            lockedComponent.SetActive(isLocked);

            if (isLocked)
            {
                // A locked nation shows only the medal requirement, e.g. 5 gives "5".
                medalText.text = string.Empty + conquestMedalNeeded;
            }
            else
            {
                // An unlocked nation shows progress, e.g. 3 of 10 missions gives "3/10".
                medalText.text = PlayerData.GetCountryCompletedMission(nationID) + "/" + ConquestData.GetTotalMissionByCountry(nationID);
            }
        }

        private void OnValidate()
        {
            lockedComponent.SetActive(isLocked);
        }
    }
}
