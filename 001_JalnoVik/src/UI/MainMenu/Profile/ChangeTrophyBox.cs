/*
 * A trophy box that also stores its slot index, so a selection event can be mapped back to a list
 * position.
 */
using UnityEngine;


namespace JalnoVik.UI.MainMenu.Profile
{
    public class ChangeTrophyBox : BaseTrophyBox
    {
        public int boxIndex;

        public void SetChangeTrophyBox(string trophyID = "", int index = 0)
        {
            SetTrophyBox(trophyID);
            boxIndex = index;
        }
    } 
}
