using Assets._Animations;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Dresses entities and preview objects in their skins through a ModelLoader on the object. An
/// entity takes the animation controller of its loaded model, when the model has one.
/// </summary>
public static class SkinManager
{
	public static void SetSkin(Entity entity, string skinName, string alterName = null, string itemName = null)
	{
		SetSkinToGameObject(entity.gameObject, skinName, alterName, itemName, (model, weapon, objInfo) => OnEntitySkinLoaded(entity, model));
	}

	public static void SetSkinToGameObject(GameObject target, string skinName, string alterName = null, string itemName = null, ModelLoader.OnModelLoad onDownload = null)
	{
		ModelLoader loader = target.GetComponent<ModelLoader>() ?? target.AddComponent<ModelLoader>();
		loader.Load(skinName, alterName, itemName, onDownload);
	}

	private static void OnEntitySkinLoaded(Entity entity, GameObject model)
	{
		if (entity == null || model == null)
			return;

		AbstractAnimationController controller = model.GetComponentInChildren<AbstractAnimationController>();
		if (controller != null)
			entity.animationController = controller;

		Hero hero = entity as Hero;
		if (hero != null)
			hero.SkinLoaded = true;

		entity.UpdateRendering();
	}
}
