using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Character
{
    /// <summary>
    /// Hands out the character prefab per gender for callers to Instantiate. The character art is
    /// not shipped, so each prefab is built once from blank parts: the AvatarController's part
    /// renderers and dummies, a legacy Animation with its CharacterAnimator, and the
    /// CharacterController. Gender.Null gives a template whose gender the look set on it decides.
    /// </summary>
    public static class CharacterFactory
    {
        /// <summary>
        /// Inactive and kept across scenes, so the prefabs under it never run and are never
        /// unloaded; an Instantiate copy of one is active.
        /// </summary>
        static GameObject prefabHolder;
        static Dictionary<Gender, GameObject> characterPrefabs = new Dictionary<Gender, GameObject>();

        public static GameObject GetCharacter(Gender gender)
        {
            GameObject characterPrefab;
            if (!characterPrefabs.TryGetValue(gender, out characterPrefab) || characterPrefab == null)
            {
                characterPrefab = CreateCharacter(gender);
                characterPrefabs[gender] = characterPrefab;
            }
            return characterPrefab;
        }

        public static GameObject GetRandomCharacter()
        {
            return GetCharacter((Gender)Random.Range(0, 2));
        }

        static GameObject CreateCharacter(Gender gender)
        {
            if (prefabHolder == null)
            {
                prefabHolder = new GameObject("CharacterPrefabs");
                prefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(prefabHolder);
            }

            GameObject character = new GameObject("Character" + gender);
            character.transform.SetParent(prefabHolder.transform, false);

            // Parts first: the first child stands for the feet (FootballCompetition gives child 0
            // the foot collider).
            AvatarController avatarController = character.AddComponent<AvatarController>();
            avatarController.gender = gender;
            avatarController.shoesObject = CreatePart("Shoes", character, true);
            avatarController.pantsObject = CreatePart("Pants", character, true);
            avatarController.clothesObject = CreatePart("Clothes", character, true);
            avatarController.skinObject = CreatePart("Skin", character, true);
            avatarController.headObject = CreatePart("Head", character, true);
            avatarController.eyesObject = CreatePart("Eyes", character, true);
            avatarController.headDummy = CreatePart("HeadDummy", character, false);
            avatarController.rightHandDummy = CreatePart("RightHandDummy", character, false);
            avatarController.leftHandDummy = CreatePart("LeftHandDummy", character, false);

            CharacterAnimator characterAnimator = character.AddComponent<CharacterAnimator>();
            characterAnimator.characterAnimation = character.AddComponent<Animation>();

            CharacterController characterController = character.AddComponent<CharacterController>();
            characterController.avatarController = avatarController;
            characterController.characterAnimator = characterAnimator;

            return character;
        }

        static GameObject CreatePart(string partName, GameObject character, bool hasRenderer)
        {
            GameObject part = new GameObject(partName);
            part.transform.SetParent(character.transform, false);
            if (hasRenderer)
            {
                part.AddComponent<MeshRenderer>();
            }
            return part;
        }
    }
}
