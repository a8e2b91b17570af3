/*
 * Fills a trophy display box (icon, name text and condition text) from trophy data looked up by
 * ID, and the subclasses in this folder call SetTrophyBox and then add their own index, buttons or
 * status. The condition text comes from a template whose "#" placeholder is replaced by the
 * trophy's condition value. When the lookup returns null, the box rebuilds an ID from the first
 * six characters and the last two digits minus one, and shows that trophy instead. An empty ID
 * shows a placeholder box reading "NONE" and "-".
 */
using UnityEngine;
using TMPro;

using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class BaseTrophyBox : MonoBehaviour
    {
        /// <summary>
        /// Set by each SetTrophyBox call with a non-empty ID; an empty ID leaves it at whatever the
        /// previous call stored.
        /// </summary>
        protected TrophyDetail trophyDetail;

        public TrophyDetail TrophyDetail { get { return trophyDetail; } }

        [SerializeField]
        protected TrophyIcon trophyIcon;
        [SerializeField]
        protected TextMeshPro trophyNameText;
        [SerializeField]
        protected TextMeshPro conditionText;

        public virtual void SetTrophyBox(string trophyID = "")
        {
            Debug.Log("Set Trophy Box " + trophyID);
            // The default empty ID skips the data lookup entirely and falls through to the
            // placeholder branch.
            if (trophyID != string.Empty)
            {
                trophyDetail = TrophyData.GetTrophyDetail(trophyID);
                if (trophyDetail != null)
                {
                    trophyIcon.SetTrophyIcon(trophyDetail);
                    trophyNameText.text = trophyDetail.trophyName;
                    string text = TrophyData.GetTrophyCondition(trophyDetail.conditionType);
                    // Rank conditions store an enum value, so it is cast to UnitRank and its name
                    // replaces "#" instead of the raw number.
                    if (trophyDetail.conditionType == "OwnAthleteRank")
                    {
                        text = text.Replace("#", ((UnitRank)trophyDetail.conditionValue).ToString());
                    }
                    else
                    {
                        text = text.Replace("#", trophyDetail.conditionValue.ToString());
                    }
                    conditionText.text = text;
                }
                else
                {
                    Debug.Log("" + trophyID + " <color=red>MAXED</color>");
                    // Example: an ID "XXXXXX05" that is not found is retried as "XXXXXX04". This
                    // expects an ID of at least six characters whose last two characters parse as
                    // an integer.
                    trophyDetail = TrophyData.GetTrophyDetail(trophyID.Substring(0, 6) + (int.Parse(trophyID.Substring(trophyID.Length - 2, 2)) - 1).ToString("00"));
                    trophyIcon.SetTrophyIcon(trophyDetail);
                    trophyNameText.text = trophyDetail.trophyName;
                    string text = TrophyData.GetTrophyCondition(trophyDetail.conditionType);
                    if (trophyDetail.conditionType == "OwnAthleteRank")
                    {
                        text = text.Replace("#", ((UnitRank)trophyDetail.conditionValue).ToString());
                    }
                    else
                    {
                        text = text.Replace("#", trophyDetail.conditionValue.ToString());
                    }
                    conditionText.text = text;
                }
            }
            else
            {
                // Passes null to the icon and writes fixed placeholder texts; trophyDetail is not
                // cleared here.
                trophyIcon.SetTrophyIcon(null);
                trophyNameText.text = "NONE";
                conditionText.text = "-";
            }
        }

        public virtual void SetSortingLayer(string sortingLayer)
        {
            trophyIcon.SetSortingLayer(sortingLayer);
        }
    } 
}
