/*
 * Kinds of mission goal, with Null as 0 and explicit values from 1 to 27, covering scores, counts,
 * times, health and per-sport results. Because each value is fixed by hand, reordering members
 * keeps their stored numbers unchanged.
 */
using CyroNix.Utility;

namespace JalnoVik.Data
{
	public enum MissionType {
		Null					= 0,
		Score					= 1,
		AthleteLevel			= 2,
		Time					= 3,
		FirstScore				= 4,
		ArrowCount				= 5,
		ScorePerShot			= 6,
		BadmintonResult			= 7,
		Point					= 8,
		PointDifference			= 9,
        SmashCount				= 10,
        RunCount				= 11,
        FirstGoal				= 12,
        GoalCount				= 13,
        PencakSilatResult		= 14,
        RemainingHealth			= 15,
        HitChainCount			= 16,
        HealthLayer				= 17,
        PoleVaultResult			= 18,
        FirstJumpScore			= 19,
        StumbleCount			= 20,
        RunSpeed				= 21,
        HitObstacleCount		= 22,
        EnterGateCount			= 23,
        ButtonChainCount		= 24,
        SequenceCount			= 25,
        GestureCount			= 26,
        DesignatedPoseCount		= 27
	};

}
