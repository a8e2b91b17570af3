/*
 * Moves the high jumper through three phases. First it runs straight along its right axis until x
 * reaches targetPosition. Then it turns on a quarter circle. Last it jumps in a sine arc from
 * wherever it stands toward endPosition. Run speed rises only through AddRunSpeed, and presses are
 * ignored once the jump starts. DoHighJump records the distance from jumpPos as precision.
 * UpdateFunction is not a Unity callback, so the owner must call it every frame.
 */
using UnityEngine;

namespace JalnoVik.Competition.HighJump
{
    public class HighJumpPlayer : MonoBehaviour
    {
        private enum HighJumpState
        {
            Run = 0,
            Circle = 1,
            Jump = 2
        }

        HighJumpState currState = HighJumpState.Run;
        public float runSpeed = 0;
        public Vector3 targetPosition;
        public Vector3 jumpPos;
        [Header("Circle Run")]
        public float dist;
        public float newRotationY;
        public float rotationSpeed;
        public float time;
        [Header("Jumping")]
        public  Vector3 endPosition;
        public float jumpSpeed;
        public float trajectoryHeight;

        float timeEnumerator;
        Vector3 currentPosition;
        Vector3 startPosition;

		float jumpPrecision = 0;

		public float JumpPrecision {
			get { return jumpPrecision; }
		}

        void Start()
        {
            // dist treats the root mean square of the x and z offsets as a radius and multiplies
            // it by π/2. Example: offsets of 3 and 4 give sqrt(12.5) ≈ 3.54, so dist ≈ 5.55.
            float powX = Mathf.Pow(Mathf.Abs(jumpPos.x - targetPosition.x), 2);
            float powZ = Mathf.Pow(Mathf.Abs(jumpPos.z - targetPosition.z), 2);
            float meanPow = (powX + powZ)/2;
            float meanSqrt = Mathf.Sqrt(meanPow);
            dist = meanSqrt * (Mathf.PI/2);
        }
        public void UpdateFunction()
        {
            if(currState == HighJumpState.Run)
            {
                if(transform.position.x < targetPosition.x)
                {
                    // The step is runSpeed units per frame, with no deltaTime, so speed depends on
                    // frame rate.
                    transform.position = transform.position + transform.right*runSpeed;
                }
                else
                {
                    // Snapping to the target gives the turn an exact starting point.
                    transform.position = targetPosition;
                    currState = HighJumpState.Circle;
                }
            }
            else if (currState == HighJumpState.Circle)
            {
                // time is the number of frames needed to cover dist, and 90 degrees is spread
                // across them. Example: dist 5.55 at runSpeed 0.1 takes 55.5 frames at about 1.62
                // degrees each. This phase has no exit of its own, so turning continues until
                // DoHighJump.
                time = dist/runSpeed;
                rotationSpeed = 90/time;
                newRotationY = newRotationY + rotationSpeed;
                transform.eulerAngles = new Vector3(0, newRotationY, 0);
                transform.position = transform.position + transform.right*runSpeed;
            }
            else if (currState == HighJumpState.Jump)
            {
                // With jumpSpeed 5 the jump lasts one second. Past 1, Lerp clamps and the sine
                // term is 0, so the player rests at endPosition.
                timeEnumerator += Time.deltaTime * 0.2f * jumpSpeed;
                currentPosition = Vector3.Lerp (startPosition, endPosition, timeEnumerator);
                currentPosition.y += trajectoryHeight * Mathf.Sin (Mathf.Clamp01 (timeEnumerator) * Mathf.PI);
                transform.position = currentPosition;
            }
        }

        public void DoHighJump()
        {			
			// Precision is the distance to jumpPos at the moment of the press; smaller is better.
			jumpPrecision = Vector3.Distance(transform.position, jumpPos);

			startPosition = transform.position;
            currState = HighJumpState.Jump;
        }

        public void AddRunSpeed()
        {
            if(currState != HighJumpState.Jump)
                runSpeed += 0.01f;
        }
    }
}
