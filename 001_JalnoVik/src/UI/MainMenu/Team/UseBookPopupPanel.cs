/*
 * Previews and confirms spending experience books on one unit. ShowPopup stores the unit, fills
 * the unit box and one book box per book ID, then runs UpdateExperienceBar. UpdateExperienceBar
 * adds up the book amounts into the unit's experience and shows the resulting level, the progress
 * bar and the remaining experience. It runs again each time the "UpdateExperienceBar" message is
 * broadcast. On confirm, the chosen amounts are broadcast as "UseBookEvent". Cancel hides the
 * panel and runs the cancel callback.
 */
namespace JalnoVik.UI.MainMenu.Team
{
    using System.Collections.Generic;
    using UnityEngine;

    public class UseBookPopupPanel : BasePopupPanel
    {
        [Header("Use Book Component")]
        [SerializeField]
        private CommonUnitBox unitBox;

        [SerializeField]
        private List<TeamBookBox> bookBoxList;

        [SerializeField]
        private TMPro.TextMeshPro errorText;

        [SerializeField]
        private GameObject experienceBar;

        [SerializeField]
        private TMPro.TextMeshPro levelText;

        [SerializeField]
        private TMPro.TextMeshPro experienceText;

        /// <summary>
        /// Set by ShowPopup. The preview reads Experience, Level and MaxLevel from it and never
        /// writes them back.
        /// </summary>
        private JalnoVik.Data.UnitData unitData;

        public void Start()
        {
            // Subscribed for the panel's lifetime and removed in OnDestroy, so a destroyed panel
            // no longer receives the message.
            CyroNix.Utility.Messenger.AddListener("UpdateExperienceBar", this.UpdateExperienceBar);
        }

        public void OnDestroy()
        {
            CyroNix.Utility.Messenger.RemoveListener("UpdateExperienceBar", this.UpdateExperienceBar);
        }

