using System;
using System.Collections.Generic;
using UnityEngine;

using JalnoVik.Data;
using JalnoVik.Game;

namespace JalnoVik.Character
{
    /// <summary>
    /// The animated character on a CharacterFactory prefab. Dresses the AvatarController beside it
    /// from a saved avatar, an owned unit or at random, and plays clips through the
    /// CharacterAnimator beside it. A character made while a game runs gets that game's animation
    /// set at initialization; menus pick their set with the Set*Animation methods.
    /// </summary>
    public class CharacterController : MonoBehaviour
    {
        public AvatarController avatarController;
        public CharacterAnimator characterAnimator;

        public event Action<string> OnAnimationStarted
        {
            add { characterAnimator.OnAnimationStarted += value; }
            remove { characterAnimator.OnAnimationStarted -= value; }
        }

        public event Action<string> OnAnimationEnded
        {
            add { characterAnimator.OnAnimationEnded += value; }
            remove { characterAnimator.OnAnimationEnded -= value; }
        }

        public void InitializeCharacter(JalnoVik.Data.Avatar avatar)
        {
            avatarController.SetAvatar(avatar);

            SetGameAnimation(GameManager.SportType, true);
        }

        /// <summary>
        /// The unit gives gender, skin, hair and eyes; it wears the player's costume, whose effects
        /// the games add to the unit's stats. A sportID of -1 looks the unit up in the sport being
        /// played.
        /// </summary>
        public void InitializeCharacter(string unitID, int sportID = -1)
        {
            if (sportID == -1)
            {
                sportID = (int)GameManager.SportType;
            }
            UnitData unitData = PlayerData.GetUnit(unitID, sportID);
            JalnoVik.Data.Avatar costume = PlayerData.PlayerAvatar;

            avatarController.InitializeAvatar();
            avatarController.SetGender(unitData.Gender);
            avatarController.SetSkin(unitData.SkinColor);
            avatarController.SetHair(unitData.HairIndex);
            avatarController.SetEyes(unitData.EyeIndex);
            avatarController.SetClothes(costume.BodyAvatar);
            avatarController.SetPants(costume.PantsAvatar);
            avatarController.SetShoes(costume.PantsAvatar);
            avatarController.SetAccessories(costume.AccessoryAvatar);

            SetGameAnimation(GameManager.SportType, true);
        }

        /// <summary>
        /// A random look for opponents and extras. The prefab's gender is kept; the Gender.Null
        /// prefab gets a random one. Only a given sportID also hangs that sport's props on the
        /// hands; -1 takes the animations of the sport being played without props.
        /// </summary>
        public void InitializeRandomCharacter(int sportID = -1)
        {
            Gender gender = avatarController.gender;
            if (gender == Gender.Null)
            {
                gender = (Gender)UnityEngine.Random.Range(0, 2);
            }

            avatarController.InitializeAvatar();
            avatarController.SetGender(gender);
            avatarController.SetSkin(AvatarSkin.GetRandomAvatar());
            avatarController.SetHair(AvatarHair.GetRandomAvatar());
            avatarController.SetEyes(AvatarEyes.GetRandomAvatar());
            avatarController.SetClothes(AvatarClothes.GetRandomAvatar());
            avatarController.SetPants(AvatarPants.GetRandomAvatar());
            avatarController.SetShoes(AvatarShoes.GetRandomAvatar());
            avatarController.SetAccessories(AvatarAccessories.GetRandomAvatar());

            if (sportID == -1)
            {
                SetGameAnimation(GameManager.SportType, false);
            }
            else
            {
                SetGameAnimation((Sport)sportID, true);
            }
        }

        /// <summary>
        /// Outside a game the sport is Null and nothing is added, so menu characters carry no
        /// props.
        /// </summary>
        void SetGameAnimation(Sport sport, bool hasSportAccessories)
        {
            List<string> gameAnimation = CharacterAnimationFactory.GetAnimation(sport, GameManager.GameType);
            if (gameAnimation != null)
            {
                characterAnimator.AddAnimation(gameAnimation);
                if (hasSportAccessories)
                {
                    avatarController.SetSportAccessories(sport, GameManager.GameType);
                }
            }
        }

        public void SetIdleAnimation()
        {
            characterAnimator.AddAnimation(CharacterAnimationFactory.GetIdleAnimation());
        }

        public void SetGymAnimation()
        {
            characterAnimator.AddAnimation(CharacterAnimationFactory.GetGymAnimation());
        }

        public void SetGachaAnimation()
        {
            characterAnimator.AddAnimation(CharacterAnimationFactory.GetGachaAnimation());
        }

        public void PlayAnimation(string animationName, float fadeLength = 0.3f)
        {
            characterAnimator.PlayAnimation(animationName, fadeLength);
        }

        public void QueueAnimation(string animationName)
        {
            characterAnimator.QueueAnimation(animationName);
        }

        public void SetAnimationSpeed(string animationName, float speed)
        {
            characterAnimator.SetAnimationSpeed(animationName, speed);
        }

        public void StopAnimation()
        {
            characterAnimator.StopAnimation();
        }

        /// <summary>
        /// Sets one part by its index; a hair of 4000 or more hides the head.
        /// </summary>
        public void OverrideAvatar(string part, int index)
        {
            switch (part)
            {
                case "Skin":
                    avatarController.SetSkin(index);
                    break;
                case "Hair":
                    avatarController.SetHair(index);
                    break;
                case "Eyes":
                    avatarController.SetEyes(index);
                    break;
                case "Clothes":
                    avatarController.SetClothes(index);
                    break;
                case "Pants":
                    avatarController.SetPants(index);
                    break;
                case "Shoes":
                    avatarController.SetShoes(index);
                    break;
                case "Accessories":
                    avatarController.SetAccessories(index);
                    break;
            }
        }

        public Gender GetGender()
        {
            return avatarController.gender;
        }

        public Transform GetRightHandDummy()
        {
            return avatarController.rightHandDummy.transform;
        }

        public Transform GetLeftHandDummy()
        {
            return avatarController.leftHandDummy.transform;
        }

        public void SetToBlack()
        {
            avatarController.SetToBlack();
        }

        public void FadeToColor(Action onCompleteCallback)
        {
            avatarController.FadeToColor(onCompleteCallback);
        }
    }
}
