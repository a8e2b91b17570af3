using UnityEngine;

/// <summary>
/// Destroys its GameObject delay seconds after Start.
/// </summary>
public class SelfDestruct : MonoBehaviour
{
    [SerializeField]
    private float delay;
	// Use this for initialization
	void Start ()
	{
	    Destroy(this.gameObject, delay);
	}
}
