/*
 * Checks that ExtendLeanTweenAlpha lets LeanTween alpha tweens fade a TextMeshPro text and a
 * SpriteRenderer, and that it refuses tweens of other kinds.
 */
using TMPro;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Framework
{
    /// <summary>
    /// ExtendLeanTweenAlpha fades a text or a sprite over the tween's frames.
    /// </summary>
    public class LeanTweenExtensionTests : EngineTest
    {
        [Fact]
        public void AlphaTweenFadesTextAndSpriteOverItsTime()
        {
            TextMeshPro text = new GameObject("SportText").AddComponent<TextMeshPro>();
            SpriteRenderer sprite = new GameObject("RankBox").AddComponent<SpriteRenderer>();
            sprite.color = new Color(1f, 1f, 1f, 0f);
            bool textDone = false;

            // The text fades from its starting alpha to 0 and the sprite rises from 0 to 1, each
            // over one second.
            LeanTween.alpha(text.gameObject, 0f, 1f).ExtendLeanTweenAlpha().setOnComplete(() => textDone = true);
            LeanTween.alpha(sprite.gameObject, 1f, 1f).ExtendLeanTweenAlpha();

            // Halfway through, both sit between 0.3 and 0.7. After 0.6 seconds more, 1.1 in all,
            // the tweens have ended and the text's completion callback has run.
            Engine.RunSeconds(0.5f);
            Assert.InRange(text.color.a, 0.3f, 0.7f);
            Assert.InRange(sprite.color.a, 0.3f, 0.7f);
            Assert.False(textDone);

            Engine.RunSeconds(0.6f);
            Assert.Equal(0f, text.color.a, 3);
            Assert.Equal(1f, sprite.color.a, 3);
            Assert.True(textDone);
        }

        [Fact]
        public void OnlyAlphaTweensCanBeExtended()
        {
            TextMeshPro text = new GameObject("Title").AddComponent<TextMeshPro>();
            GameObject empty = new GameObject("Empty");

            // A move tween throws. An alpha tween on an object with neither text nor sprite
            // returns null instead.
            UnityException error = Assert.Throws<UnityException>(() => LeanTween.moveLocalX(text.gameObject, 1f, 1f).ExtendLeanTweenAlpha());
            Assert.StartsWith("LeanTween.setText(): action not yet supported", error.Message);
            Assert.Null(LeanTween.alpha(empty, 0f, 1f).ExtendLeanTweenAlpha());
        }
    }
}
