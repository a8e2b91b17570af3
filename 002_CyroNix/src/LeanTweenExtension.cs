/*
 * Turns a LeanTween ALPHA tween into one that fades a SpriteRenderer or TextMeshPro on the tweened
 * transform. ExtendLeanTweenAlpha finds the component and passes it to a private setter. The
 * setter starts the tween from the current alpha, registers a shared callback that writes each
 * tweened value into the color's alpha, and retypes the tween as CALLBACK.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTweenExtension
{
    /// <summary>
    /// LeanTween calls this with the tweened value and the object given to setOnUpdate. Only alpha
    /// changes; RGB is kept.
    /// </summary>
    private static Action<float, object> updateTextMEshAlpha = (alpha, SceneText) =>
    {
        Color color = ((TextMeshPro)SceneText).color;
        color.a = alpha;
        ((TextMeshPro)SceneText).color = color;
    };

    private static Action<float, object> updateSpriteAlpha = (alpha, SceneSprite) =>
    {
        Color color = ((SpriteRenderer)SceneSprite).color;
        color.a = alpha;
        ((SpriteRenderer)SceneSprite).color = color;
    };

    public static LTDescr ExtendLeanTweenAlpha(this LTDescr ltdescr)
    {
        TextMeshPro _meshPro = null;
        SpriteRenderer _spriteRenderer = null;
        // The SpriteRenderer is checked first, so it wins when both components exist.
        _spriteRenderer = ltdescr.trans.GetComponent<SpriteRenderer>();
        if (_spriteRenderer != null)
            return ltdescr.setSpriteRenderer(_spriteRenderer);

        _meshPro = ltdescr.trans.GetComponent<TextMeshPro>();
        if (_meshPro != null)
            return ltdescr.setTextMeshPro(_meshPro);
        // Returns null when neither component is found, so a chained call would fail.
        return null;
    }

    private static LTDescr setTextMeshPro(this LTDescr ltdescr, TextMeshPro textMeshPro)
    {
        if (textMeshPro == null)
        {
            throw new UnityException("LeanTween.setText(): no text provided");
        }


        if (ltdescr.type == TweenAction.ALPHA)
        {
            // Only x carries the value. For example, a current alpha of 0.5 tweened to 0 starts at
            // 0.5 rather than jumping.
            ltdescr.setFrom(new Vector3(textMeshPro.color.a, 0f, 0f));
            ltdescr.setOnUpdate(updateTextMEshAlpha, textMeshPro);
        }
        else
        {
            throw new UnityException("LeanTween.setText(): action not yet supported " + ltdescr.type);
        }
        // Changes the type after setFrom, so the tween runs through the update callback instead of
        // the ALPHA action.
        ltdescr.type = TweenAction.CALLBACK;
        return ltdescr;
    }

    private static LTDescr setSpriteRenderer(this LTDescr ltdescr, SpriteRenderer spriteRenderer)
    {
        if (spriteRenderer == null)
        {
            throw new UnityException("LeanTween.setSprite(): no sprite provided");
        }


        if (ltdescr.type == TweenAction.ALPHA)
        {
            ltdescr.setFrom(new Vector3(spriteRenderer.color.a, 0f, 0f));
            ltdescr.setOnUpdate(updateSpriteAlpha, spriteRenderer);
        }
        else
        {
            throw new UnityException("LeanTween.setSprite(): action not yet supported " + ltdescr.type);
        }
        ltdescr.type = TweenAction.CALLBACK;
        return ltdescr;
    }
}
