/*
 * Shows a reagent bonus amount: SetValue stores the number and labels it with a plus sign, or
 * leaves the label empty for zero.
 */
using UnityEngine;
using Galmetec.ServerEngine.Client.Model;

public class UIReagent : _GUI._Daikon.Core.UIElement
{
    public dfLabel LabelValue;
    public ReagentType ReagentType;
    [HideInInspector]
    public int value;

    public UIReagent()
    {
    }

    public void SetValue(int value)
    {
        this.value = value;
        this.LabelValue.Text = value == 0 ? string.Empty : "+" + value.ToString();
    }
}
