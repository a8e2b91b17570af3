/*
 * A button for use inside a scroll view that stops reacting once its world position leaves a
 * configured x and/or y range. The range is normally the visible window. It sets isOutOfPosition,
 * which the base touch handlers check before acting.
 */
using CyroNix.UI;
using UnityEngine;

namespace CyroNix.UI
{
    public class ScrollViewButton : ButtonHandler
    {
        [Header("X Component")]
        [SerializeField]
        private bool isCheckX;
        [SerializeField]
        private float activeMinX;
        [SerializeField]
        private float activeMaxX;

        [Header("Y Component")]
        [SerializeField]
        private bool isCheckY;
        [SerializeField]
        private float activeMinY;
        [SerializeField]
        private float activeMaxY;
        // Update is called once per frame
        protected override void Update()
        {
            if (isActive)
            {
                // The base update runs before the position test, so for this frame it still sees
                // the previous frame's isOutOfPosition.
                base.Update();
                if (isCheckX)
                {
                    // An out-of-range x returns at once and skips the y test. For example, with a
                    // range from 0 to 5 and x at 6, the button is marked out of position.
                    if(this.transform.position.x < activeMinX)
                    {
                        isOutOfPosition = true;
                        return;
                    }
                    else if(this.transform.position.x > activeMaxX)
                    {
                        isOutOfPosition = true;
                        return;
                    }
                    else
                    {
                        // An in-range x clears the flag, but the y test below can still set it
                        // again.
                        isOutOfPosition = false;
                    }
                }

                if( isCheckY)
                {
                    if(this.transform.position.y < activeMinY)
                    {
                        isOutOfPosition = true;
                        return;
                    }
                    else if(this.transform.position.y > activeMaxY)
                    {
                        isOutOfPosition = true;
                        return;
                    }
                    else
                    {
                        isOutOfPosition = false;
                    }
                }
            }
        }
    }
}
