/*
 * Dresses an avatar at runtime: each setter turns a part index into an asset name, loads a texture
 * or prefab from asset bundles and applies it to a body part renderer or an attachment point.
 * InitializeAvatar caches each part's material once, and every setter and tint method writes into
 * those cached materials. It must therefore run, through Start or SetAvatar, before any of them.
 * Sport props are spawned onto the hand dummies and can be fetched back by side, and SetToBlack
 * with FadeToColor tint every cached material from black back to full color.
 */
using UnityEngine;
using CyroNix;
using System;

using JalnoVik.Data;
using JalnoVik.Game;

namespace JalnoVik.Character
{
    public class AvatarController : MonoBehaviour
    {
        /// <summary>
        /// Guards InitializeAvatar so the materials are fetched only once; SetAvatar checks it so
        /// it can be called before Start has run.
        /// </summary>
        bool isInitialized;

        /// <summary>
        /// Read by SetSkin, SetHair, SetEyes and SetAccessories: when Female, 10000 is added to the
        /// index before lookup, so a change only affects parts set afterwards.
        /// </summary>
        public Gender gender;


        #region Part Object Reference
        /// <summary>
        /// Each part object needs a Renderer, since InitializeAvatar reads its material; the
        /// dummies are the parents for spawned hair and hand props.
        /// </summary>
        [Header("")]
        public GameObject clothesObject;
        public GameObject pantsObject;
        public GameObject skinObject;
        public GameObject headObject;
        public GameObject shoesObject;
        public GameObject eyesObject;

        /// <summary>
        /// Unity's Renderer.material returns an instance owned by that renderer, so texture and
        /// color changes made through these fields touch only this avatar.
        /// </summary>
        Material clothesMaterial;
        Material pantsMaterial;
        Material skinMaterial;
        Material headMaterial;
        Material shoesMaterial;
        Material eyesMaterial;
        Material hairMaterial;

        public GameObject headDummy;
        public GameObject rightHandDummy;
        public GameObject leftHandDummy;

        /// <summary>
        /// The currently spawned hair and accessory instances, destroyed before a replacement is
        /// spawned.
        /// </summary>
        GameObject currHairObject;
        GameObject currAccessoriesObject;

        /// <summary>
        /// Hold the props from SetSportAccessories for GetSportAccessories; they stay null while no
        /// prop was put in that hand.
        /// </summary>
        GameObject leftHandAccessory;
        GameObject rightHandAccessory;
        #endregion

        void Start()
        {
            InitializeAvatar();
        }

        /// <summary>
        /// isInitialized is set before the materials are fetched, so if a part lacks a Renderer the
        /// throw leaves it true and later calls do not retry.
        /// </summary>
        public void InitializeAvatar()
        {
            if (!isInitialized)
            {
                isInitialized = true;

                clothesMaterial = clothesObject.GetComponent<Renderer>().material;
                pantsMaterial = pantsObject.GetComponent<Renderer>().material;
                skinMaterial = skinObject.GetComponent<Renderer>().material;
                headMaterial = headObject.GetComponent<Renderer>().material;
                shoesMaterial = shoesObject.GetComponent<Renderer>().material;
                eyesMaterial = eyesObject.GetComponent<Renderer>().material;
            }
        }

        /// <summary>
        /// Gender is set first because the skin, hair, eyes and accessory setters read it to offset
        /// their indices.
        /// </summary>
        public void SetAvatar(JalnoVik.Data.Avatar avatar)
        {
            if (!isInitialized)
            {
                InitializeAvatar();
            }

            SetGender(avatar.Gender);

            SetSkin(avatar.SkinColor);

            SetHair(avatar.HeadAvatar);
            SetEyes(avatar.HeadAvatar);

            SetClothes(avatar.BodyAvatar);
            SetPants(avatar.PantsAvatar);
            SetShoes(avatar.PantsAvatar);

            SetAccessories(avatar.AccessoryAvatar);
        }

        public void SetGender(Gender _gender)
        {
            gender = _gender;
        }

        /// <summary>
        /// The index maps to an asset name through AvatarSkin.GetAvatarValue; a female with skin 3
        /// looks up 10003. The same texture goes on both the skin and head materials.
        /// </summary>
        public void SetSkin(int skinIndex)
        {
            if (gender == Gender.Female)
            {
                skinIndex += 10000;
            }
            string resource = AvatarSkin.GetAvatarValue(skinIndex);
            Texture tempTex = AssetBundleManager.RequestAsset<Texture>("avatar/skin", resource);
            skinMaterial.SetTexture("_MainTex", tempTex);
            headMaterial.SetTexture("_MainTex", tempTex);
        }

