using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Character
{
    /// <summary>
    /// Plays the character's clips on the legacy Animation beside it. Queued clips wait in this
    /// component's own queue and start one after another as each clip stops, so every clip that
    /// starts or ends by itself is reported through OnAnimationStarted and OnAnimationEnded.
    /// </summary>
    public class CharacterAnimator : MonoBehaviour
    {
        public Animation characterAnimation;

        public event Action<string> OnAnimationStarted;
        public event Action<string> OnAnimationEnded;

        string currentAnimation;
        Queue<string> animationQueue = new Queue<string>();

        /// <summary>
        /// Adds a clip for every name the Animation does not hold yet, so loading a set twice or
        /// two sets sharing a name keeps one clip per name. Art is not shipped, so each clip is
        /// an empty legacy clip named after its animation.
        /// </summary>
        public void AddAnimation(List<string> animationNames)
        {
            for (int i = 0; i < animationNames.Count; i++)
            {
                if (characterAnimation.GetClip(animationNames[i]) == null)
                {
                    AnimationClip clip = new AnimationClip();
                    clip.name = animationNames[i];
                    clip.legacy = true;
                    characterAnimation.AddClip(clip, animationNames[i]);
                }
            }
        }

        /// <summary>
        /// Drops the queue and fades into the clip over fadeLength seconds; 0 switches at once.
        /// </summary>
        public void PlayAnimation(string animationName, float fadeLength = 0.3f)
        {
            animationQueue.Clear();
            characterAnimation.CrossFade(animationName, fadeLength);
            StartAnimation(animationName);
        }

        /// <summary>
        /// The clip starts once the clips before it have stopped; with nothing playing it starts
        /// at once.
        /// </summary>
        public void QueueAnimation(string animationName)
        {
            if (currentAnimation == null)
            {
                characterAnimation.Play(animationName);
                StartAnimation(animationName);
            }
            else
            {
                animationQueue.Enqueue(animationName);
            }
        }

        public void SetAnimationSpeed(string animationName, float speed)
        {
            characterAnimation[animationName].speed = speed;
        }

        /// <summary>
        /// Stops every clip and drops the queue; the stopped clip is not reported as ended.
        /// </summary>
        public void StopAnimation()
        {
            animationQueue.Clear();
            characterAnimation.Stop();
            currentAnimation = null;
        }

        void Update()
        {
            if (currentAnimation != null && !characterAnimation.IsPlaying(currentAnimation))
            {
                string endedAnimation = currentAnimation;
                currentAnimation = null;
                if (OnAnimationEnded != null)
                {
                    OnAnimationEnded(endedAnimation);
                }

                if (animationQueue.Count > 0)
                {
                    string nextAnimation = animationQueue.Dequeue();
                    characterAnimation.Play(nextAnimation);
                    StartAnimation(nextAnimation);
                }
            }
        }

        void StartAnimation(string animationName)
        {
            currentAnimation = animationName;
            if (OnAnimationStarted != null)
            {
                OnAnimationStarted(animationName);
            }
        }
    }
}
