using UnityEngine;

/// <summary>
/// The tutorial's pointer particles. Each tutorial step moves one of these indicators onto the GUI
/// part it explains and switches it on, and switches it off when the step ends.
/// </summary>
public class TutorialParticlesContainer : Singleton<TutorialParticlesContainer>
{
    public Transform skillIndicator;
    public Transform skillIndicatorFast;
    public Transform skillPlusIndicator;
    public Transform eq1Indicator;
    public Transform eq2Indicator;
    public Transform camIndicator;
    public Transform mapIndicator;
    public Transform scoreIndicator;
    public Transform shopPriceIndicator;
}
