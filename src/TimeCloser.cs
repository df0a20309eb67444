using UnityEngine;

public class TimeCloser : MonoBehaviour
{
    public float timeToClose;
    float startTime;

    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
    }
	
    // Update is called once per frame
    void Update()
    {
        // Quits once timeToClose seconds of scaled game time have passed since Start.
        if (startTime + timeToClose < Time.time) Application.Quit();
    }
}
