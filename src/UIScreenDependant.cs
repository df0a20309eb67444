/*
 * Enlarges or shrinks a GUI element on physically small screens. Awake works out the display
 * diagonal in inches from QualityManager's start resolution and Screen.dpi, and acts only when
 * that is at most Inches and Inches is positive. In that case the label text scale and the
 * transform scale change at once, the control position changes at the end of the first frame, and
 * the rich label font size changes in Start.
 */
using UnityEngine;
using System.Collections;

public class UIScreenDependant : MonoBehaviour
{
    public float Inches;
    public float Multiplier = 1;
    public float FontMultiplier = 1;
    public float ControlPositionMultiplierX = 1;
    public float ControlPositionMultiplierY = 1;
    private dfControl control;
    private dfLabel label;
    private dfRichTextLabel richLabel;
    
    private float startFontSize;
    private double localInches;

    private void Awake()
    {
        control = gameObject.GetComponent<dfControl>();
        label = gameObject.GetComponent<dfLabel>();
        richLabel = gameObject.GetComponent<dfRichTextLabel>();

        if (richLabel)
        {
            startFontSize = richLabel.FontSize;
        }

        // Pixel diagonal by Pythagoras: 1280x800 gives about 1509.4, which at 320 dpi is about
        // 4.72 inches.
        double diagonalRes = System.Math.Pow(System.Math.Pow(QualityManager.StartScreenWidth, 2) + System.Math.Pow(QualityManager.StartScreenHeight, 2), 0.5);
        // If Screen.dpi is 0 this is infinity, so the size checks fail and nothing is scaled.
        localInches = diagonalRes/Screen.dpi;

        if (localInches <= Inches  && Inches > 0)
        {   
            if (label)
            {
                label.TextScale *= FontMultiplier;
                label.PerformLayout();
            }

            Vector3 scale = transform.localScale*Multiplier;
            gameObject.transform.localScale = scale;

            StartCoroutine(CalculatePosition());
        }
    }

    void Start()
    {
        if (localInches <= Inches && Inches > 0)
        {
            if (richLabel)
            {
                // Uses the size read in Awake, so the multiplier is applied to the original size;
                // the int cast truncates, e.g. 18 * 1.3 gives 23.
                richLabel.FontSize = (int)(startFontSize*FontMultiplier);
                richLabel.PerformLayout();
            }     
        }
    }

    private IEnumerator CalculatePosition()
    {
        yield return new WaitForEndOfFrame();

        if (control)
        {
            control.Position = new Vector3(control.Position.x*ControlPositionMultiplierX, control.Position.y*ControlPositionMultiplierY, control.Position.z);
            control.PerformLayout();
        }
    }
}
