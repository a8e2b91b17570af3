/*
 * Pulses each assigned sprite's transparency between 0.4 and 1.0, starting from the sprite's own
 * alpha and fading down first.
 */
using UnityEngine;

public class ArrowSpriteHighlight : MonoBehaviour 
{
    [SerializeField] private SpriteRenderer[] arrowSprite;
    float[] arrowAlpha = new float[3];
    float[] alphaMultiplier = new float[3];

    void Start () 
    {
        for (int i = 0; i < arrowSprite.Length; i++)
        {
            arrowAlpha[i] = arrowSprite[i].color.a;
            alphaMultiplier[i] = -1.0f;
        }
    }

    void Update()
    {
        for (int i = 0; i < arrowSprite.Length; i++)
        {
            // Alpha moves 1.05 per second in the current direction, so a full sweep from 1.0 down
            // to 0.4 takes about 0.57 seconds.
            arrowAlpha[i] += Time.deltaTime * 1.05f *  alphaMultiplier[i];
            // On crossing a bound the value is clamped to it and the direction flips, which makes
            // the fade bounce.
            if (arrowAlpha[i] < 0.4f)
            {
                arrowAlpha[i] = 0.4f;
                alphaMultiplier[i] = 1.0f;
            }
            else if (arrowAlpha[i] > 1.0f)
            {
                arrowAlpha[i] = 1.0f;
                alphaMultiplier[i] = -1.0f;
            }
            // Only alpha changes; the colour channels are copied back from the renderer.
            arrowSprite[i].color = new Color (arrowSprite[i].color.r, arrowSprite[i].color.g, arrowSprite[i].color.b, arrowAlpha[i]);
        }
    }

}
