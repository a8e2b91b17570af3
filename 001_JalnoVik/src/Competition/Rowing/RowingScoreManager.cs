/*
 * Keeps the rowing score and distance and shows floating score popups. Start fills a pool of
 * inactive popup objects under UI_Canvas. PopupScore is given the object that was hit and "plus"
 * or "minus". It looks up the points by that object's name, adjusts totalScore, clamps it at zero,
 * and reuses a free popup placed in one of three slots that rotate through scoreIndex. Separately,
 * Update turns the distance between a fixed start point and target into distanceScore every frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace JalnoVik.Competition.Rowing
{
    public class RowingScoreManager : MonoBehaviour
    {
        public GameObject pooledObject;
        public GameObject UI_Canvas;
        /// <summary>
        /// The pool size. When every pooled popup is active, PopupScore returns before touching the
        /// score, so that hit is not counted at all.
        /// </summary>
        public int pooledAmount;

        [Header("")]
        public Transform target;
        public Sprite plusIcon;
        public Sprite minusIcon;
        public Sprite[] positiveNumberList;
        public Sprite[] negativeNumberList;
        public TextMeshPro scoreUIText;
        public TextMeshPro distanceScoreText;

        private List<GameObject> pooledObjects;
        private Vector3 defaultPosition;
        private Sprite scoringIcon;
        private Sprite firstNumber;
        private Sprite secondNumber;
        private float distanceMeter;
        private float posX;
        private int totalScore;
        private int distanceScore;
        private int scoreIndex;
        private int score;
        public int TotalScore
        {
            get { return totalScore; }
            set { totalScore = value; }
        }
        public int DistanceScore
        {
            get { return distanceScore; }
            set { distanceScore = value; }
        }
        private void Awake()
        {
            // The fixed start point for distance. Setting it in Awake guarantees it exists before
            // the first Update.
            defaultPosition = new Vector3(-86.67f, -0.2f, 1996f);
        }
        private void Start()
        {
            pooledObjects = new List<GameObject>();

            for (int i = 0; i < pooledAmount; i++)
            {
                GameObject _GameObject = Instantiate(pooledObject);
                _GameObject.transform.parent = UI_Canvas.transform;
                _GameObject.SetActive(false);
                pooledObjects.Add(_GameObject);
            }
        }
        /// <summary>
        /// A linear scan that returns the first inactive popup, or null when all are in use. A
        /// popup only becomes available again once it is deactivated.
        /// </summary>
        private GameObject GetPooledObject()
        {
            for (int i = 0; i < pooledObjects.Count; i++)
            {
                if (!pooledObjects[i].activeInHierarchy)
                {
                    return pooledObjects[i];
                }
            }
            return null;
        }
        private void Update()
        {
            // The distance is divided by 10 and rounded. For example, a target 125 units away
            // gives 12.5, and RoundToInt returns 12 because Unity rounds a .5 value to the even
            // integer.
            distanceScore = Mathf.RoundToInt(Vector3.Distance(defaultPosition, target.position) / 10f);
            distanceScoreText.text = distanceScore.ToString();
        }
        /// <summary>
        /// Needs a popup with at least four children that have SpriteRenderers. Children 0 and 1
        /// get the digits, child 2 is cleared and child 3 gets the plus or minus icon. scoreIndex
        /// then cycles 0 → 1 → 2 → 0, so the next popup uses the next slot.
        /// </summary>
        private void SetScoring(GameObject textObj, Sprite scoringType, Sprite firstNumber, Sprite secondNumber, float xPos)
        {
            textObj.transform.localPosition = new Vector3(xPos, 0f, 0f);
            textObj.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = firstNumber;
            textObj.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = secondNumber;
            textObj.transform.GetChild(2).GetComponent<SpriteRenderer>().sprite = null;
            textObj.transform.GetChild(3).GetComponent<SpriteRenderer>().sprite = scoringType;
            textObj.SetActive(true);

            scoreIndex++;
            if (scoreIndex > 2)
            {
                scoreIndex = 0;
            }
        }
        public void PopupScore(GameObject otherObj, string rewardType)
        {
            /* POOL */
            GameObject _Object = GetPooledObject();

            if (_Object == null)
            {
                return;
            }

            // Only these six names set values. Any other name reuses the score and digit sprites
            // left in the fields by the previous call, or a score of 0 on the very first call.
            switch (otherObj.gameObject.name)
            {
                case "GatePointBig":
                    score = 15;
                    // The list indices are the decimal digits of the score: 15 uses entries 1 and
                    // 5, 20 uses 2 and 0, and 25 uses 2 and 5.
                    firstNumber = positiveNumberList[1];
                    secondNumber = positiveNumberList[5];
                    break;

                case "GatePointNormal":
                    score = 20;
                    firstNumber = positiveNumberList[2];
                    secondNumber = positiveNumberList[0];
                    break;

                case "GatePointSmall":
                    score = 25;
                    firstNumber = positiveNumberList[2];
                    secondNumber = positiveNumberList[5];
                    break;

                case "Pillar":
                    score = 2;
                    // The 2-point penalty uses a single digit, so the second digit sprite is
                    // cleared.
                    firstNumber = negativeNumberList[2];
                    secondNumber = null;
                    break;

                case "KayakStone":
                    score = 2;
                    firstNumber = negativeNumberList[2];
                    secondNumber = null;
                    break;

                case "KayakWood":
                    score = 2;
                    firstNumber = negativeNumberList[2];
                    secondNumber = null;
                    break;
            }

            // Any other rewardType leaves totalScore unchanged and keeps the icon from the
            // previous call.
            switch (rewardType)
            {
                case "plus":
                    totalScore += score;
                    scoringIcon = plusIcon;
                    break;

                case "minus":
                    totalScore -= score;
                    scoringIcon = minusIcon;
                    break;
            }

            // Maps slots 0, 1 and 2 to local x -1.8, 0 and 1.8, so up to three consecutive popups
            // sit side by side.
            if (scoreIndex == 0)
            {
                posX = -1.8f;
            }
            else if (scoreIndex == 1)
            {
                posX = 0f;
            }
            else if (scoreIndex == 2)
            {
                posX = 1.8f;
            }

            SetScoring(_Object, scoringIcon, firstNumber, secondNumber, posX);

            // The clamp runs after the popup is set up. With a total of 1, a minus-2 hit gives -1,
            // which is reset to 0, while the popup still shows the 2.
            if (totalScore <= 0)
            {
                totalScore = 0;
            }
            scoreUIText.text = totalScore.ToString();
        }
    }
}
