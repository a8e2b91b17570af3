/*
 * Scrolls this renderer's main texture offset with time; at speed 0.5, the offset reaches 1 after
 * two seconds.
 */
using UnityEngine;

public class ScrollUV : MonoBehaviour
{
    public float scrollSpeedX = 0.5f;
    public float scrollSpeedY = 0.5f;

    void Update()
    {
        float offsetX = Time.time * scrollSpeedX;
        float offsetY = Time.time * scrollSpeedY;

        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offsetX, offsetY);
    }
}
