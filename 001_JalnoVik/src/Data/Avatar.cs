/*
 * Holds a character's look: gender, skin colour and the catalogue IDs of the head, body, pants and
 * accessory pieces. It is filled either from a stored BSON document or by copying another Avatar.
 * Slot IDs are resolved through AvatarData.GetAvatarData to find each piece's single effect. The
 * two GetAvatarStatus overloads total those effects, one as a list with one entry per effect type
 * and one for a single requested type. IsSame compares outfits by slot IDs alone.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;
using JalnoVik.Character;

namespace JalnoVik.Data
{
    public class Avatar
    {
        Gender gender;
        int skinColor;
        /// <summary>
        /// Slot values are catalogue IDs passed to AvatarData.GetAvatarData. string.Empty marks an
        /// empty slot: the list overload checks only the accessory for it, and the string overload
        /// checks every slot.
        /// </summary>
        string headAvatar;
        string bodyAvatar;
        string pantsAvatar;
        string accessoryAvatar;

        public Avatar()
        {

        }

        public Gender Gender
        {
            get { return gender; }
            set { gender = value; }
        }

        public int SkinColor
        {
            get { return skinColor; }
            set { skinColor = value; }
        }

        public string HeadAvatar
        {
            get { return headAvatar; }
            set { headAvatar = value; }
        }

        public string BodyAvatar
        {
            get { return bodyAvatar; }
            set { bodyAvatar = value; }
        }

        public string PantsAvatar
        {
            get { return pantsAvatar; }
            set { pantsAvatar = value; }
        }

        public string AccessoryAvatar
        {
            get { return accessoryAvatar; }
            set { accessoryAvatar = value; }
        }

        /// <summary>
        /// Reads six fixed keys, with the gender stored as an integer and cast to the Gender enum.
        /// A missing key throws from the BsonDocument indexer and a value of the wrong BSON type
        /// throws from the As accessor, leaving any fields assigned before it already changed.
        /// </summary>
        public void SetAvatar(BsonDocument avatarDetail)
        {
            Gender = (Gender)avatarDetail["Gender"].AsInt32;
            SkinColor = avatarDetail["SkinColor"].AsInt32;
            HeadAvatar = avatarDetail["HeadAvatar"].AsString;
            BodyAvatar = avatarDetail["BodyAvatar"].AsString;
            PantsAvatar = avatarDetail["PantsAvatar"].AsString;
            AccessoryAvatar = avatarDetail["AccessoryAvatar"].AsString;
        }

        /// <summary>
        /// Copies all six values, so afterwards both avatars hold the same slot IDs and gender,
        /// while later assignments to one leave the other unchanged.
        /// </summary>
        public void SetAvatar(Avatar avatar)
        {
            gender = avatar.Gender;
            SkinColor = avatar.SkinColor;
            HeadAvatar = avatar.HeadAvatar;
            BodyAvatar = avatar.BodyAvatar;
            PantsAvatar = avatar.PantsAvatar;
            AccessoryAvatar = avatar.AccessoryAvatar;
        }

        /// <summary>
        /// Merges the effects of the four slots, summing values of the same effect type. An empty
        /// accessory slot adds nothing, as in the string overload.
        /// </summary>
        public List<AvatarEffect> GetAvatarStatus()
        {
            // The head slot has no empty check and seeds the list with its effect, so each loop
            // below starts with at least one entry to scan.
            List<AvatarEffect> avatarEffectList = new List<AvatarEffect>();

            #region avatarEffectList filler
            AvatarDetail avatarDetail = AvatarData.GetAvatarData(headAvatar);
            avatarEffectList.Add(avatarDetail.avatarEffects);

            avatarDetail = AvatarData.GetAvatarData(bodyAvatar);
            // Scans for an entry with the same effect type. A match is replaced by a summed copy;
            // otherwise, reaching the last index appends this slot's effect. For example, head
            // Speed 5 and body Speed 3 give one entry, Speed 8, and pants Power 2 then adds a
            // second entry.
            for (int i = 0; i < avatarEffectList.Count; i++)
            {
                if (avatarEffectList[i].effectType == avatarDetail.avatarEffects.effectType)
                {
                    // The summed value goes into a new effect object, so the catalogue entry for
                    // the head (or the first matching slot) keeps its stored value.
                    avatarEffectList[i] = new AvatarEffect { effectType = avatarEffectList[i].effectType, effectValue = avatarEffectList[i].effectValue + avatarDetail.avatarEffects.effectValue };
                    break;
                }
                else if (i == avatarEffectList.Count - 1)
                {
                    avatarEffectList.Add(avatarDetail.avatarEffects);
                    // This break is required: without it the loop would move on to the entry just
                    // appended, match its own type and double its value.
                    break;
                }
            }

            avatarDetail = AvatarData.GetAvatarData(pantsAvatar);
            for (int i = 0; i < avatarEffectList.Count; i++)
            {
                if (avatarEffectList[i].effectType == avatarDetail.avatarEffects.effectType)
                {
                    avatarEffectList[i] = new AvatarEffect { effectType = avatarEffectList[i].effectType, effectValue = avatarEffectList[i].effectValue + avatarDetail.avatarEffects.effectValue };
                    break;
                }
                else if (i == avatarEffectList.Count - 1)
                {
                    avatarEffectList.Add(avatarDetail.avatarEffects);
                    break;
                }
            }

            // The accessory is the only slot checked for an empty ID in this overload, and
            // returning here skips its catalogue lookup.
            if (accessoryAvatar == string.Empty)
                return avatarEffectList;

            avatarDetail = AvatarData.GetAvatarData(accessoryAvatar);
            for (int i = 0; i < avatarEffectList.Count; i++)
            {
                if (avatarEffectList[i].effectType == avatarDetail.avatarEffects.effectType)
                {
                    avatarEffectList[i] = new AvatarEffect { effectType = avatarEffectList[i].effectType, effectValue = avatarEffectList[i].effectValue + avatarDetail.avatarEffects.effectValue };
                    break;
                }
                else if (i == avatarEffectList.Count - 1)
                {
                    avatarEffectList.Add(avatarDetail.avatarEffects);
                    break;
                }
            }
            #endregion

            return avatarEffectList;
        }

        /// <summary>
        /// Adds up the effect values of every non-empty slot whose effect type equals type exactly
        /// (ordinal, case-sensitive) and returns 0 when none matches.
        /// </summary>
        public int GetAvatarStatus(string type)
        {
            int value = 0;
            AvatarDetail avatarDetail;
            if (headAvatar != string.Empty)
            {
                avatarDetail = AvatarData.GetAvatarData(headAvatar);
                if (avatarDetail.avatarEffects.effectType == type)
                    value += avatarDetail.avatarEffects.effectValue;
            }

            if (bodyAvatar != string.Empty)
            {
                avatarDetail = AvatarData.GetAvatarData(bodyAvatar);
                if (avatarDetail.avatarEffects.effectType == type)
                    value += avatarDetail.avatarEffects.effectValue;
            }

            if (pantsAvatar != string.Empty)
            {
                avatarDetail = AvatarData.GetAvatarData(pantsAvatar);
                if (avatarDetail.avatarEffects.effectType == type)
                    value += avatarDetail.avatarEffects.effectValue;
            }

            if (accessoryAvatar != string.Empty)
            {
                avatarDetail = AvatarData.GetAvatarData(accessoryAvatar);
                if (avatarDetail.avatarEffects.effectType == type)
                    value += avatarDetail.avatarEffects.effectValue;
            }

            return value;
        }

        /// <summary>
        /// Compares only the four slot IDs with ordinal string equality, so avatars that differ
        /// only in gender or skin colour count as the same.
        /// </summary>
        public bool IsSame(Avatar avatar)
        {
            bool isSame = true;

            if (headAvatar != avatar.HeadAvatar)
                isSame = false;

            if (bodyAvatar != avatar.BodyAvatar)
                isSame = false;

            if (pantsAvatar != avatar.PantsAvatar)
                isSame = false;

            if (accessoryAvatar != avatar.AccessoryAvatar)
                isSame = false;

            return isSame;
        }
    }
}