        /// <summary>
        /// Recomputes the preview from the current book amounts without changing unitData. Each
        /// isReachMaxLevel flag ends true only when the unit already sits at its cap or the preview
        /// reaches it.
        /// </summary>
        private void UpdateExperienceBar()
        {
            int totalExp = 0;
            // Example: two 50-experience books and one 200-experience book give 100 + 200 = 300
            // experience.
            totalExp += 50 * this.bookBoxList[0].CurrentBookAmount;
            totalExp += 200 * this.bookBoxList[1].CurrentBookAmount;
            totalExp += 500 * this.bookBoxList[2].CurrentBookAmount;

            int currExp = this.unitData.Experience + totalExp;
            int currLevel = this.unitData.Level;

            if (currLevel < this.unitData.MaxLevel)
            {
                // Cleared first, so a preview lowered from the cap unblocks the boxes even when it
                // gains no level.
                for (int i = 0; i < this.bookBoxList.Count; i++)
                {
                    this.bookBoxList[i].isReachMaxLevel = false;
                }

                this.errorText.gameObject.SetActive(false);

                // Spends experience level by level. Example: a level 1 unit with 50 experience
                // plus 300 from books has 350. Level 1 costs 100, leaving 250. Level 2 costs 110,
                // leaving 140. Level 3 costs 120, leaving 20. Level 4 costs 140, which is more
                // than 20, so the loop stops at level 4 with 20 / 140.
                while (currExp >= this.NextLevelExp(currLevel))
                {
                    if (currLevel < this.unitData.MaxLevel)
                    {
                        currExp -= this.NextLevelExp(currLevel);
                        currLevel++;
                        // On reaching the cap, the leftover experience is dropped to 0, so the
                        // loop condition fails on the next check.
                        if (currLevel == this.unitData.MaxLevel)
                        {
                            currExp = 0;
                            this.errorText.text = "Unit level maxed";
                            this.errorText.gameObject.SetActive(true);

                            for (int i = 0; i < this.bookBoxList.Count; i++)
                            {
                                this.bookBoxList[i].isReachMaxLevel = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < this.bookBoxList.Count; i++)
                            {
                                this.bookBoxList[i].isReachMaxLevel = false;
                            }

                            this.errorText.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        currExp = 0;
                        this.errorText.text = "Unit level maxed";
                        this.errorText.gameObject.SetActive(true);

                        for (int i = 0; i < this.bookBoxList.Count; i++)
                        {
                            this.bookBoxList[i].isReachMaxLevel = true;
                        }

                        break;
                    }
                }
            }
            else
            {
                // The unit is already capped, so no level gain is computed and every box is
                // flagged.
                for (int i = 0; i < this.bookBoxList.Count; i++)
                {
                    this.bookBoxList[i].isReachMaxLevel = true;
                }
            }

            if (this.unitData.Level != this.unitData.MaxLevel)
            {
                // The bar's x position scales from 0 to 3.65 with the fraction of the next level's
                // cost. With 20 of 140, it sits at about 0.52.
                this.experienceBar.transform.localPosition = new Vector3(3.65f * ((float)currExp / (float)this.NextLevelExp(currLevel)), 0, 0);
            }
            else
            {
                this.experienceBar.transform.localPosition = new Vector3(3.65f, 0, 0);
            }

            // The level number turns green only when the books would raise the level.
            if(currLevel > this.unitData.Level)
            {
                this.levelText.text = "LEVEL    <color=green>" + currLevel + "</color> / " + this.unitData.MaxLevel;
            }
            else
            {
                this.levelText.text = "LEVEL    " + currLevel + " / " + this.unitData.MaxLevel;
            }

            if (currLevel != this.unitData.MaxLevel)
            {
                // Shows the leftover experience against the cost of the previewed level, or "MAX"
                // once the preview reaches the cap.
                this.experienceText.text = currExp + " / " + this.NextLevelExp(currLevel);
            }
            else
            {
                this.experienceText.text = "MAX";
            }
        }

        public int NextLevelExp(int level)
        {
            // The cost grows with level^1.615, is rounded up to a whole number, then multiplied by
            // 10. Level 1 gives ceil(9 + 0.5) * 10 = 100. Level 2 gives ceil(9 + 1.53) * 10 = 110.
            // Level 10 gives ceil(9 + 20.6) * 10 = 300.
            return (int)System.Math.Ceiling(9d + (System.Math.Pow(level, 1.615) / 2d)) * 10;
        }

        public void SetSortingLayer(string sortingLayer)
        {
            this.unitBox.SetSortingLayer(sortingLayer);
        }

        /// <summary>
        /// Besides the base buttons, each book box sets up its quantity buttons.
        /// </summary>
        public override void SetButton(string successLabel, string cancelLabel)
        {
            base.SetButton(successLabel, cancelLabel);

            for (int i = 0; i < this.bookBoxList.Count; i++)
            {
                this.bookBoxList[i].SetQuantityButton();
            }
        }

        public void ShowPopup(JalnoVik.Data.UnitData _unitData, List<string> booksID, PopupDetail _popupDetail)
        {
            // A call made while the popup is active is ignored, so its unit and books are not
            // swapped mid-use.
            if (!isPopupActive)
            {
                this.unitData = _unitData;
                this.popupDetail = _popupDetail;
                this.unitBox.SetUnitBoxData(this.unitData);
                // Only the first booksID.Count boxes are reset and filled. There must be at least
                // that many boxes.
                for (int i = 0; i < booksID.Count; i++)
                {
                    this.bookBoxList[i].isReachMaxLevel = false;
                    this.bookBoxList[i].SetBookBox(booksID[i]);
                    this.bookBoxList[i].ActivateObject();
                }

                // The preview is computed before the panel appears, so it never shows stale
                // values.
                this.UpdateExperienceBar();
                // The show animation plays only when the panel's object is inactive. An already
                // active object is just activated as a popup.
                if (!this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(true);
                    this.DoShowEffect(this.ActivatePopup);
                }
                else
                {
                    this.ActivatePopup();
                }
            }
        }

        protected override void PopupButtonEventHandler(CyroNix.UI.ButtonHandler buttonObject, CyroNix.UI.ButtonState buttonState)
        {
            if (isPopupActive)
            {
                if (buttonObject == this.successButton)
                {
                    int total = 0;
                    for (int i = 0; i < this.bookBoxList.Count; i++)
                    {
                        total += this.bookBoxList[i].CurrentBookAmount;
                    }

                    // Confirming needs at least one book across all boxes. Otherwise the error
                    // text is shown instead.
                    if (total > 0)
                    {
                        // The success callback runs before the popup deactivates and before the
                        // amounts are broadcast.
                        if (this.popupDetail.successCallback != null)
                        {
                            this.popupDetail.successCallback();
                        }

                        // One amount per box, in box order, so listeners can match index 0, 1, 2
                        // to the book types.
                        List<int> books = new List<int>();
                        for (int i = 0; i < this.bookBoxList.Count; i++)
                        {
                            books.Add(this.bookBoxList[i].CurrentBookAmount);
                        }

                        this.DeactivatePopup();
                        CyroNix.Utility.Messenger.Broadcast<List<int>>("UseBookEvent", books);
                    }
                    else
                    {
                        this.errorText.text = "At least 1 book should be used";
                        this.errorText.gameObject.SetActive(true);
                        // Pulses the error text up to 1.25 times its size over 0.15 s, then back
                        // to normal over another 0.15 s.
                        LeanTween.scale(this.errorText.gameObject, Vector3.one * 1.25f, 0.15f).setOnComplete(delegate { LeanTween.scale(this.errorText.gameObject, Vector3.one, 0.15f); });
                    }
                }

                if (buttonObject == this.cancelButton)
                {
                    // The error text and the panel object are hidden only after the hide animation
                    // finishes. The steps below run right away.
                    this.DoHideEffect(delegate 
                    {
                        this.errorText.gameObject.SetActive(false);
                        this.gameObject.SetActive(false);
                    });

                    this.DeactivatePopup();
                    for (int i = 0; i < this.bookBoxList.Count; i++)
                    {
                        this.bookBoxList[i].DeactivateObject();
                    }

                    if (this.popupDetail.cancelCallback != null)
                    {
                        this.popupDetail.cancelCallback();
                    }

                    // Both callbacks are cleared after cancel, so this PopupDetail cannot invoke
                    // them again.
                    this.popupDetail.successCallback = null;
                    this.popupDetail.cancelCallback = null;
                }
            }
        }
    }
}
