/*
 * A popup button whose inherited eventName is set to the popup's event name, and whose label text
 * is updated when one is assigned.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

using TMPro;

namespace JalnoVik.UI.MainMenu
{
    public class PopupButtonHandler : ButtonHandler
    {
		[SerializeField]
	    TextMeshPro buttonLabel;

	    public void SetPopupButton(string _eventName, string _buttonLabel)
	    {
		    eventName = _eventName;
		    if(buttonLabel != null) buttonLabel.text = _buttonLabel;
	    }
	}
}
