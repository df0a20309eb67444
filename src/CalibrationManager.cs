/*
 * Runs a screen where a gamepad player sets the GUI scale by changing the camera's orthographic
 * size. Awake hides the persistent GUI updater and suspends rendering of the menu layout. Each
 * frame the left stick grows or shrinks the size within about 0.8 to 1.2. Pressing A saves the
 * size as "GUIScale" in PlayerPrefs and turns the hidden GUI back on. When a settings menu exists
 * the screen then destroys itself; otherwise the main scene is loaded.
 */
using UnityEngine;
using System.Collections;
using Assets._Manager;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Layout;

public class CalibrationManager : Singleton<CalibrationManager>
{
    public Camera       camera;
    public GameObject   guiContainer;

    protected override void Awake()
    {
        base.Awake ();
        

        if(PersistentSingleton<DontDestroyUpdaterGUI>.instance != null)
        {
            PersistentSingleton<DontDestroyUpdaterGUI>.instance.gameObject.SetActive(false);
        }
        
        if( UIMenuLayout.instance != null)
        {
            UIMenuLayout.instance.dfGUIManager.SuspendRendering();
        }
    }

    void Update()
    {
        // The black solid background is forced every frame, not set once.
        camera.backgroundColor = new Color(0.0f, 0.0f, 0.0f);
        camera.clearFlags = CameraClearFlags.SolidColor;

        if (InputManager.InputType == InputType.Pad && camera)
        {
            // Growing is only allowed while the size is at most 1.2, so it can end one step above
            // that. With a LEFTY value of -1 the step is 0.005 × (1 − 0.5) = 0.0025 per frame.
            if (Singleton<InputManager>.instance.padController.isDown(PadController.ControllerButtons.LEFTSTICK_UP) &&
                    camera.orthographicSize <= 1.2)
            {
                camera.orthographicSize += 0.005f * (-Singleton<InputManager>.instance.padController.getAnalog(PadController.ControllerAnalogs.LEFTY) - 0.5f);
            }

            // Shrinking is only allowed while the size is at least 0.8. With a LEFTY value of 1
            // the step is 0.005 × (1 − 0.5) = 0.0025.
            if (Singleton<InputManager>.instance.padController.isDown(PadController.ControllerButtons.LEFTSTICK_DOWN) &&
                    camera.orthographicSize >= 0.8f)
            {
                camera.orthographicSize -= 0.005f * (Singleton<InputManager>.instance.padController.getAnalog(PadController.ControllerAnalogs.LEFTY) - 0.5f);
            }

            // Acts only when no other control has already claimed the focus flag, and then claims
            // it.
            if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTA) &&
                !InputController.ControlFocusUsed)
            {
                InputController.ControlFocusUsed    = true;
                
                PlayerPrefs.SetFloat("GUIScale", camera.orthographicSize);                

                if(PersistentSingleton<DontDestroyUpdaterGUI>.instance != null)
                {
                    PersistentSingleton<DontDestroyUpdaterGUI>.instance.gameObject.SetActive(true);
                }
                guiContainer.SetActive(false);

                // Opened from the settings menu: the calibration objects are torn down and menu
                // rendering resumes. Otherwise the main scene is loaded.
                if(UISettingsMenu.instance != null)
                {                
                    Destroy(guiContainer.transform.parent.gameObject);
                    Destroy(gameObject);

                    if( UIMenuLayout.instance != null)
                    {
                        UIMenuLayout.instance.dfGUIManager.ResumeRendering();
                    }
                }
                else
                {
                    StartCoroutine(LoadMain_Coroutine());                    
                }
            }
        }
    }

    private IEnumerator LoadMain_Coroutine()
    {
        // Waits until the end of the frame before destroying the persistent managers and loading
        // the main scene, so they do not carry over into it.
        yield return new WaitForEndOfFrame();
        if(DontDestroyManagers.instance != null)
            Destroy(DontDestroyManagers.instance.gameObject);

        Application.LoadLevel("main");
    }
}
