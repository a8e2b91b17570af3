/*
 * A trophy box with a slot index and a change button that can be toggled; TrophyID returns the
 * shown trophy's ID, or an empty string when no detail has been set.
 */
using UnityEngine;


namespace JalnoVik.UI.MainMenu.Profile
{
    public class CommonTrophyBox : BaseTrophyBox
    {
        public int boxIndex;
        [SerializeField]
        GameObject changeButton;

        public string TrophyID
        {
            get
            {
                if (trophyDetail != null)
                {
                    return trophyDetail.trophyID;
                }
                return string.Empty;
            }
        }

        public void SetChangeButton(bool isActive)
        {
            changeButton.SetActive(isActive);
        }
    }
}
