using UnityEngine;

/// <summary>
/// Puts a skin's model, and the model of its weapon, under the GameObject it sits on. The models
/// come from DataLoader, so they arrive on a later frame; then the caller's OnModelLoad is called.
/// A new load replaces the models of the previous one, and the result of a load overtaken by a
/// newer one is thrown away.
/// </summary>
public class ModelLoader : MonoBehaviour
{
    /// <summary>
    /// Called with the placed model and weapon (either may be null) and the caller's info object.
    /// </summary>
    public delegate void OnModelLoad(GameObject skin, GameObject weapon, object objInfo);

    private GameObject currentModel;
    private GameObject currentWeapon;
    private int loadCount;

    /// <summary>
    /// Loads the model skinName (its variant alterName when given). The weapon is the skin's own,
    /// or with itemName the weapon of skinName/itemName (see DataLoader.LoadSkinFromBundle).
    /// </summary>
    public void Load(string skinName, string alterName, string itemName, OnModelLoad onModelLoad, object objInfo = null)
    {
        int loadId = ++loadCount;
        DataLoader.instance.LoadSkinFromBundle(skinName, (model, weapon, data) =>
        {
            if (loadId != loadCount)
            {
                DestroyLoaded(model, weapon);
                return;
            }

            // A preview (an object that is no entity) only shows the model: the controller that
            // plays an entity's states has none to play.
            if (model != null && GetComponent<Assets._Controllable.BasicEntity.Entity>() == null)
            {
                foreach (Assets._Animations.AbstractAnimationController controller in model.GetComponentsInChildren<Assets._Animations.AbstractAnimationController>())
                    controller.enabled = false;
            }

            if (string.IsNullOrEmpty(itemName))
            {
                Place(model, weapon, onModelLoad, objInfo);
                return;
            }

            DataLoader.instance.LoadSkinFromBundle(skinName, (itemModel, itemWeapon, itemData) =>
            {
                if (itemModel != null)
                    Destroy(itemModel);

                if (loadId != loadCount)
                {
                    DestroyLoaded(model, weapon);
                    DestroyLoaded(null, itemWeapon);
                    return;
                }

                if (itemWeapon != null)
                {
                    DestroyLoaded(null, weapon);
                    weapon = itemWeapon;
                }
                Place(model, weapon, onModelLoad, objInfo);
            }, true, null, itemName);
        }, true, null, string.IsNullOrEmpty(alterName) ? null : alterName);
    }

    private void Place(GameObject model, GameObject weapon, OnModelLoad onModelLoad, object objInfo)
    {
        DestroyLoaded(currentModel, currentWeapon);
        currentModel = model;
        currentWeapon = weapon;

        if (model != null)
        {
            model.transform.parent = transform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
        }
        else
        {
            Debug.LogWarning("[ModelLoader] No model for " + name);
        }

        if (weapon != null)
        {
            weapon.transform.parent = model != null ? model.transform : transform;
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
        }

        if (onModelLoad != null)
            onModelLoad(model, weapon, objInfo);
    }

    private static void DestroyLoaded(GameObject model, GameObject weapon)
    {
        if (model != null)
            Destroy(model);
        if (weapon != null)
            Destroy(weapon);
    }
}
