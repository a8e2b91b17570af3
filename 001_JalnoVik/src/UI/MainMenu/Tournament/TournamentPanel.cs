/*
 * Drives one tournament card. SetTournamentData fills it from a TournamentDetail, decides if the
 * player's level unlocks it and loads its art. UpdateTime counts the remaining time down and ends
 * the tournament at zero. A locked card can flip between its front and back faces with
 * DoChangeSide. The button handler reads IsUnlocked to decide whether a press shrinks the card.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using CyroNix;
    using CyroNix.Utility;
    using JalnoVik.Data;
    using UnityEngine;

    public class TournamentPanel : MonoBehaviour
    {
        [Header("Front Panel")]
        [SerializeField]
        private GameObject frontPanel;

        [SerializeField]
        private TMPro.TextMeshPro tournamentTimeText;

        [SerializeField]
        private SpriteRenderer lockSprite;

        [SerializeField]
        private SpriteRenderer panelSprite;

        [Header("Back Panel")]
        [SerializeField]
        private GameObject backPanel;

        [SerializeField]
        private SpriteRenderer backPanelTitle;

        private string tournamentID;

        /// <summary>
        /// Serialized so it can be toggled in the editor, where OnValidate refreshes the lock
        /// display. At runtime SetTournamentData overwrites it.
        /// </summary>
        [SerializeField]
        private bool isUnlocked;

        /// <summary>
        /// Seconds remaining, counted down by UpdateTime and set to 0 by FinishTournament.
        /// </summary>
        private float tournamentTime;

        private TournamentDetail panelTournamentDetail;

        /// <summary>
        /// True while a flip is running, so a new flip cannot start halfway through.
        /// </summary>
        private bool isRotating;

        public bool isFinished;
        /// <summary>
        /// Only active panels count down in UpdateTime. FinishTournament clears it, so the
        /// countdown runs out once.
        /// </summary>
        public bool isActive;
        private bool isShowFront = true;

        public string TournamentID
        {
            get
            {
                return this.tournamentID;
            }
        }

        public bool IsUnlocked
        {
            get
            {
                return this.isUnlocked;
            }
        }

        public float TournamentTime
        {
            get
            {
                return this.tournamentTime;
            }
        }

        public TournamentDetail PanelTournamentDetail
        {
            get
            {
                return this.panelTournamentDetail;
            }
        }


        /// <summary>
        /// Resets the finished flag and loads all the card state. The panel object is activated
        /// last, after the lock state and sprite are set.
        /// </summary>
        public void SetTournamentData(TournamentDetail tournamentDetail)
        {
            this.isFinished = false;
            this.panelTournamentDetail = tournamentDetail;
            this.tournamentTime = tournamentDetail.GetTournamentTime();
            this.tournamentID = tournamentDetail.tournamentID;

            // Only the tournament with ID "TUR401" gets black time text; every other ID gets
            // white.
            if(this.tournamentID == "TUR401")
            {
                this.tournamentTimeText.color = Color.black;
            }
            else
            {
                this.tournamentTimeText.color = Color.white;
            }

            // Unlocked when the required level is at most the player's level. For example,
            // requirement 10 with player level 10 is unlocked.
            if (tournamentDetail.levelRequirement <= PlayerData.Level)
            {
                this.isUnlocked = true;
            }
            else
            {
                this.isUnlocked = false;
            }

            this.SetLockState();
            this.SetPanelSprite();
            this.isActive = true;

            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unity calls this in the editor when inspector values change, so toggling isUnlocked
        /// there previews the lock state.
        /// </summary>
        private void OnValidate()
        {
            this.SetLockState();
        }

        private void SetLockState()
        {
            // The null check lets OnValidate run before the lock sprite is assigned.
            if (this.lockSprite != null)
            {
                // The lock sprite and the time text are shown in turn, never together.
                if (this.isUnlocked)
                {
                    this.lockSprite.gameObject.SetActive(false);
                    this.tournamentTimeText.gameObject.SetActive(true);
                }
                else
                {
                    this.lockSprite.gameObject.SetActive(true);
                    this.tournamentTimeText.gameObject.SetActive(false);
                }
            }
        }

        private void SetPanelSprite()
        {
            // Looks in "ui/tournament" first and falls back to "ui/event/tournament" when no
            // sprite with this ID is found there.
            this.panelSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/tournament", this.tournamentID);
            if (this.panelSprite.sprite == null)
            {
                this.panelSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/event/tournament", this.tournamentID);
            }
        }

        public void DoChangeSide()
        {
            // Only locked cards flip.
            if (!this.isUnlocked && !this.isRotating)
            {
                this.isRotating = true;
                // Two 90-degree turns of 0.25 s each make a half turn. The faces swap at the
                // midpoint, when the card is edge-on, so the switch is not visible.
                LeanTween.rotateAroundLocal(this.gameObject, Vector3.up, 90, 0.25f).setOnComplete(delegate
                {
                    this.isShowFront = !this.isShowFront;
                    if (this.isShowFront)
                    {
                        this.frontPanel.SetActive(true);
                        this.backPanel.SetActive(false);
                    }
                    else
                    {
                        this.frontPanel.SetActive(false);
                        this.backPanel.SetActive(true);
                    }

                    LeanTween.rotateAroundLocal(this.gameObject, Vector3.up, 90, 0.25f).setOnComplete(delegate
                    {
                        // The guard is released only after the second turn ends, so another flip
                        // can start only then.
                        this.isRotating = false;
                    });
                });
            }
        }

        /// <summary>
        /// Marks the tournament ended and zeroes its time. Clearing isActive stops further
        /// countdown in UpdateTime.
        /// </summary>
        public void FinishTournament()
        {
            this.tournamentTimeText.text = "Tournament Ended";
            this.isActive = false;
            this.isFinished = true;
            this.tournamentTime = 0;
        }

        public void UpdateTime()
        {
            if (this.isActive)
            {
                // Subtracts the frame's delta time, so it must be called once per frame to count
                // down in real seconds. At 60 fps each call removes about 0.0167 s.
                this.tournamentTime -= Time.deltaTime;

                if (this.tournamentTime > 0)
                {
                    this.tournamentTimeText.text = "End Time " + TimeConverter.ConvertSeconds(this.tournamentTime, true);
                }
                else
                {
                    this.tournamentTimeText.text = "Tournament Ended";
                    this.FinishTournament();
                }
            }
        }
    }
}
