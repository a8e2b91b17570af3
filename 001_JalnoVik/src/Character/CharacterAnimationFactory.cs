/*
 * Hands out fixed lists of animation clip names, chosen by sport and by whether the game is
 * training or a tournament. It also has standalone lists for idle, gacha, gym and result use. Each
 * list is built once in a static field, and every getter returns that same List object. A caller
 * that adds, removes or reorders entries therefore changes what all later callers receive.
 * GetAnimation only picks between lists, does no loading, and returns null when the sport matches
 * no branch.
 */
using System.Collections.Generic;
using UnityEngine;

using JalnoVik.Game;

namespace JalnoVik.Character
{
    public static class CharacterAnimationFactory
    {
        /// <summary>
        /// Three idle poses; GachaAnimation repeats these same three in the same order and adds
        /// SoccerRun as a fourth.
        /// </summary>
        static List<string> IdleAnimation = new List<string>(new string[] { "CommonIdleStandard", "CommonIdlePoseMale", "CommonIdlePoseFemale" });
        /// <summary>
        /// Three entries, named for first, second and third place, returned only by
        /// GetResultAnimation.
        /// </summary>
        static List<string> ResultAnimation = new List<string>(new string[] { "FirstWinPose", "SecondWinPose", "ThirdWinPose" });
        static List<string> GachaAnimation = new List<string>(new string[] { "CommonIdleStandard", "CommonIdlePoseMale", "CommonIdlePoseFemale", "SoccerRun" });
        /// <summary>
        /// Seven gym clips, returned only by GetGymAnimation and not reachable through
        /// GetAnimation.
        /// </summary>
        static List<string> GymAnimation = new List<string>(new string[] { "PunchingBag", "DipStation", "Dumbell", "GripStrengthener", "JumpRope", "MiniTrampoline", "Treadmill" });//gym

        /// <summary>
        /// The archery training and tournament lists hold the same five names in the same order but
        /// are separate objects, so editing one leaves the other unchanged.
        /// </summary>
        static List<string> ArcheryTournamentAnimation = new List<string>(new string[] { "ArcheryBowPull", "ArcheryBowUp", "ArcheryIdle", "ArcheryIdleStance", "ArcheryShoot" });
        static List<string> ArcheryTrainingAnimation = new List<string>(new string[] { "ArcheryBowPull", "ArcheryBowUp", "ArcheryIdle", "ArcheryIdleStance", "ArcheryShoot" });
        /// <summary>
        /// Eight clips: three hits, idle and four running directions.
        /// </summary>
        static List<string> BadmintonTournamentAnimation = new List<string>(new string[] {  "BadmintonHitLeft", "BadmintonHitMiddle", "BadmintonHitRight"
                                                                                            , "BadmintonIdle", "BadmintonRunBack", "BadmintonRunFront", "BadmintonRunLeft", "BadmintonRunRight" });
        /// <summary>
        /// Badminton training is the first four tournament entries, the three hits and idle,
        /// without the running clips.
        /// </summary>
        static List<string> BadmintonTrainingAnimation = new List<string>(new string[] { "BadmintonHitLeft", "BadmintonHitMiddle", "BadmintonHitRight"
                                                                                            , "BadmintonIdle" });
        /// <summary>
        /// The soccer lists share no names: tournament play includes the common idle and the
        /// tackling clips, while training has only the two heading clips.
        /// </summary>
        static List<string> SoccerTournamentAnimation = new List<string>(new string[] { "CommonIdleStandard", "SoccerKick", "SoccerMoveLeft", "SoccerRun", "SoccerTackled", "SoccerTackle", "SoccerGetUp" });
        static List<string> SoccerTrainingAnimation = new List<string>(new string[] { "SoccerHeadButt", "SoccerHeadHit" });