        /// <summary>
        /// Destroys the current hair before spawning the new one; an index of -1 leaves no spawned
        /// hair and keeps the head's visibility as it was. Unity's Destroy takes effect at the end
        /// of the frame, so the old hair is still present until then.
        /// </summary>
        public void SetHair(int hairIndex)
        {
            if (currHairObject != null)
            {
                GameObject.Destroy(currHairObject);
            }

            if (hairIndex != -1)
            {
                // The head threshold is checked before the female offset: a female index of 3999
                // shows the head and then looks up 13999, while 4000 hides it.
                if (hairIndex < 4000)
                {
                    //Show Head
                    headObject.SetActive(true);
                }
                else
                {
                    //Hide Head
                    headObject.SetActive(false);
                }
                if (gender == Gender.Female)
                {
                    hairIndex += 10000;
                }
                string resource = AvatarHair.GetAvatarValue(hairIndex);
                GameObject hairPrefab = AssetBundleManager.RequestAsset<GameObject>("avatar/hair", resource);

                currHairObject = GameObject.Instantiate(hairPrefab, headDummy.transform);
                hairMaterial = currHairObject.GetComponent<Renderer>().material;
            }
        }
        /// <summary>
        /// Each string overload resolves a name to an index through AvatarData and then defers to
        /// the int overload, so the same rules apply.
        /// </summary>
        public void SetHair(string avatarName)
        {
            int hairIndex = AvatarData.GetHairIndex(avatarName);
            SetHair(hairIndex);
        }

        public void SetEyes(int eyesIndex)
        {
            if (gender == Gender.Female)
            {
                eyesIndex += 10000;
            }
            string resource = AvatarEyes.GetAvatarValue(eyesIndex);
            Texture tempTex = AssetBundleManager.RequestAsset<Texture>("avatar/eyes", resource);
            eyesMaterial.SetTexture("_MainTex", tempTex);
        }
        public void SetEyes(string avatarName)
        {
            int eyesIndex = AvatarData.GetEyeIndex(avatarName);
            SetEyes(eyesIndex);
        }

        /// <summary>
        /// Clothes, pants and shoes take their index as given, with no gender offset, and only swap
        /// the main texture of their material.
        /// </summary>
        public void SetClothes(int clothesIndex)
        {
            string resource = AvatarClothes.GetAvatarValue(clothesIndex);
            Texture tempTex = AssetBundleManager.RequestAsset<Texture>("avatar/clothes", resource);
            clothesMaterial.SetTexture("_MainTex", tempTex);
        }
        public void SetClothes(string avatarName)
        {
            int clothesIndex = AvatarData.GetClothesIndex(avatarName);
            SetClothes(clothesIndex);
        }

        public void SetPants(int pantsIndex)
        {
            string resource = AvatarPants.GetAvatarValue(pantsIndex);
            Texture tempTex = AssetBundleManager.RequestAsset<Texture>("avatar/pants", resource);
            pantsMaterial.SetTexture("_MainTex", tempTex);
        }
        public void SetPants(string avatarName)
        {
            int pantsIndex = AvatarData.GetPantsIndex(avatarName);
            SetPants(pantsIndex);
        }

        public void SetShoes(int shoesIndex)
        {
            string resource = AvatarShoes.GetAvatarValue(shoesIndex);
            Texture tempTex = AssetBundleManager.RequestAsset<Texture>("avatar/shoes", resource);
            shoesMaterial.SetTexture("_MainTex", tempTex);
        }
        public void SetShoes(string avatarName)
        {
            int shoesIndex = AvatarData.GetShoesIndex(avatarName);
            SetShoes(shoesIndex);
        }

        /// <summary>
        /// Works like SetHair: the old accessory is destroyed, -1 leaves none, and females get the
        /// 10000 offset. The new instance is parented to the avatar root rather than to a dummy.
        /// </summary>
        public void SetAccessories(int accessoriesIndex)
        {
            if (currAccessoriesObject != null)
            {
                GameObject.Destroy(currAccessoriesObject);
            }

            if (accessoriesIndex != -1)
            {
                if (gender == Gender.Female)
                {
                    accessoriesIndex += 10000;
                }
                string resource = AvatarAccessories.GetAvatarValue(accessoriesIndex);
                GameObject currPrefab = AssetBundleManager.RequestAsset<GameObject>("avatar/accessories", resource);

                currAccessoriesObject = GameObject.Instantiate(currPrefab, this.transform);
            }
        }
        public void SetAccessories(string avatarName)
        {
            int accessoriesIndex = AvatarData.GetAccesoriesIndex(avatarName);
            SetAccessories(accessoriesIndex);
        }

