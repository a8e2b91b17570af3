using UnityEngine;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Competition.Badminton
{
    /// <summary>
    /// Common part of the two sides of a match, the human player and the computer rival. Each side
    /// spawns its character, moves inside its own half of the court and strikes the shared shuttle
    /// through BadmintonBall.DoHit, which remembers the striker as lastHitBy.
    /// </summary>
    public class BadmintonActor : MonoBehaviour
    {
        /// <summary>
        /// Identifies the striker to the shuttle and the game. 0 is the human player: BadmintonBall
        /// gives actor 0 the smash and swing-skill bonuses and counts its smashes, and the game
        /// shows the attack indicator when the last striker has the player's id. The rival needs
        /// any other value, set on its scene object.
        /// </summary>
        public int actorId;

        /// <summary>
        /// The one shuttle of the match, shared by both sides.
        /// </summary>
        [SerializeField]
        protected BadmintonBall badmintonBall;

        /// <summary>
        /// The spawned athlete model, a child of this object; set by the subclass Initialize.
        /// </summary>
        protected CharacterController character;

        /// <summary>
        /// Serve spot in the ball parent's local space, where ResetPosition puts the side back at
        /// the start of every rally.
        /// </summary>
        protected Vector3 initialPosition;

        /// <summary>
        /// While false the side ignores input, does not move and does not chase.
        /// </summary>
        protected bool isActive;

        /// <summary>
        /// Court units per second for the rival, a step factor per move event for the player.
        /// </summary>
        protected float moveSpeed;

        /// <summary>
        /// Last movement direction on the court floor (x and z, y kept at 0); it picks the run
        /// animation.
        /// </summary>
        protected Vector3 moveDirection;

        /// <summary>
        /// Local x and z limits of this side's half of the court; every move is clamped to them.
        /// </summary>
        protected float minXBoundary;
        protected float maxXBoundary;
        protected float minZBoundary;
        protected float maxZBoundary;
    }
}
