/*
 * Forwards each Unity OnGUI call to the Reporter component on the same GameObject.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
	private Reporter reporter;
	// Use this for initialization
	private void Awake ()
	{
		reporter = gameObject.GetComponent<Reporter> ();
	}

	private void OnGUI()
	{
		reporter.OnGUIDraw ();
	}
}
