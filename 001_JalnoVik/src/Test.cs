/*
 * Editor tool that walks a GameObject tree and gives each button an objectID taken from its name,
 * so a button named a country plus "Flag" carries that CountryCode's integer value.
 */
using UnityEngine;
using CyroNix.UI;
using JalnoVik;

public class Test : MonoBehaviour
{
    private void ChangeLayer(GameObject go)
    {
        ButtonHandler buttonHandler = go.GetComponent<ButtonHandler>();
        if (buttonHandler != null)
        {
            Debug.Log(go.name);
            // The parse ignores case, and Enum.Parse throws if the name, with "Flag" removed,
            // matches no CountryCode member.
            CountryCode countryCode = (CountryCode)System.Enum.Parse(typeof(CountryCode), go.name.Replace("Flag", string.Empty), true);
            buttonHandler.objectID = (int)countryCode;
        }

        for (int i = 0; i < go.transform.childCount; i++)
            ChangeLayer(go.transform.GetChild(i).gameObject);
    }

    [ContextMenu("ResetLayer")]
    public void ResetLayer()
    {
        ChangeLayer(gameObject);
    }
}
