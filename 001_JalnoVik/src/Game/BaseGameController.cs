/*
 * Base MonoBehaviour for a game mode: it sets up mission tracking and the tutorial, then starts
 * play after a countdown. The startup chain runs InitializeGame, either directly or when the
 * tutorial manager calls it back, and InitializeGame hands StartGame to the countdown. Subclasses
 * override StartGame and may override the other steps. In testing mode Start does nothing, and
 * InitializeBaseController is the entry point, using the inspector's missionTest list instead of
 * the conquest mission from GameManager.
 */
using JalnoVik.Data;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Game
{
	public class BaseGameController : MonoBehaviour
	{
        [Header("Testing Components")]
        [SerializeField]
        bool isTesting;
        [SerializeField]
        GameObject testingComponent;
        [SerializeField]
        protected bool isTestingAttributes;

        [Header("Tutorial Components")]
        [SerializeField]
        GameTutorialManager tutorialManager;
        bool isTutorialActive;

        [Header("Conquest Components")]
        [SerializeField]
        protected GameMissionTracker gameMissionTracker;
        [SerializeField]
        protected List<MissionType> listOfTrackingType;

        [Header("Countdown Components")]
        [SerializeField]
        protected GameCountdown gameCountdown;

        [Header("Combo Components")]
        [SerializeField]
        protected GameComboVisual gameCombo;

        [Header("")]
        [SerializeField]
        protected bool isGameOver;

        [SerializeField]
        List<ConquestMissionDetail> missionTest = new List<ConquestMissionDetail>();

        void Start()
        {
            // PlayerPrefs.GetInt returns 0 when the key is missing, so the tutorial is shown only
            // when the stored value is exactly 1.
            this.isTutorialActive = PlayerPrefs.GetInt("ShowTutorial") == 1 ? true : false;
            if (!isTesting)
            {
                if (GameManager.GameType == GameType.Conquest)
                {
                    // Mission tracking is set before the tutorial or countdown starts, so the
                    // tracked types are ready when play begins.
                    gameMissionTracker.SetTrackedMission(GameManager.ConquestMission.conquestMissionDetailList);
                    this.listOfTrackingType = gameMissionTracker.CurrentTrackedType;
                }

                if (isTutorialActive)
                {
                    tutorialManager.StartTutorial(InitializeGame);
                }
                else
                {
                    InitializeGame();
                }
            }
        }

        public virtual void InitializeBaseController()
        {
            this.isTutorialActive = PlayerPrefs.GetInt("ShowTutorial") == 1 ? true : false;

            if (GameManager.GameType == GameType.Conquest)
            {
                gameMissionTracker.SetTrackedMissionTesting(this.missionTest);
                this.listOfTrackingType = gameMissionTracker.CurrentTrackedType;
            }

            if (isTutorialActive)
            {
                tutorialManager.StartTutorial(InitializeGame);
            }
            else
            {
                InitializeGame();
            }
        }

        public virtual void InitializeGame()
        {
            gameCountdown.InitiateCountdown(StartGame);
        }

        public virtual void StartGame()
        {

        }

        /// <summary>
        /// Runs in the editor when inspector values change, and shows the testing component only
        /// while isTesting is set. testingComponent has to be assigned for this to run.
        /// </summary>
        private void OnValidate()
        {
            if (isTesting)
            {
                testingComponent.gameObject.SetActive(true);
            }
            else
            {
                testingComponent.gameObject.SetActive(false);
            }
        }
    }
}
