/*
 * Empty component type that tab controllers fetch from their own GameObject.
 */
using UnityEngine;

namespace JalnoVik.UI.MainMenu 
{
	public class BaseTabUIController : MonoBehaviour
	{
	}
}