        /// <summary>
        /// Both parameters are optional; a gameType other than Training, including null, uses the
        /// second branch, which also covers archery and football. Hand props are recorded in the
        /// hand fields, while the kayak and the soccer ball go under the avatar root unrecorded.
        /// The ball is renamed to SoccerBall, dropping the (Clone) suffix Unity adds on
        /// Instantiate.
        /// </summary>
        public void SetSportAccessories(Sport? sport = null, GameType? gameType = null)
        {
            if (gameType == GameType.Training && gameType != null)
            {
                if (sport == Sport.Badminton && sport != null)
                {
                    GameObject tempSportPrefab = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/badminton", "Racket");
                    GameObject tempSportGo = GameObject.Instantiate(tempSportPrefab, rightHandDummy.transform);
                    rightHandAccessory = tempSportGo;
                }
                else if (sport == Sport.Rowing && sport != null)
                {
                    GameObject tempSportPrefab = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/rowing", "Kayak");
                    GameObject tempSportPrefab2 = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/rowing", "KayakPaddle");
                    GameObject.Instantiate(tempSportPrefab, this.transform);
                    GameObject tempSportGo2 = GameObject.Instantiate(tempSportPrefab2, rightHandDummy.transform);
                    rightHandAccessory = tempSportGo2;
                }
            }
            else
            {
                // Archery is the only case that fills both hands: bow in the left, arrow in the
                // right.
                if (sport == Sport.Archery && sport != null)
                {
                    GameObject tempSportPrefab = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/archery", "Bow");
                    GameObject tempSportPrefab2 = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/archery", "Arrow");
                    GameObject tempSportGo = GameObject.Instantiate(tempSportPrefab, leftHandDummy.transform);
                    GameObject tempSportGo2 = GameObject.Instantiate(tempSportPrefab2, rightHandDummy.transform);
                    leftHandAccessory = tempSportGo;
                    rightHandAccessory = tempSportGo2;
                }
                else if (sport == Sport.Badminton && sport != null)
                {
                    GameObject tempSportPrefab = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/badminton", "Racket");
                    GameObject tempSportGo = GameObject.Instantiate(tempSportPrefab, rightHandDummy.transform);
                    rightHandAccessory = tempSportGo;
                }
                else if (sport == Sport.Rowing && sport != null)
                {
                    GameObject tempSportPrefab = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/rowing", "Kayak");
                    GameObject tempSportPrefab2 = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/rowing", "KayakPaddle");
                    GameObject.Instantiate(tempSportPrefab, this.transform);
                    GameObject tempSportGo2 = GameObject.Instantiate(tempSportPrefab2, rightHandDummy.transform);
                    rightHandAccessory = tempSportGo2;
                }
                else if (sport == Sport.Football && sport != null)
                {
                    GameObject tempSportPrefab = AssetBundleManager.RequestAsset<GameObject>("sportaccessories/football", "SoccerBall");
                    GameObject tempSportGo = GameObject.Instantiate(tempSportPrefab, this.transform);
                    tempSportGo.name = "SoccerBall";
                }
            }
        }

        /// <summary>
        /// Matches the exact, case-sensitive strings Left and Right; any other value, or a hand
        /// never given a prop, yields null.
        /// </summary>
        public GameObject GetSportAccessories(string type)
        {
            if (type == "Left")
            {
                return leftHandAccessory;
            }
            else if (type == "Right")
            {
                return rightHandAccessory;
            }
            else
                return null;

        }


        //Change To Black
        public void SetToBlack()
        {
            // Sets every cached material's _Color to opaque black, and hair only if hair was
            // spawned. Requires InitializeAvatar to have run, or the null materials throw.
            clothesMaterial.SetColor("_Color", new Color(0, 0, 0, 1));
            pantsMaterial.SetColor("_Color", new Color(0, 0, 0, 1));
            skinMaterial.SetColor("_Color", new Color(0, 0, 0, 1));
            headMaterial.SetColor("_Color", new Color(0, 0, 0, 1));
            shoesMaterial.SetColor("_Color", new Color(0, 0, 0, 1));
            eyesMaterial.SetColor("_Color", new Color(0, 0, 0, 1));
            if (hairMaterial != null)
            {
                hairMaterial.SetColor("_Color", new Color(0, 0, 0, 1));
            }
        }
        public void FadeToColor(System.Action onCompleteCallback)
        {
            // LeanTween drives OnValueChange from 0 to 1 over one second on this GameObject, then
            // calls onCompleteCallback; after SetToBlack this fades the avatar from black to full
            // color.
            LeanTween.value(this.gameObject, OnValueChange, 0, 1, 1).setOnComplete(onCompleteCallback);
        }
        /// <summary>
        /// Writes the same grey level to each material; for example val 0.5 gives color (0.5, 0.5,
        /// 0.5, 1), and alpha stays 1 throughout.
        /// </summary>
        void OnValueChange(float val)
        {
            clothesMaterial.SetColor("_Color", new Color(val, val, val, 1));
            pantsMaterial.SetColor("_Color", new Color(val, val, val, 1));
            skinMaterial.SetColor("_Color", new Color(val, val, val, 1));
            headMaterial.SetColor("_Color", new Color(val, val, val, 1));
            shoesMaterial.SetColor("_Color", new Color(val, val, val, 1));
            eyesMaterial.SetColor("_Color", new Color(val, val, val, 1));
            if (hairMaterial != null)
            {
                hairMaterial.SetColor("_Color", new Color(val, val, val, 1));
            }
        }
    }
}