        /// <summary>
        /// Six kayak clips; the two Hold variants appear only in this list.
        /// </summary>
        static List<string> RowingTournamentAnimation = new List<string>(new string[] { "KayakIdle", "KayakHit", "KayakPedalLeft", "KayakPedalRight", "KayakPedalLeftHold", "KayakPedalRightHold" });
        /// <summary>
        /// Rowing training is the first four tournament entries, leaving out the two hold clips.
        /// </summary>
        static List<string> RowingTrainingAnimation = new List<string>(new string[] { "KayakIdle", "KayakHit", "KayakPedalLeft", "KayakPedalRight" });

        /// <summary>
        /// Both trampoline lists hold the same seven names in the same order.
        /// </summary>
        static List<string> TrampolineTournamentAnimation = new List<string>(new string[] { "TrampolineJumpEasy01", "TrampolineJumpEasy02"
                                                                                            , "TrampolineJumpMedium01", "TrampolineJumpMedium02"
                                                                                            , "TrampolineJumpHard01", "TrampolineJumpHard02", "TrampolineJumpFail" });
        static List<string> TrampolineTrainingAnimation = new List<string>(new string[] { "TrampolineJumpEasy01", "TrampolineJumpEasy02"
                                                                                            , "TrampolineJumpMedium01", "TrampolineJumpMedium02"
                                                                                            , "TrampolineJumpHard01", "TrampolineJumpHard02", "TrampolineJumpFail" });

        /// <summary>
        /// Seventeen clips, including idle, hit, guard and defeat clips for the enemy as well as
        /// the player's moves.
        /// </summary>
        static List<string> PencakSilatTournamentAnimation = new List<string>(new string[] { "PencakSilatAttackMiss", "PencakSilatIdle", "PencakSilatEnemyIdle"
                                                                                            , "PencakSilatLeftKickHi" , "PencakSilatLeftLowKick" , "PencakSilatLeftMiddlePunch" , "PencakSilatLeftUperCut"
                                                                                            , "PencakSilatRightKickHi", "PencakSilatRightLowKick", "PencakSilatRightMiddlePunch", "PencakSilatRightUperCut"
                                                                                            , "PencakSilatPlayerDefeat", "PencakSilatEnemyHit", "PencakSilatEnemyGuard", "PencakSilatEnemyDefeat"
                                                                                            , "PencakSilatRun" , "PencakSilatWalk" });
        /// <summary>
        /// Holds the tournament names except PencakSilatEnemyIdle, sixteen against seventeen, in a
        /// different order, so a position in one list does not name the same clip in the other.
        /// </summary>
        static List<string> PencakSilatTrainingAnimation = new List<string>(new string[] { "PencakSilatIdle"
                                                                                            , "PencakSilatLeftKickHi" , "PencakSilatLeftLowKick" , "PencakSilatLeftMiddlePunch" , "PencakSilatLeftUperCut"
                                                                                            , "PencakSilatRightKickHi", "PencakSilatRightLowKick", "PencakSilatRightMiddlePunch", "PencakSilatRightUperCut"
                                                                                            , "PencakSilatAttackMiss", "PencakSilatPlayerDefeat"
                                                                                            , "PencakSilatRun" , "PencakSilatWalk", "PencakSilatEnemyHit", "PencakSilatEnemyGuard", "PencakSilatEnemyDefeat"
                                                                                           });

        /// <summary>
        /// Nine clips: an idle swim, seven numbered moves and a struggle clip.
        /// </summary>
        static List<string> SynchronizeSwimmingTournamentAnimation = new List<string>(new string[] { "SyncSwimmingIdleSwim", "SyncSwimmingMove01", "SyncSwimmingMove02", "SyncSwimmingMove03", "SyncSwimmingMove04", "SyncSwimmingMove05", "SyncSwimmingMove06", "SyncSwimmingMove07", "SyncSwimmingStruggle" });
        /// <summary>
        /// The training list is the tournament list without its last entry, SyncSwimmingStruggle.
        /// </summary>
        static List<string> SynchronizeSwimmingTrainingAnimation = new List<string>(new string[] { "SyncSwimmingIdleSwim", "SyncSwimmingMove01", "SyncSwimmingMove02", "SyncSwimmingMove03", "SyncSwimmingMove04", "SyncSwimmingMove05", "SyncSwimmingMove06", "SyncSwimmingMove07" });

