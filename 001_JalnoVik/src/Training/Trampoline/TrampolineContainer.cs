/*
 * Parent for spawned trampolines, handing each the scene's TrampolineTrainingManager through
 * GameManager.
 */
using UnityEngine;
using CyroNix.Utility;

namespace JalnoVik.Training.Trampoline
{
	public class TrampolineContainer : MonoBehaviour 
	{
		[SerializeField] private TrampolineTrainingManager gameManager;

		public TrampolineTrainingManager GameManager
		{
			get 
			{
				return gameManager;
			}
		}
	}
}
