/*
 * Sweeps the material colour back and forth between two colours, one way every duration seconds.
 */
using UnityEngine;

public class Animated_color : MonoBehaviour {

    public Color colorStart = Color.red;
    public Color colorEnd = Color.green;
    public float duration = 1.0F;

    void Update()
    {
        // PingPong divided by duration gives a factor that runs 0 to 1 to 0.
        float lerp = Mathf.PingPong(Time.time, duration) / duration;
        renderer.material.color = Color.Lerp(colorStart, colorEnd, lerp);
    }
   
}
