// Stand-in for Daikon Forge GUI's dfSlider and dfProgressBar: keep a value between MinValue and
// MaxValue and fire ValueChanged; nothing is drawn.
using UnityEngine;

public class dfSlider : dfControl
{
    [SerializeField] float minValue;
    [SerializeField] float maxValue = 100f;
    [SerializeField] float rawValue;

    public event PropertyChangedEventHandler<float> ValueChanged;

    public float MinValue
    {
        get { return minValue; }
        set { minValue = value; }
    }

    public float MaxValue
    {
        get { return maxValue; }
        set { maxValue = value; }
    }

    public float Value
    {
        get { return rawValue; }
        set
        {
            value = Mathf.Clamp(value, minValue, maxValue);
            if (rawValue == value)
                return;
            rawValue = value;
            Signal("OnValueChanged", this, value);
            if (ValueChanged != null)
                ValueChanged(this, value);
        }
    }

    // Galmetec's addition: sets the value without firing ValueChanged.
    public void SetValue(float value)
    {
        rawValue = Mathf.Clamp(value, minValue, maxValue);
    }
}

public class dfProgressBar : dfControl
{
    [SerializeField] Color32 progressColor = new Color32(255, 255, 255, 255);
    [SerializeField] float minValue;
    [SerializeField] float maxValue = 1f;
    [SerializeField] float rawValue;

    public float MinValue
    {
        get { return minValue; }
        set { minValue = value; }
    }

    public float MaxValue
    {
        get { return maxValue; }
        set { maxValue = value; }
    }

    public float Value
    {
        get { return rawValue; }
        set { rawValue = Mathf.Clamp(value, minValue, maxValue); }
    }

    public Color32 ProgressColor
    {
        get { return progressColor; }
        set { progressColor = value; }
    }
}
