/*
 * Shapes one pole vault obstacle as a stack of box models: SetVaultBox works out how many models
 * the height needs, reuses the pooled models in boxModel, instantiates more only when the stack is
 * taller than the pool, then moves the obstacle to the given x and shows it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Training.PoleVault
{
    public class PoleVaultBox : MonoBehaviour
    {
        public float size;
        public float posX;
        public int currBoxStack;

        public List<GameObject> boxModel;

        [SerializeField]
        private GameObject boxModelPrefab;

        public float boxModelSize = 0.315f;
        public void SetVaultBox(float _size,float _posX)
        {
            size = _size;
            posX = _posX;

            // Example: size 1 with boxModelSize 0.315 gives 3.17, rounded up to 4 models at local
            // y -0.5, -0.185, 0.13 and 0.445.
            currBoxStack = Mathf.CeilToInt(size / boxModelSize);

            for (int i = 0; i < boxModel.Count; i++)
            {
                boxModel [i].SetActive (false);
            }

            for (int i = 0; i < currBoxStack; i++)
            {
               if (i >= boxModel.Count)
                {
                    GameObject g = Instantiate(boxModelPrefab, transform);
                    boxModel.Add (g);
                }

                boxModel[i].transform.localScale = Vector3.one;
                boxModel [i].transform.localPosition = new Vector3 (0f, -0.5f + (i * boxModelSize), 0f);
                boxModel [i].SetActive (true);
            }

            transform.localPosition = new Vector3(posX, 1f, transform.localPosition.z);

            gameObject.SetActive(true);
        }
    }
}
