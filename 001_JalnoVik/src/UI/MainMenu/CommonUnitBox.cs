/*
 * Unit tiles: a box keeps the UnitData it was given, or looks it up by unit and sport ID, and
 * draws it through UnitBox. Its button handler broadcasts the unit's ID on release, finding the
 * box on its own object if none was assigned.
 */
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu
{
    public class CommonUnitBox : UnitBox
    {
        private UnitData unitData;
        /// <summary>
        /// Reads the stored UnitData, so a Set call must come first.
        /// </summary>
        public string UnitID { get { return unitData.UnitID; } }

        public void SetUnitBoxData(string unitID, int sportID)
        {
            unitData = PlayerData.GetUnit(unitID, sportID);
            SetUnitBox(unitData);
        }

        public void SetUnitBoxData(UnitData _unitData)
        {
            unitData = _unitData;
            SetUnitBox(unitData);
        }

        public void SetPromotedUnitBoxData(UnitData _unitData)
        {
            SetUnitBoxData(_unitData);
            if (unitRank != null)
            {
                // Shows the next rank up: a unit whose Rank has value 2 gets the sprite for rank
                // value 3 plus "Team", and the level shown restarts at 1.
                unitRank.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/rank", ((UnitRank)((int)unitData.Rank + 1)) + "Team");
            }
            if (levelText != null)
            {
                levelText.text = "1";
            }
        }
    }

    public class CommonUnitButtonHandler : CyroNix.UI.ButtonHandler
    {
        [SerializeField]
        private CommonUnitBox unitBox;

        public void SetEventName(string _eventName)
        {
            eventName = _eventName;
        }

        protected override void DoTouchUpAsButtonEvent()
        {
            if (unitBox == null)
            {
                unitBox = gameObject.GetComponent<CommonUnitBox>();
            }
            // Unlike the avatar handler, this broadcasts without checking
            // broadcastUpAsButtonEvent.
            CyroNix.Utility.Messenger.Broadcast<CyroNix.UI.ButtonHandler, CyroNix.UI.ButtonState, string>(eventName, this, CyroNix.UI.ButtonState.UpAsButton, unitBox.UnitID);
        }
    }
}
