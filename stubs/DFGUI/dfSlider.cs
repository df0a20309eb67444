// Stand-in for Daikon Forge GUI's dfSlider and dfProgressBar: keep a value between a minimum and
// a maximum and fire ValueChanged; nothing is drawn.
using System.Globalization;
using UnityEngine;

public class dfSlider : dfControl
{
    [SerializeField] float minValue;
    [SerializeField] float maxValue = 100f;
    [SerializeField] float rawValue;

    public event PropertyChangedEventHandler<float> ValueChanged;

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

    // A press sets the value under the pointer, across the slider's width.
    protected override void OnMouseDownHost(dfMouseEventArgs args)
    {
        Rect r = GetScreenRect();
        if (r.width > 0f)
            Value = minValue + (maxValue - minValue) * Mathf.Clamp01((Input.mousePosition.x - r.x) / r.width);
        base.OnMouseDownHost(args);
    }

    public override string HostText
    {
        get { return rawValue.ToString("0.##", CultureInfo.InvariantCulture); }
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
