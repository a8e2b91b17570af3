/*
 * Each swimmer sits under a SyncSwimmingTraining, builds a random character, glides back into
 * place, performs its assigned move and then becomes clickable to report itself to the manager.
 * isOut drives the drift in Update: while it is set and no move is running, the swimmer moves back
 * at 5 units per second. OutFromPlay sets it for good, so once the move time ends the swimmer
 * drifts away, and when its z drops below -9 it tells the manager and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalnoVik.Character;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Training.SynchronizeSwimming
{
	public class SwimmerScript : MonoBehaviour
	{
	    [SerializeField]
        private Collider swimmerCollider;
	    public CharacterController character;

	    [SerializeField]
	    private GameObject correctParticle;

		SyncSwimmingTraining gameManager;
        string moveName;

		bool isOut;
		float styleDuration;
		float intendedPosition;

		public int style;

	    // Use this for initialization
	    void Start ()
	    {
	        gameManager = transform.parent.GetComponent<SyncSwimmingTraining>();
            character = Instantiate(
	            CharacterFactory.GetCharacter(Gender.Null)
                    .GetComponent<CharacterController>() );
	        character.InitializeRandomCharacter(-1);
	        character.transform.parent = this.transform;
            character.transform.localPosition = new Vector3(0, -1.1f, 0);
	        character.transform.eulerAngles = new Vector3(0, 180, 0);
	        StartCoroutine(Spawn());
        }

	    // Update is called once per frame
	    void Update ()
		{
			// styleDuration counts down the current move; when it hits zero, Revert re-enables
			// clicks unless the swimmer is out.
			if(styleDuration > 0)
			{
				styleDuration -= Time.deltaTime;
				
				if(styleDuration <= 0)
				{
					styleDuration = 0;
					Revert();
				}
			}

			if(isOut && styleDuration <= 0)
			{
				transform.Translate(Vector3.back * 5 * Time.deltaTime);

				if(transform.position.z < -9)
				{	
					gameManager.RemoveSwimmer();
					Destroy(this.gameObject);
				}
			}
		}

		void OnMouseDown()
		{
			gameManager.SelectSwimmer(this);
		}

		/// <summary>
		/// Disables clicking for the 6.8-second move and queues idle swimming to follow it.
		/// </summary>
		public void PlayAnimation()
		{
			swimmerCollider.enabled = false;
            styleDuration = 6.8f;
            character.PlayAnimation(moveName);
            character.QueueAnimation("SyncSwimmingIdleSwim");
        }

		/// <summary>
		/// Turns the index into a style from 1 to 6: index 8 gives 9 and wraps to 3, producing
		/// "SyncSwimmingMove03". It must run before the entry glide ends, because PlayAnimation
		/// then uses moveName.
		/// </summary>
		public void InitialSetting(int styleIndex)
		{
			style = styleIndex + 1;

			while(style > 6)
			{
				style -= 6;
			}

		    moveName = "SyncSwimmingMove0" + style.ToString();
        }

		public void Revert()
		{
			if(!isOut)
			{
				swimmerCollider.enabled = true;
			}
		}

		public void OutFromPlay()
		{
		    Instantiate(correctParticle, transform.position, Quaternion.Euler(270, 0, 0))
		        .transform.parent = this.transform;

			isOut = true;
            character.QueueAnimation("SyncSwimmingIdleSwim");

            CyroNix.Utility.AudioManager.PlaySFX("SyncSwimmingSplash1", 1, 1, false);
            CyroNix.Utility.AudioManager.PlaySFX("SyncSwimmingSplash2", 2.75f, 1, false);
            CyroNix.Utility.AudioManager.PlaySFX("SyncSwimmingSplash3", 4.5f, 1, false);
            CyroNix.Utility.AudioManager.PlaySFX("SyncSwimmingSwim", 6.25f, 1, false);
		}

        /// <summary>
        /// The swimmer jumps 12.5 units forward and sets isOut, so Update drifts it back at 5 units
        /// per second, which takes about 2.5 seconds. The coroutine then snaps it to the exact
        /// starting z, clears isOut and plays its move.
        /// </summary>
        IEnumerator Spawn()
	    {
	        character.PlayAnimation("SyncSwimmingIdleSwim");
            intendedPosition = transform.position.z;
	        transform.Translate(Vector3.forward * 12.5f);
	        isOut = true;
            yield return new WaitUntil(() => transform.position.z <= intendedPosition);


            transform.position = new Vector3(transform.position.x, transform.position.y, intendedPosition);
	        isOut = false;
	        PlayAnimation();
            yield return new WaitForSeconds(6.8f);
            swimmerCollider.enabled = true;
        }
    }
}
