using UnityEngine;

/// <summary>
/// Lets a spectator change the game's speed while watching: keypad plus doubles the time scale,
/// keypad minus halves it, within MinTimeScale and MaxTimeScale. The time scale it found comes
/// back when the component is destroyed with the game.
/// </summary>
public class TemporaryTimeScaleController : MonoBehaviour
{
    public float MinTimeScale = 0.25f;
    public float MaxTimeScale = 4f;

    private float startTimeScale;

    private void Awake()
    {
        startTimeScale = Time.timeScale;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            Time.timeScale = Mathf.Min(MaxTimeScale, Time.timeScale * 2f);
        }
        else if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            Time.timeScale = Mathf.Max(MinTimeScale, Time.timeScale * 0.5f);
        }
    }

    private void OnDestroy()
    {
        Time.timeScale = startTimeScale;
    }
}
