/*
 * Runs the alternating-tap challenge of the pencak silat match. Left and right button taps arrive
 * through the "AlternateTapEvent" Messenger event. Only a tap on the expected side counts. Each
 * counted tap adds 100/12 to the score on the parent PencakSilatTournament, sets which side is
 * expected next, brightens the tapped side, dims the other side and shrinks the other side's first
 * sprite. Update animates these shrinks for each side independently. After ten counted taps, about
 * 83.3 points, it reports success and destroys itself.
 */
using UnityEngine;
using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.Competition.PencakSilat
{
    public class AlternateTapInput : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer[] leftSprite;
        [SerializeField] private SpriteRenderer[] rightSprite;

        private PencakSilatTournament gameManager;
        private float sizeL, sizeR;
        private float startTimeL, sizeDifferenceL, sizeProgressL, shrinkRateL;
        private float startTimeR, sizeDifferenceR, sizeProgressR, shrinkRateR;
        private Vector3 startSizeL, targetSizeL;
        private Vector3 startSizeR, targetSizeR;
        private bool isShrinkingL = false;
        private bool isShrinkingR = false;
        private int tapAmount = 0;
        private int tapSide = 0;
        // Start is called before the first frame update
        void Start()
        {
            // A PencakSilatTournament component is required on the parent object.
            gameManager = transform.parent.GetComponent<PencakSilatTournament>();
            // Only the x scale is read, but shrink targets are uniform on all three axes.
            sizeL = leftSprite[0].transform.localScale.x;
            sizeR = rightSprite[0].transform.localScale.x;
            Messenger.AddListener<ButtonHandler, ButtonState>("AlternateTapEvent", AlternateTapHandler);
        }

        // Update is called once per frame
        void Update()
        {
            if (isShrinkingL)
            {
                // sizeDifference cancels out, so shrinkRate rises by 4 per second and each shrink
                // finishes in 0.25 seconds.
                sizeProgressL = (Time.time - startTimeL) * (sizeDifferenceL * 4);
                shrinkRateL = sizeProgressL / sizeDifferenceL;

                leftSprite[0].transform.localScale = Vector3.Lerp(startSizeL, targetSizeL, shrinkRateL);

                // Lerp clamps the rate, so overshooting 1 on the last frame leaves the sprite
                // exactly at target.
                if (shrinkRateL >= 1.0f)
                    isShrinkingL = false;
            }

            if (isShrinkingR)
            {
                sizeProgressR = (Time.time - startTimeR) * (sizeDifferenceR * 4);
                shrinkRateR = sizeProgressR / sizeDifferenceR;

                rightSprite[0].transform.localScale = Vector3.Lerp(startSizeR, targetSizeR, shrinkRateR);

                if (shrinkRateR >= 1.0f)
                    isShrinkingR = false;
            }

        }
        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("AlternateTapEvent", AlternateTapHandler);
        }

        void AlternateTapHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            // Only the Down state is treated as a tap.
            if (buttonState == ButtonState.Down)
            {
                Debug.Log(eventObject.name);
                if (eventObject.name == "Left Button Collider")
                {
                    Tap(-1);
                }
                else if (eventObject.name == "Right Button Collider")
                {
                    Tap(1);
                }
            }
        }

        void Tap(int side)
        {
            // The first tap on either side sets the expected side. Taps on the wrong side are
            // ignored with no penalty.
            if (tapSide == 0)
                tapSide = side;
            if (tapSide == side)
            {
                tapAmount += 1;
                gameManager.StoreScore(100f / 12f);
                if (side == -1)
                {
                    // A left tap shrinks the right sprite, since Shrink(1) selects the right side.
                    Shrink(1);
                    leftSprite[0].color = new Color(leftSprite[0].color.r, leftSprite[0].color.g, leftSprite[0].color.b, 1.0f);
                    leftSprite[1].color = new Color(leftSprite[1].color.r, leftSprite[1].color.g, leftSprite[1].color.b, 1.0f);
                    rightSprite[0].color = new Color(rightSprite[0].color.r, rightSprite[0].color.g, rightSprite[0].color.b, 0.3f);
                    rightSprite[1].color = new Color(rightSprite[1].color.r, rightSprite[1].color.g, rightSprite[1].color.b, 0.3f);
                    // The next tap must be on the opposite side.
                    tapSide = 1;
                }
                else if (side == 1)
                {
                    Shrink(0);
                    leftSprite[0].color = new Color(leftSprite[0].color.r, leftSprite[0].color.g, leftSprite[0].color.b, 0.3f);
                    leftSprite[1].color = new Color(leftSprite[1].color.r, leftSprite[1].color.g, leftSprite[1].color.b, 0.3f);
                    rightSprite[0].color = new Color(rightSprite[0].color.r, rightSprite[0].color.g, rightSprite[0].color.b, 1.0f);
                    rightSprite[1].color = new Color(rightSprite[1].color.r, rightSprite[1].color.g, rightSprite[1].color.b, 1.0f); 
                    tapSide = -1;
                }

                // Destroying the object runs OnDestroy, which removes the Messenger listener.
                if (tapAmount >= 10)
                {
                    gameManager.InputSuccessful(true);
                    Destroy(gameObject);
                }

            }
        }

    
        void Shrink(int side)
        {
            if (side == 0)
            {
                // Each shrink lowers the target scale by 0.2. Over ten alternating taps each side
                // shrinks five times, so a starting scale of 1.5 ends at 0.5.
                sizeL -= 0.2f;
                // The animation starts from the current scale, so a new tap during a shrink
                // continues from where that shrink has got to.
                startSizeL = leftSprite[0].transform.localScale;
                targetSizeL = new Vector3(sizeL, sizeL, sizeL);
                sizeDifferenceL = 0.1f;
                startTimeL = Time.time;
                isShrinkingL = true;
            }
            else
            {
                sizeR -= 0.2f;
                startSizeR = rightSprite[0].transform.localScale;
                targetSizeR = new Vector3(sizeR, sizeR, sizeR);
                sizeDifferenceR = 0.1f;
                startTimeR = Time.time;
                isShrinkingR = true;
            }
        }
    }
}
