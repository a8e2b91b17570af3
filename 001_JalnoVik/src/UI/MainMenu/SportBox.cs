/*
 * Sport tiles: SetSportBox turns the sport ID into a Sport enum value to pick its icon and
 * description. It then fills the inner unit box with the unit that PlayerData reports as equipped
 * for that sport. The button handler broadcasts the stored sport ID on release, finding the
 * SportBox on its own object if none was assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using CyroNix.UI.Canvas;
using CyroNix.Utility;
using JalnoVik.Data;
using TMPro;

namespace JalnoVik.UI.MainMenu
{
    public class SportBox : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer sportIcon;
        [SerializeField]
        private TextMeshPro sportText;
        [SerializeField]
        private CommonUnitBox unitBox;

        private int sportID;
        public int SportID { get { return sportID; } }

        public void SetSportBox(int _sportID)
        {
            sportID = _sportID;

            // The icon name is the enum member name plus "Icon"; an ID with no named member gives
            // the number as text, so 7 becomes "7Icon".
            string iconName = ((Sport)(sportID)).ToString() + "Icon";
            string sportDescription = CyroNix.Utility.EnumHelper.GetCustomDescription<Sport>((Sport)(sportID)).Value1;
            sportIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/sporticonbox", iconName);
            sportText.text = sportDescription;

            string unitID = PlayerData.GetEquippedUnit(sportID);
            unitBox.SetUnitBoxData(unitID, sportID);
        }
    }

    public class SportButtonHandler : CyroNix.UI.ButtonHandler
    {
        [SerializeField]
        private SportBox sportBox;

        public void SetEventName(string _eventName)
        {
            eventName = _eventName;
        }

        protected override void DoTouchUpAsButtonEvent()
        {
            if (sportBox == null)
            {
                sportBox = gameObject.GetComponent<SportBox>();
            }
            CyroNix.Utility.Messenger.Broadcast<CyroNix.UI.ButtonHandler, CyroNix.UI.ButtonState, int>(eventName, this, CyroNix.UI.ButtonState.UpAsButton, sportBox.SportID);
        }
    }
}