        /// <summary>
        /// Nine clips covering idle, run, jump, landing and their failing variants.
        /// </summary>
        static List<string> PoleVaultTournamentAnimation = new List<string>(new string[] { "PoleVaultIdle", "PoleVaultRun", "PoleVaultJump", "PoleVaultJumpLoop",
                                                                                        "PoleVaultLanding", "PoleVaultJumpFail", "PoleVaultJumpFailLoop", "PoleVaultFailLanding", "PoleVaultRunFail" });
        /// <summary>
        /// Pole vault training uses its own clip names, none shared with the tournament list.
        /// </summary>
        static List<string> PoleVaultTrainingAnimation = new List<string>(new string[] { "PoleVaultTrainingIdle", "PoleVaultTrainingJumping", "PoleVaultTrainingJumpingStart",
                                                                                        "PoleVaultTrainingJumpingEnd", "PoleVaultTrainingJumpingEndFail", "PoleVaultTrainingJumpingFail", "PoleVaultTrainingStance" });

        /// <summary>
        /// Tests the sport first and then the game type; any gameType other than Training gets the
        /// tournament list. For example, Rowing with Training returns the four-entry rowing
        /// training list, while Rowing with any other game type returns the six-entry tournament
        /// list.
        /// </summary>
        public static List<string> GetAnimation(Sport sport, GameType gameType)
        {
            List<string> animationScripts = null;
            if (sport == Sport.Archery)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = ArcheryTrainingAnimation;
                }
                else
                {
                    animationScripts = ArcheryTournamentAnimation;
                }
            }
            else if (sport == Sport.Badminton)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = BadmintonTrainingAnimation;
                }
                else
                {
                    animationScripts = BadmintonTournamentAnimation;
                }
            }
            else if (sport == Sport.Football)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = SoccerTrainingAnimation;
                }
                else
                {
                    animationScripts = SoccerTournamentAnimation;
                }
            }
            else if (sport == Sport.PencakSilat)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = PencakSilatTrainingAnimation;
                }
                else
                {
                    animationScripts = PencakSilatTournamentAnimation;
                }
            }
            else if (sport == Sport.Rowing)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = RowingTrainingAnimation;
                }
                else
                {
                    animationScripts = RowingTournamentAnimation;
                }
            }
            else if (sport == Sport.Trampoline)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = TrampolineTrainingAnimation;
                }
                else
                {
                    animationScripts = TrampolineTournamentAnimation;
                }
            }
            else if (sport == Sport.SynchronizeSwimming)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = SynchronizeSwimmingTrainingAnimation;
                }
                else
                {
                    animationScripts = SynchronizeSwimmingTournamentAnimation;
                }
            }
            else if (sport == Sport.PoleVault)
            {
                if (gameType == GameType.Training)
                {
                    animationScripts = PoleVaultTrainingAnimation;
                }
                else
                {
                    animationScripts = PoleVaultTournamentAnimation;
                }
            }

            // Still null here when the sport matched none of the branches, so callers get null
            // rather than an empty list.
            return animationScripts;

        }

        /// <summary>
        /// These getters take no arguments and return their shared list as is, without copying it.
        /// </summary>
        public static List<string> GetIdleAnimation()
        {
            return IdleAnimation;
        }
        /// <summary>
        /// The gacha list is the only one here mixing idle poses with a sport clip.
        /// </summary>
        public static List<string> GetGachaAnimation()
        {
            return GachaAnimation;
        }
        public static List<string> GetGymAnimation()
        {
            return GymAnimation;
        }
        public static List<string> GetResultAnimation()
        {
            return ResultAnimation;
        }
    }
}
