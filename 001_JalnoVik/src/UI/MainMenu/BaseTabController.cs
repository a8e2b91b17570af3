/*
 * Base for a main menu tab. It caches the sibling tab UI component once and keeps an input gate
 * that subclasses check before they react to button events.
 */
using CyroNix.UI;
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.UI.MainMenu 
{
	public class BaseTabController : MonoBehaviour
	{
		protected BaseTabUIController tabUIController;
		protected bool isInitialized = false;
		protected bool isActive = true;
		private bool acceptInput = true;
		protected bool AcceptInput
		{
			get
			{
				return acceptInput;
			}
		}

		/// <summary>
		/// The lookup runs only the first time. Subclasses call this inside their own isInitialized
		/// check, so their setup also happens only once.
		/// </summary>
		public virtual void InitializeController()
		{
			if(!isInitialized)
			{
				tabUIController = GetComponent<BaseTabUIController>();
				isInitialized = true;
			}
		}

		public virtual void ShowMenu()
		{
		}
		public virtual void HideMenu()
		{
		}

		public virtual void ActivateInput()
		{
			acceptInput = true;
		}
		public virtual void DeactivateInput()
		{
			acceptInput = false;
		}

		public virtual void RefreshMenu()
		{
		}
	}
}
