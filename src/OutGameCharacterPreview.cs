/*
 * Shows hero models on pedestals for a dedicated preview camera in three layouts. Profile shows
 * one hero with a dust storm and lighting tinted by fight style; shop shows one hero or a group
 * under neutral light; news shows an orthographic row of heroes. Each public Download method first
 * sets the camera's viewport rect. DownloadSkin or DownloadSkins then destroys the previous
 * models, places the camera where needed, and creates a child object per hero for SkinManager to
 * load a skin into. A single static instance is published in Awake and cleared on destroy, and
 * DisableCamera turns the preview off.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets._Controllable;

public class OutGameCharacterPreview : MonoBehaviour
{
    public GameObject heroPedestal;
    public GameObject heroPedestalNews;

    public Transform heroPosition;
    /// <summary>
    /// Holds every hero root created by the Download methods; its entries are destroyed and the
    /// list is cleared before each new load.
    /// </summary>
    public List<GameObject> CurrentCharacterGameObjects;
    public Transform LookAtPosition;

    public ParticleSystem DustStorm;
    public Light Light;

    public Camera camera;

    /// <summary>
    /// Lighting and particle presets that SetParticlesColor picks from the hero's power type and
    /// fight style.
    /// </summary>
    public _GUI._Daikon.Menu.Profile.UICharacterViewSettings neutralHeroView;
    public _GUI._Daikon.Menu.Profile.UICharacterViewSettings magicHeroView;
    public _GUI._Daikon.Menu.Profile.UICharacterViewSettings rangeHeroView;
    public _GUI._Daikon.Menu.Profile.UICharacterViewSettings meleeHeroView;

    private Vector3 resPosition;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so callers must check it for null when the preview is
    /// not loaded.
    /// </summary>
    public static OutGameCharacterPreview instance = null;

    /// <summary>
    /// Compared in DownloadSkin to detect a reload of the same skin; DisableCamera clears it, so
    /// the next load repositions the camera.
    /// </summary>
    private string currentSkinName;
    private string currentAlterName;
    /// <summary>
    /// Selects shop versus profile camera placement whenever DownloadSkin repositions the camera.
    /// </summary>
    private bool shopPreview;

    private static int i;

    public GameObject NewsDust;

    private void Start()
    {
        transform.position = new Vector3(0, 0, 0);
    }

    void Awake()
    {
        instance = this;
        resPosition = camera.transform.position;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Profile mode: perspective viewport, with the dust turned on and tinted for the hero's style.
    /// </summary>
    public void DownloadProfileSkin(HeroInitValues hero, string alterName, string weaponName, ModelLoader.OnModelLoad del = null)
    {
        shopPreview = false;
        SetProfileCameraRect();
        DustStorm.gameObject.SetActive(true);
        SetParticlesColor(hero, false);
        DownloadSkin(hero.skinName, alterName, weaponName, del);

    }

    /// <summary>
    /// Shop mode: neutral lighting and no dust. SetParticlesColor reactivates the dust through
    /// SetColor, which is why the dust is switched off afterwards.
    /// </summary>
    public void DownloadShopSkin(HeroInitValues hero, string alterName, string weaponName, ModelLoader.OnModelLoad del = null)
    {
        shopPreview = true;
        SetShopCameraRect();
        SetParticlesColor(hero, true);
        DustStorm.gameObject.SetActive(false);
        
        DownloadSkin(hero.skinName, alterName, weaponName, del);
    }

    /// <summary>
    /// News rotation: heroes are placed in a row with the news pedestal and camera; only the last
    /// hero's load reports through del.
    /// </summary>
    public void DownloadRotationSkins(HeroInitValues[] hero, string[] alterName, string[] weaponName, ModelLoader.OnModelLoad del = null)
    {
        shopPreview = true;
        string debugString = string.Empty;
        DustStorm.gameObject.SetActive(false);
        Light.color = new Color(1f, 0.96862745f, 0.70980394f);
        
        SetNewsCameraRect();
        DownloadSkins(hero, alterName, weaponName, true, del);
    }


    /// <summary>
    /// Shop group: grid layout at 0.8 scale; the viewport x is overridden to 0.204 after
    /// SetShopCameraRect sets the rest of the rect.
    /// </summary>
    public void DownloadShopSkins(HeroInitValues[] hero, string[] alterName, string[] weaponName)
    {
        shopPreview = true;
        string debugString = string.Empty;
        foreach (var h in hero)
        {
            debugString += h.skinName + " ";
        }
        DustStorm.gameObject.SetActive(false);
        SetShopCameraRect();
        camera.rect = new Rect(0.204f, camera.rect.y, camera.rect.width, camera.rect.height);
        DownloadSkins(hero, alterName, weaponName);
    }

    public void ResetRotation()
    {
        camera.transform.LookAt(LookAtPosition);
    }

    public void RemoveSkin()
    {
        DisableCamera(true);
    }


    /// <summary>
    /// When the same skin is reloaded, the idle animation's normalized time is saved from the old
    /// model and the camera stays put, so the swap keeps the pose. Any other skin clears all models
    /// and resets the camera for the current mode.
    /// </summary>
    private void DownloadSkin(string skinName, string alterName, string weaponName, ModelLoader.OnModelLoad del = null)
    {
        float normalizedTime = 0f;
        bool recreateCamera = true;
        if (currentSkinName != string.Empty && currentSkinName == skinName)
        {
            recreateCamera = false;
            foreach (var o in CurrentCharacterGameObjects)
            {
                Animator animator = o.GetComponentInChildren<Animator>();

                if (animator != null)
                {
                    AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    normalizedTime = animatorStateInfo.normalizedTime;
                }

                GameObject.Destroy(o);
            }

            CurrentCharacterGameObjects.Clear();
        }
        else
        {
            RemoveChampions();
        }

        if (recreateCamera)
        {
            if (shopPreview)
                SetShopCameraPosition();
            else
                SetProfileCameraPosition();
        }

        currentSkinName = skinName;
        currentAlterName = alterName;
        GameObject tmpHero = null;
        if (tmpHero == null)
        {
            tmpHero = new GameObject
                {
                    transform =
                        {
                            parent = gameObject.transform
                        }
                };
        }
        tmpHero.transform.parent = heroPosition;
        tmpHero.transform.localPosition = Vector3.zero;
        tmpHero.transform.eulerAngles = new Vector3(0, 0, 0);

        var pedestal = Instantiate(heroPedestal) as GameObject;
        pedestal.transform.parent = tmpHero.transform;
        pedestal.transform.localPosition = new Vector3(0, 0, 0);
        pedestal.transform.localRotation = new Quaternion();


        // Idle resumes at the saved time only if an Animator is already present under the new
        // object once this call returns.
        SkinManager.SetSkinToGameObject(tmpHero, skinName, alterName: alterName, itemName: weaponName, onDownload: del);
        CurrentCharacterGameObjects.Add(tmpHero);

        Animator anim = tmpHero.GetComponentInChildren<Animator>();

        if (anim != null)
        {
            anim.Play("Idle", 0, normalizedTime);
        }
    }

    private void DownloadSkins(HeroInitValues[] hero, string[] alterName, string[] weaponName, bool charactersInLine = false, ModelLoader.OnModelLoad del = null)
    {
        EnableCamera();

        // A length mismatch is only logged; the loops below use hero.Length to index the other two
        // arrays, so those must be at least as long.
        if (hero.Length != alterName.Length || alterName.Length != weaponName.Length)
        {
            Debug.LogError("Wrong parameters! arrays have diffrend lenghts hero - " + hero.Length + " altername - " + alterName.Length + " weaponname - " + weaponName.Length);
        }

        RemoveChampions();

        if (charactersInLine)
            SetNewsCameraPosition();

        for (int i = 0; i < hero.Length; i++)
        {
            GameObject tmpHero = new GameObject();
            CurrentCharacterGameObjects.Add(tmpHero);
            tmpHero.transform.parent = heroPosition;
            tmpHero.transform.localRotation = Quaternion.identity;
            tmpHero.transform.localPosition = Vector3.zero;
            // Only the last hero passes del, so the callback is given once for the whole group.
            if (i == hero.Length - 1)
            {
                SkinManager.SetSkinToGameObject(tmpHero, hero[i].skinName, alterName: alterName[i], itemName: weaponName[i], onDownload: del);
            }
            else
            {
                SkinManager.SetSkinToGameObject(tmpHero, hero[i].skinName, alterName: alterName[i], itemName: weaponName[i], onDownload: null);
            }
        }
        if (charactersInLine)
        {
            float startPos = 2.25f;
            // hero.Length / 2 is integer division before the 2.25 spacing is applied: 3 heroes sit
            // at -2.25, 0, 2.25, and 4 heroes at -4.5, -2.25, 0, 2.25.
            float pos = -hero.Length / 2 * startPos;
            for (int i = 0; i < hero.Length; i++)
            {
                CurrentCharacterGameObjects[i].transform.localPosition = new Vector3(pos, 0f, 0f);
                pos += startPos;
            }
        }
        else
        {
            int x = 0;
            int z = 0;
            // Zigzag grid: the first hero is centred, then pairs step back one unit and alternate
            // left and right, giving (x, z) of (0,0), (-1,-1), (1,-1), (-2,-2), (2,-2).
            for (int i = 0; i < hero.Length; i++)
            {
                CurrentCharacterGameObjects[i].transform.localPosition = new Vector3(x, 0f, -z);
                CurrentCharacterGameObjects[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                z += (i + 1) % 2;
                x += (i + 1) % 2;
                x *= -1;
            }
        }

        for (int i = 0; i < hero.Length; i++)
        {
            GameObject pedestal;
            if (charactersInLine)
                pedestal = Instantiate(heroPedestalNews) as GameObject;
            else
                pedestal = Instantiate(heroPedestal) as GameObject;
            pedestal.transform.parent = CurrentCharacterGameObjects[i].transform;
            pedestal.transform.localPosition = new Vector3(0, 0, 0);
            pedestal.transform.localRotation = new Quaternion();
        }
    }

    /// <summary>
    /// Event-handler-shaped overload that ignores its arguments.
    /// </summary>
    void EnableCamera(GameObject source, GameObject target, object state)
    {
        EnableCamera();
    }

    public void EnableCamera()
    {
        camera.enabled = true;

        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The null checks let this run during teardown; this != null uses Unity's check, which is
    /// false for a destroyed component.
    /// </summary>
    public void DisableCamera(bool destroyPreview)
    {
        if (camera != null)
        {
            camera.enabled = false;
        }
        currentSkinName = string.Empty;
        if (destroyPreview)
        {
            RemoveChampions();
            if (DustStorm != null)
            {
                DustStorm.Stop();
            }
            if (this != null && gameObject != null)
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void RemoveChampions()
    {
        foreach (var o in CurrentCharacterGameObjects)
        {
            GameObject.Destroy(o);
        }
        CurrentCharacterGameObjects.Clear();
    }

    /// <summary>
    /// Magic ranged heroes get the magic preset, other ranged heroes the range preset, and
    /// everything else, including magic melee, the melee preset; neutralLight overrides all of
    /// these.
    /// </summary>
    void SetParticlesColor(HeroInitValues hero, bool neutralLight)
    {

        if (neutralLight)
        {
            SetColor(neutralHeroView);
        }
        else if (hero.powerType == Assets._Controllable.BasicEntity.AttackPowerType.Magic && hero.fightStyle == HeroFightStyle.Range)
        {
            SetColor(magicHeroView);
        }
        else if (hero.fightStyle == HeroFightStyle.Range)
        {
            SetColor(rangeHeroView);
        }
        else
        {
            SetColor(meleeHeroView);
        }
    }

    /// <summary>
    /// Turns the dust object off and on so it ends up active, then applies the preset's particle
    /// tint, directional light and ambient light; RenderSettings.ambientLight affects the whole
    /// scene.
    /// </summary>
    private void SetColor(_GUI._Daikon.Menu.Profile.UICharacterViewSettings setting)
    {
        DustStorm.gameObject.SetActive(false);
        DustStorm.gameObject.SetActive(true);
        DustStorm.renderer.material.SetColor("_TintColor", setting.heroParticlesColor);
        Light.color = setting.directionalColor;
        Light.intensity = setting.directionalIntensity;
        RenderSettings.ambientLight = setting.ambientColor;
    }

    /// <summary>
    /// Viewport x and width follow cubic fits in the screen aspect ratio; at 16:9 (ratio about
    /// 1.778), ComputeX gives about 0.206 and ComputeW about 0.177.
    /// </summary>
    private void SetProfileCameraRect()
    {
        float screen_x = Screen.width;
        float screen_y = Screen.height;
        float ratio = screen_x / screen_y;
        camera.rect = new Rect(ComputeX(ratio), 0.118f, ComputeW(ratio), 0.57f);
        camera.isOrthoGraphic = false;
    }

    private void SetNewsCameraRect()
    {
        float screen_x = Screen.width;
        float screen_y = Screen.height;
        float ratio = screen_x / screen_y;

        // Same cubic-fit approach for the news viewport, paired with an orthographic size of 1.5
        // for the row layout.
        float calculatedXPos = -0.282298f * ratio * ratio * ratio + 0.955137f * ratio * ratio - 0.779487f * ratio + 0.345320f;
        float calculatedWidth = -0.247080f * ratio * ratio * ratio + 1.385970f * ratio * ratio - 2.854410f * ratio + 2.551010f;

        camera.rect = new Rect(calculatedXPos, 0.475f, calculatedWidth, 0.35f);
        camera.isOrthoGraphic = true;
        camera.orthographicSize = 1.5f;
    }

    void SetProfileCameraPosition()
    {
        camera.transform.localPosition = new Vector3(3.18f, 2.92f, -5.47f);
        camera.transform.LookAt(LookAtPosition);
        camera.transform.LookAt(LookAtPosition);
    }

    void SetShopCameraRect()
    {
        float screen_x = Screen.width;
        float screen_y = Screen.height;
        float ratio = screen_x / screen_y;
        // Full viewport width, with the x offset taken from ComputeShopX.
        camera.rect = new Rect(ComputeShopX(ratio), 0.03f, 1, 0.87f);
        camera.isOrthoGraphic = false;
    }

    void SetShopCameraPosition()
    {
        camera.transform.localPosition = new Vector3(4.7f, 1.87f, -7.5f);
        camera.transform.LookAt(LookAtPosition);
    }

    /// <summary>
    /// Places the camera in front of the row; after looking at the target it is tilted 3.8 degrees
    /// about its x axis.
    /// </summary>
    void SetNewsCameraPosition()
    {
        camera.transform.localPosition = new Vector3(0, 2.1f, 6.0f);
        camera.transform.LookAt(LookAtPosition);
        camera.transform.Rotate(new Vector3(1, 0, 0), 3.8f);
    }

    /// <summary>
    /// Cubic polynomial in aspect ratio; SetProfileCameraRect uses it for the viewport x.
    /// </summary>
    private float ComputeX(float aspectRatio)
    {
        return -1.242600f + 2.089480f * aspectRatio - 1.078640f * aspectRatio * aspectRatio + 0.203428f * aspectRatio * aspectRatio * aspectRatio;
    }

    private float ComputeW(float aspectRatio)
    {
        return 0.838722f - 0.837691f * aspectRatio + 0.372389f * aspectRatio * aspectRatio - 0.0621902f * aspectRatio * aspectRatio * aspectRatio;
    }

    private float ComputeShopX(float aspectRatio)
    {
        return 0.173612f + 0.404271f * aspectRatio - 0.441181f * aspectRatio * aspectRatio + 0.116938f * aspectRatio * aspectRatio * aspectRatio;
    }
}
