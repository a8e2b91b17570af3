/*
 * A prompt that lights 4 to 9 of its 15 child nodes, each of which must be tapped once. Taps
 * arrive on the SingleTapEvent channel; each tap but the last hides a node and adds an equal share
 * of partial credit to the parent controller. The last tap reports success and destroys the
 * prompt.
 */
using System.Collections.Generic;
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.Competition.PencakSilat
{
    public class SingleTapInput : MonoBehaviour
    {
        [SerializeField] private GameObject tapEffect;
        private PencakSilatTournament gameManager; //ManagerRef untuk sistem score dan damage

        private int tapAmount;

        private int maxTap; //Banyaknya titik yang harus di-tap.
        private int randomIndex;
        private float spawnSize;

        private List<int> indexList = new List<int>();
        private List<GameObject> activeNode = new List<GameObject>();

        void Start()
        {
            gameManager = transform.parent.GetComponent<PencakSilatTournament>();

            // The integer upper bound is exclusive, so between 4 and 9 nodes are lit.
            maxTap = Random.Range(4, 10); //Jumlah titiknya.

            for(int i = 0; i < 15; i ++) //15 itu jumlah titik nya.
            {
                indexList.Add(i);
            }

            for(int j = 0; j < maxTap; j ++) //Nyalaiin titik yang dibutuhin.
            {
                // Removing each drawn index from indexList means no child is picked twice.
                randomIndex = Random.Range(0, indexList.Count);
                activeNode.Add(transform.GetChild(indexList[randomIndex]).gameObject);
                indexList.RemoveAt(randomIndex);
            }

            for(int k = 0; k < activeNode.Count; k ++) //Nyalaiin titik nya.
            {
                activeNode[k].SetActive(true);
            }

            Messenger.AddListener<ButtonHandler, ButtonState>("SingleTapEvent", SingleTapHandler);
        }

        void Update()
        {
            if(spawnSize < 1)
            {
                // spawnSize starts at 0, so the nodes grow to full size in a third of a second.
                spawnSize = spawnSize + (Time.deltaTime * 3f);
                if(spawnSize > 1)
                {
                    spawnSize = 1;
                }

                for(int m = 0; m < activeNode.Count; m ++)
                {
                    activeNode[m].transform.localScale = new Vector3(spawnSize, spawnSize, 1);
                }
            }
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("SingleTapEvent", SingleTapHandler);
        }

        private void SingleTapHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            if(buttonState == ButtonState.Down)
            {
                // Every press on the channel counts, whichever node sent it.
                tapAmount++;
                GameObject effectInstance = Instantiate(tapEffect, eventObject.transform.position, Quaternion.identity);
                // The effect goes under the controller's parent, so it outlives this prompt when
                // the prompt is destroyed.
                effectInstance.transform.parent = transform.parent.transform.parent;

                if (tapAmount < maxTap)
                {
                    eventObject.transform.parent.gameObject.SetActive(false);
                    // The last tap stores nothing, so with 5 nodes a timeout after 4 taps passes 4
                    // * 20 = 80 as partial credit.
                    gameManager.StoreScore(100f / maxTap);
                }

                else
                {
                    gameManager.InputSuccessful(true);
                    Destroy(gameObject);
                }
            }
        }
    }
}
