using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the art packages of entities and skills (skins, icons, bullets, effects, sounds),
/// loaded once by name from the resources and kept under this manager.
/// </summary>
public class DataPackageManager : Singleton<DataPackageManager>
{
	private readonly Dictionary<string, EntityDataPackage> entityPackages = new Dictionary<string, EntityDataPackage>();
	private readonly Dictionary<string, SkillDataPackage> skillPackages = new Dictionary<string, SkillDataPackage>();

	/// <summary>
	/// The entity package of that name, or null when there is none.
	/// </summary>
	public EntityDataPackage TakeEntityPackage(string packageName)
	{
		if (string.IsNullOrEmpty(packageName))
			return null;

		EntityDataPackage package;
		if (entityPackages.TryGetValue(packageName, out package) && package != null)
			return package;

		package = LoadPackage<EntityDataPackage>(packageName);
		if (package == null)
		{
			Debug.LogWarning("[DataPackageManager] No entity package " + packageName);
			return null;
		}
		entityPackages[packageName] = package;
		return package;
	}

	public void TakeEntityPackage(string packageName, Action<EntityDataPackage> onTake)
	{
		EntityDataPackage package = TakeEntityPackage(packageName);
		if (package != null && onTake != null)
			onTake(package);
	}

	/// <summary>
	/// The skill package, looked up first under the skin of the caster and then by its own name. A
	/// skill without art gets an empty package, so its loading still completes.
	/// </summary>
	public void TakeSkillPackage(string skinPackageName, string packageName, Action<SkillDataPackage> onTake)
	{
		string key = (skinPackageName ?? string.Empty) + "/" + (packageName ?? string.Empty);
		SkillDataPackage package;
		if (!skillPackages.TryGetValue(key, out package) || package == null)
		{
			package = null;
			if (!string.IsNullOrEmpty(packageName))
			{
				if (!string.IsNullOrEmpty(skinPackageName))
					package = LoadPackage<SkillDataPackage>(skinPackageName + "/" + packageName);
				if (package == null)
					package = LoadPackage<SkillDataPackage>(packageName);
			}
			if (package == null)
			{
				GameObject empty = new GameObject(string.IsNullOrEmpty(packageName) ? "SkillDataPackage" : packageName);
				empty.transform.parent = transform;
				package = empty.AddComponent<SkillDataPackage>();
			}
			skillPackages[key] = package;
		}

		if (onTake != null)
			onTake(package);
	}

	private T LoadPackage<T>(string path) where T : Component
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null)
			return null;
		GameObject instance = (GameObject)Instantiate(prefab);
		instance.name = path;
		instance.transform.parent = transform;
		return instance.GetComponent<T>();
	}
}
