/*
 * Tracks conquest mission goals during a match. SetTrackedMission, or its testing variant, builds
 * one TrackedMission per mission detail, sets the medallion sprites, and seeds a zero value for
 * each mission type still in play. Gameplay reports values through UpdateMissionValue, which
 * stores the latest value and re-checks each unfinished mission that uses that type against the
 * fixed rule for its mission ID in CheckTrackedMission. A mission that newly passes is flagged
 * successful and queued for an animated notification, and notifications play one at a time. While
 * time tracking is on, Update adds the frame time to the Time value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using JalnoVik;
using JalnoVik.Data;
using System;
using CyroNix;
using CyroNix.Utility;

namespace JalnoVik.Game
{
    public class GameMissionTracker : MonoBehaviour
    {
        /// <summary>
        /// Position i matches position i of the mission details passed in, and also indexes
        /// medallionIcon and the notification queue.
        /// </summary>
        private List<TrackedMission> trackedMissions;

        /// <summary>
        /// Holds mission indexes in the order they succeeded, waiting for the notification
        /// currently on screen to finish.
        /// </summary>
        private List<int> queueNotification = new List<int>();
        [SerializeField] private GameObject missionNotification;
        [SerializeField] private SpriteRenderer missionBox;
        [SerializeField] private TextMeshPro missionText;
        /// <summary>
        /// Indexed by mission position, so it needs at least as many entries as there are tracked
        /// missions.
        /// </summary>
        [SerializeField] private SpriteRenderer[] medallionIcon;
        [SerializeField] private ParticleSystem showEffect;

        /// <summary>
        /// True from the moment a notification starts until its final slide completes. While it is
        /// set, new successes are only queued.
        /// </summary>
        private bool isShowNotification = false;

        //Special Case
        [Header("SpecialCase")]
        private List<float> archeryScorePerShot = new List<float>();


        private List<MissionType> currentTrackedType = new List<MissionType>();
        /// <summary>
        /// Built lazily the first time it is read while empty: the union, without duplicates, of
        /// the types of every mission not yet successful. For example, unfinished missions with
        /// [Score] and [Score, Time] give [Score, Time]. Once filled it is not rebuilt, so later
        /// successes do not remove types.
        /// </summary>
        public List<MissionType> CurrentTrackedType {
            get {
                if(currentTrackedType.Count==0)
                {
                    for (int i = 0; i < trackedMissions.Count; i++)
                    {
                        if (!trackedMissions[i].isSuccess)
                        {
                            for (int j = 0; j < trackedMissions[i].missionDetail.missionType.Count; j++)
                            {
                                if (!currentTrackedType.Contains(trackedMissions[i].missionDetail.missionType[j]))
                                {
                                    currentTrackedType.Add(trackedMissions[i].missionDetail.missionType[j]);
                                }
                            }
                        }
                    }
                }

                return currentTrackedType;
            }
        }
        /// <summary>
        /// Holds the last reported value per mission type, seeded to 0 during setup. Every type a
        /// mission rule reads must be seeded or reported before that rule runs, because the rules
        /// read through the indexer.
        /// </summary>
        private Dictionary<MissionType, float> currentTrackedValue = new Dictionary<MissionType, float>();

        /// <summary>
        /// Accumulates seconds into the Time entry while tracking is on, so that entry must exist
        /// once SetTimeTracker has started it.
        /// </summary>
        public void Update()
        {
            if(isTrackingTime)
                currentTrackedValue[MissionType.Time] += Time.deltaTime;
        }

        private bool isTrackingTime;

        /// <summary>
        /// "Start" and "Play" both turn tracking on, and "Pause" turns it off. Nothing resets the
        /// total, so time keeps adding up across pauses, and any other message is ignored.
        /// </summary>
        public void SetTimeTracker(string message)
        {
            if(message == "Start")
            {
                isTrackingTime = true;
            }
            else if(message == "Play")
            {
                isTrackingTime = true;
            }
            else if (message == "Pause")
            {
                isTrackingTime = false;
            }
        }

        /// <summary>
        /// Setup variant that ignores saved player progress: every mission starts unfinished, so
        /// every medallion gets the passive sprite.
        /// </summary>
        public void SetTrackedMissionTesting(List<ConquestMissionDetail> missionDetail)
        {
            trackedMissions = new List<TrackedMission>();

            //Cache
            for (int i = 0; i < missionDetail.Count; i++)
            {
                TrackedMission newTrackedMission = new TrackedMission();
                newTrackedMission.SetTrackedMission(missionDetail[i]);

                newTrackedMission.isSuccess = false;

                trackedMissions.Add(newTrackedMission);
            }

            //Setting Conquest Medallion
            for (int i = 0; i < trackedMissions.Count; i++)
            {
                if (trackedMissions[i].isSuccess)
                {
                    // Both tints have zero alpha, so the medallions stay invisible until a
                    // notification fades them in. Completed missions get the full sprite, and the
                    // others the passive one.
                    medallionIcon[i].color = new Color(1f, 1f, 1f, 0f);
                    medallionIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIcon");
                }
                else
                {
                    medallionIcon[i].color = new Color32(26, 48, 73, 0);
                    medallionIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIconPassive");
                }
            }

            // Dictionary.Add throws on a key it already has, so this setup can run only once per
            // tracker.
            for (int i = 0; i < CurrentTrackedType.Count; i++)
            {
                currentTrackedValue.Add(CurrentTrackedType[i], 0);
            }
        }

        public void SetTrackedMission(List<ConquestMissionDetail> missionDetail)
        {
            trackedMissions = new List<TrackedMission>();

            // Earlier results for this conquest mission, read from player data, indexed like
            // missionDetail. This list must have at least as many entries as there are details.
            List<bool> completeMission = PlayerData.GetConquestResultData(GameManager.ConquestID, GameManager.ConquestMission.conquestMissionID).missionCompleteList;

            //Cache
            for (int i = 0; i < missionDetail.Count; i++)
            {
                TrackedMission newTrackedMission = new TrackedMission();
                newTrackedMission.SetTrackedMission(missionDetail[i]);

                // Missions completed in an earlier play start as successful, so UpdateMissionValue
                // skips them and CurrentTrackedType leaves out their types.
                newTrackedMission.isSuccess = completeMission[i];

                trackedMissions.Add(newTrackedMission);
            }

            //Setting Conquest Medallion
            for (int i = 0; i < completeMission.Count; i++)
            {
                if (completeMission[i])
                {
                    medallionIcon[i].color = new Color(1f, 1f, 1f, 0f);
                    medallionIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIcon");
                }
                else
                {
                    medallionIcon[i].color = new Color32(26, 48, 73, 0);
                    medallionIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIconPassive");
                }
            }

            for(int i=0;i<CurrentTrackedType.Count;i++)
            {
                currentTrackedValue.Add(CurrentTrackedType[i],0);
            }
        }

        /// <summary>
        /// Overwrites rather than adds, so callers report running totals: reporting GoalCount 3
        /// after 2 stores 3.
        /// </summary>
        public void UpdateMissionValue(MissionType conditionType, float conditionValue)
        {
            currentTrackedValue[conditionType] = conditionValue;

            if(conditionType == MissionType.ScorePerShot)
            {
                archeryScorePerShot.Add(conditionValue);
            }

            // Only unfinished missions that list the reported type are re-checked. A mission that
            // has succeeded stays successful even if later values would fail its rule.
            for (int i = 0; i < trackedMissions.Count; i++)
            {
                if (!trackedMissions[i].isSuccess)   //if mission havent success
                {
                    if (trackedMissions[i].missionDetail.missionType.Contains(conditionType))    //contains condittionType
                    {
                        bool result = CheckTrackedMission(trackedMissions[i]);

                        if (result)
                        {
                            Debug.Log("Add Queue" + i);
                            trackedMissions[i].isSuccess = true;
                            ShowMissionNotification(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each mission ID to fixed comparisons between the current values and the mission's
        /// conditionValue, and returns false for any ID not listed. The operators differ by mission
        /// (&gt;=, &gt;, &lt;, &lt;=, ==). For example, under MIS0003 a Score of 1200 against 1000
        /// and a Time of 45 against 60 gives true.
        /// </summary>
        private bool CheckTrackedMission(TrackedMission checkedMission)
        {
            bool returnValue = false;

            switch (checkedMission.missionDetail.missionID)
            {
                case "MIS0001":
                    if (currentTrackedValue[MissionType.Score] >= checkedMission.conditionValue[MissionType.Score])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0002":
                    Debug.Log("score " + currentTrackedValue[MissionType.Score] + "  " + checkedMission.conditionValue[MissionType.Score]);
                    Debug.Log("athlete level " + currentTrackedValue[MissionType.AthleteLevel] + "  " + checkedMission.conditionValue[MissionType.AthleteLevel]);
                    // Here the athlete level must be at or below the condition, while the score
                    // must be at or above it.
                    if (currentTrackedValue[MissionType.Score] >= checkedMission.conditionValue[MissionType.Score] && currentTrackedValue[MissionType.AthleteLevel] <= checkedMission.conditionValue[MissionType.AthleteLevel])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0003":
                    if (currentTrackedValue[MissionType.Score] >= checkedMission.conditionValue[MissionType.Score] && currentTrackedValue[MissionType.Time] <= checkedMission.conditionValue[MissionType.Time])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0114":
                    if (currentTrackedValue[MissionType.FirstScore] > checkedMission.conditionValue[MissionType.FirstScore])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0117":
                    if (currentTrackedValue[MissionType.ArrowCount] >= checkedMission.conditionValue[MissionType.ArrowCount] && currentTrackedValue[MissionType.Time] < checkedMission.conditionValue[MissionType.Time])
                    {
                        returnValue = true;
                    }
                    else 
                    {
                        Debug.Log(currentTrackedValue[MissionType.ArrowCount]+" >= "+ checkedMission.conditionValue[MissionType.ArrowCount]);
                        Debug.Log(currentTrackedValue[MissionType.Time] + " < " + checkedMission.conditionValue[MissionType.Time]);
                    }
                    break;
                case "MIS0124":
                    // Needs at least three recorded shots, and every shot recorded so far, not
                    // only the latest, must reach the threshold. With a threshold of 8, shots 9,
                    // 10, 8 pass, and 9, 7, 10 fail.
                    if (archeryScorePerShot.Count >= 3)
                    {
                        returnValue = true;
                        for (int i = 0; i < archeryScorePerShot.Count; i++)
                        {
                            if (archeryScorePerShot[i] < checkedMission.conditionValue[MissionType.ScorePerShot])
                            {
                                returnValue = false;
                            }
                        }
                    }
                    else
                    {
                        returnValue = false;
                    }
                    break;
                case "MIS0214":
                    if (currentTrackedValue[MissionType.Point] >= checkedMission.conditionValue[MissionType.Point] && currentTrackedValue[MissionType.Time] < checkedMission.conditionValue[MissionType.Time])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0217":
                    // The result is compared for exact equality with the condition value, as float
                    // values.
                    if (currentTrackedValue[MissionType.BadmintonResult] == checkedMission.conditionValue[MissionType.BadmintonResult] && currentTrackedValue[MissionType.PointDifference] >= checkedMission.conditionValue[MissionType.PointDifference])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0220":
                    if (currentTrackedValue[MissionType.SmashCount] >= checkedMission.conditionValue[MissionType.SmashCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0312":
                    if (currentTrackedValue[MissionType.Score] >= checkedMission.conditionValue[MissionType.Score] && currentTrackedValue[MissionType.RunCount] < checkedMission.conditionValue[MissionType.RunCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0313":
                    if (currentTrackedValue[MissionType.FirstGoal] >= checkedMission.conditionValue[MissionType.FirstGoal] && currentTrackedValue[MissionType.Time] < checkedMission.conditionValue[MissionType.Time])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0314":
                    if (currentTrackedValue[MissionType.GoalCount] >= checkedMission.conditionValue[MissionType.GoalCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0317":
                    if (currentTrackedValue[MissionType.GoalCount] >= checkedMission.conditionValue[MissionType.GoalCount] && currentTrackedValue[MissionType.Time] < checkedMission.conditionValue[MissionType.Time])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0414":
                    if (currentTrackedValue[MissionType.PencakSilatResult] == checkedMission.conditionValue[MissionType.PencakSilatResult] && currentTrackedValue[MissionType.RemainingHealth] >= checkedMission.conditionValue[MissionType.RemainingHealth])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0415":
                    if (currentTrackedValue[MissionType.HitChainCount] >= checkedMission.conditionValue[MissionType.HitChainCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0417":
                    if (currentTrackedValue[MissionType.HealthLayer] >= checkedMission.conditionValue[MissionType.HealthLayer] && currentTrackedValue[MissionType.Time] < checkedMission.conditionValue[MissionType.Time])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0511":
                    if (currentTrackedValue[MissionType.FirstJumpScore] > checkedMission.conditionValue[MissionType.FirstJumpScore])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0513":
                    if (currentTrackedValue[MissionType.PoleVaultResult] == checkedMission.conditionValue[MissionType.PoleVaultResult] && currentTrackedValue[MissionType.StumbleCount] < checkedMission.conditionValue[MissionType.StumbleCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0518":
                    if (currentTrackedValue[MissionType.RunSpeed] > checkedMission.conditionValue[MissionType.RunSpeed])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0613":
                    if (currentTrackedValue[MissionType.HitObstacleCount] < checkedMission.conditionValue[MissionType.HitObstacleCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0616":
                    if (currentTrackedValue[MissionType.EnterGateCount] > checkedMission.conditionValue[MissionType.EnterGateCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0714":
                    if (currentTrackedValue[MissionType.ButtonChainCount] > checkedMission.conditionValue[MissionType.ButtonChainCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0720":
                    if (currentTrackedValue[MissionType.SequenceCount] >= checkedMission.conditionValue[MissionType.SequenceCount] && currentTrackedValue[MissionType.Time] < checkedMission.conditionValue[MissionType.Time])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0812":
                    if (currentTrackedValue[MissionType.Score] > checkedMission.conditionValue[MissionType.Score] && currentTrackedValue[MissionType.GestureCount] > checkedMission.conditionValue[MissionType.GestureCount])
                    {
                        returnValue = true;
                    }
                    break;
                case "MIS0821":
                    if (currentTrackedValue[MissionType.DesignatedPoseCount] > checkedMission.conditionValue[MissionType.DesignatedPoseCount])
                    {
                        returnValue = true;
                    }
                    break;
                default:
                    returnValue = false;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Marks every tracked mission as not yet successful, so each can pass again on a later
        /// check.
        /// </summary>
        public void SetMissionStatus(List<bool> listOfStatus)
        {
            for (int i = 0; i < trackedMissions.Count; i++)
            {
                trackedMissions[i].isSuccess = false;
            }
        }

        /// <summary>
        /// Returns a fresh list of success flags in mission order for Conquest games, and null for
        /// every other game type.
        /// </summary>
        public List<bool> GetMissionStatus()
        {
            if (GameManager.GameType == GameType.Conquest)
            {
                List<bool> returnList = new List<bool>();
                for (int i = 0; i < trackedMissions.Count; i++)
                {
                    returnList.Add(trackedMissions[i].isSuccess);
                }
                return returnList;
            }

            return null;
        }

        /// <summary>
        /// With an index, queues that mission. The default of -1 is used by the chain below to show
        /// the next queued entry. If a notification is already on screen, this only queues.
        /// </summary>
        private void ShowMissionNotification(int missionIndex = -1)
        {
            if (missionIndex != -1)
            {
                queueNotification.Add(missionIndex);
            }

            if (!isShowNotification)
            {
                isShowNotification = true;

                //Get First Queue
                int currentMissionIndex = queueNotification[0];
                queueNotification.RemoveAt(0);

                //Set Notification Status
                missionText.text = MissionData.GetMissionDescription(trackedMissions[currentMissionIndex].conquestMissionDetail.missionID, trackedMissions[currentMissionIndex].conquestMissionDetail.conditionValue);

                // The panel starts at local y 5, slides to 2.5, and ends at -2.5. Each
                // notification lasts about 2.5 seconds: 0.5 to slide in, 0.5 of medallion scaling,
                // a 1 second hold, then a 0.5 slide out.
                missionNotification.transform.localPosition = new Vector3(0, 5, 0);

                missionBox.color = new Color(1f, 1f, 1f, 0f);
                missionText.color = new Color(1f, 1f, 1f, 0f);
                // All medallions are reset to transparent white at normal scale before they fade
                // in together with the box and text.
                for (int i = 0; i < medallionIcon.Length; i++)
                {
                    medallionIcon[i].color = new Color(1f, 1f, 1f, 0f);
                    medallionIcon[i].transform.localScale = Vector3.one;
                }

                //Fade In Notification
                LeanTween.alpha(missionBox.gameObject, 1f, 0.25f);
                LeanTweenExtension.ExtendLeanTweenAlpha(LeanTween.alpha(missionText.gameObject, 1f, 0.25f));
                for (int i = 0; i < medallionIcon.Length; i++)
                {
                    LeanTween.alpha(medallionIcon[i].gameObject, 1f, 0.25f);
                }

                //Move Down Notification
                LeanTween.moveLocalY(missionNotification, 2.5f, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate
                {
                    // The particle effect is placed on the completed mission's medallion, one unit
                    // nearer on z so it draws in front of it.
                    showEffect.transform.localPosition = medallionIcon[currentMissionIndex].transform.localPosition + new Vector3(0f,0f,-1f);
                    showEffect.Play();

                    LeanTween.scale(medallionIcon[currentMissionIndex].gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate
                    {
                        // Only the medallion of the mission just met turns opaque white and gets
                        // the full sprite.
                        medallionIcon[currentMissionIndex].color = new Color(1f, 1f, 1f);
                        medallionIcon[currentMissionIndex].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIcon");

                        //Fade Out Notification
                        LeanTween.alpha(missionBox.gameObject, 0f, 0.25f).setDelay(1f);
                        LeanTweenExtension.ExtendLeanTweenAlpha(LeanTween.alpha(missionText.gameObject, 0f, 0.25f)).setDelay(1f);
                        for (int i = 0; i < medallionIcon.Length; i++)
                        {
                            LeanTween.alpha(medallionIcon[i].gameObject, 0f, 0.25f).setDelay(1f);
                        }

                        //Move Up Notification
                        LeanTween.moveLocalY(missionNotification, -2.5f, 0.5f).setDelay(1f).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate
                        {
                            // The flag is cleared before the next queued notification is started.
                            // Otherwise the recursive call would only queue and never play.
                            isShowNotification = false;
                            if (queueNotification.Count > 0)
                            {
                                ShowMissionNotification();
                            }
                        });
                    });
                });
            }
        }
    }
}
