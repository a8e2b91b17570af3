/*
 * Keeps a row of pole vault obstacles spaced along the negative x axis and recycles them: on Start
 * each box gets a random height between 1 and 3 and a slot vaultBoxSpacing past the previous one,
 * and SetLastBox moves the nearest box to one slot past the farthest. listOfBox stays ordered from
 * nearest to farthest, which both properties rely on, and must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Training.PoleVault
{
    public class PoleVaultBoxManager : MonoBehaviour
    {
        public List<PoleVaultBox> listOfBox;

        private int currentBoxCount = 0;

        [HideInInspector]
        public float vaultBoxStartingPos = 7f;
        [HideInInspector]
        public float vaultBoxSpacing = 5f;

        private float boxMinHeight = 1f;
        private float boxMaxHeight = 3f;

        public PoleVaultBox NearestVaultBox
        {
            get
            {
                return listOfBox[0];
            }
        }

        public PoleVaultBox FarthestVaultBox
        {
            get
            {
                return listOfBox[listOfBox.Count - 1];
            }
        }

        // Use this for initialization
        void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            for (int i = 0; i < listOfBox.Count; i++)
            {
                listOfBox[i].SetVaultBox(Random.Range(boxMinHeight, boxMaxHeight), vaultBoxStartingPos - (vaultBoxSpacing * i));
            }
        }

        public void SetLastBox()
        {
            currentBoxCount++;
            PoleVaultBox boxObj = listOfBox[0];
            listOfBox.RemoveAt(0);
            // With three boxes at 7, 2 and -3, the first call has currentBoxCount 1 and two boxes
            // left, giving 7 - 5 × 3 = -8, one spacing past -3.
            boxObj.SetVaultBox(Random.Range(boxMinHeight, boxMaxHeight), vaultBoxStartingPos - (vaultBoxSpacing * (listOfBox.Count + currentBoxCount)));
            listOfBox.Add(boxObj);
        }
    }
}
