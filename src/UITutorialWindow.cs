/*
 * Keeps references to a tutorial window's label and buttons, and caches this object's dfControl
 * when Start runs.
 */
using UnityEngine.Assertions;

public class UITutorialWindow : UnityEngine.MonoBehaviour
{

    public dfLabel textMessage;
    public dfButton closeBtn;
    public dfButton dontShowBtn;
    public dfButton okBtn;
    public dfControl Control;

    public void Start() { Control = gameObject.GetComponent<dfControl>();  }

}
