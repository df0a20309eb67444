using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using UnityEngine;

/// <summary>
/// Creates bullets, effects, morph models and stack markers from the prefabs that the data
/// packages registered, and takes them away again.
/// </summary>
public class EffectManager : Singleton<EffectManager>
{
	public Transform trans;

	private readonly List<BulletEffect> bulletPrefabs = new List<BulletEffect>();
	private readonly List<Transform> morphPrefabs = new List<Transform>();
	private readonly List<Transform> fxPrefabs = new List<Transform>();
	private readonly List<StackEffect> stackPrefabs = new List<StackEffect>();
	private readonly List<StackEffect> activeStacks = new List<StackEffect>();

	public static Transform Transform
	{
		get { return instance != null ? instance.trans : null; }
	}

	protected override void Awake()
	{
		base.Awake();
		trans = transform;
	}

	public void AddBulletEffectToList(BulletEffect bullet)
	{
		if (bullet != null && !bulletPrefabs.Contains(bullet))
			bulletPrefabs.Add(bullet);
	}

	public void AddMorphToList(Transform morph)
	{
		if (morph != null && !morphPrefabs.Contains(morph))
			morphPrefabs.Add(morph);
	}

	public void AddFXToList(Transform fx)
	{
		if (fx != null && !fxPrefabs.Contains(fx))
			fxPrefabs.Add(fx);
	}

	public void AddStackToList(StackEffect stack)
	{
		if (stack != null && !stackPrefabs.Contains(stack))
			stackPrefabs.Add(stack);
	}

	private static Transform Parent
	{
		get { return instance != null ? instance.trans : null; }
	}

	public static BulletEffect ShotBullet(BulletEffect prefab, Transform target, IAttackerControllable sender, float dmg, Skill skill)
	{
		BulletEffect bullet = NewBullet(prefab, sender);
		bullet.Shot(target, sender, dmg, skill);
		return bullet;
	}

	public static BulletEffect ShotBullet(BulletEffect prefab, Vector3 target, IAttackerControllable sender, float dmg, Skill skill)
	{
		BulletEffect bullet = NewBullet(prefab, sender);
		bullet.Shot(target, sender, dmg, skill);
		return bullet;
	}

	/// <summary>
	/// Without a prefab the bullet is a bare object that hits at once.
	/// </summary>
	private static BulletEffect NewBullet(BulletEffect prefab, IAttackerControllable sender)
	{
		BulletEffect bullet;
		if (prefab != null)
		{
			bullet = (BulletEffect)Object.Instantiate(prefab);
		}
		else
		{
			bullet = new GameObject("Bullet").AddComponent<BulletEffect>();
			bullet.speed = 0;
		}
		bullet.transform.parent = Parent;
		bullet.gameObject.SetActive(true);
		return bullet;
	}

	/// <summary>
	/// An instance of the prefab under parent at the given place; a positive lifeTime destroys it
	/// after that many seconds.
	/// </summary>
	public static T CreateFxEffect<T>(T prefab, Transform parent, Vector3 position, Quaternion rotation, float lifeTime = -1) where T : Component
	{
		if (prefab == null)
			return null;
		T fx = (T)Object.Instantiate(prefab, position, rotation);
		fx.transform.parent = parent;
		fx.gameObject.SetActive(true);
		if (lifeTime > 0)
			Object.Destroy(fx.gameObject, lifeTime);
		return fx;
	}

	public static T CreateFxEffect<T>(T prefab, Transform parent, Vector3 position) where T : Component
	{
		return CreateFxEffect(prefab, parent, position, Quaternion.identity);
	}

	/// <summary>
	/// An instance of the registered effect with this name (or the resource of that name) under the
	/// effects' parent; an empty object of that name when there is no such effect.
	/// </summary>
	public static Transform CreateFxEffect(string fxName)
	{
		return CreateFxEffect(fxName, Parent, Vector3.zero, Quaternion.identity);
	}

	public static Transform CreateFxEffect(string fxName, Transform parent, Vector3 position, Quaternion rotation, float lifeTime = -1)
	{
		Transform prefab = FindFxPrefab(fxName);
		if (prefab != null)
			return CreateFxEffect(prefab, parent, position, rotation, lifeTime);
		Transform fx = new GameObject(fxName).transform;
		fx.position = position;
		fx.rotation = rotation;
		fx.parent = parent;
		if (lifeTime > 0)
			Object.Destroy(fx.gameObject, lifeTime);
		return fx;
	}

	private static Transform FindFxPrefab(string fxName)
	{
		if (instance != null)
		{
			foreach (Transform fx in instance.fxPrefabs)
			{
				if (fx != null && fx.name == fxName)
					return fx;
			}
		}
		return Resources.Load<Transform>(fxName);
	}

	public static MorphEffect CreateMorph(Transform prefab, Entity entity, float expectedTime)
	{
		MorphEffect morph = null;
		if (prefab != null)
		{
			Transform t = (Transform)Object.Instantiate(prefab, entity.Position, entity.Rotation);
			morph = t.GetComponent<MorphEffect>() ?? t.gameObject.AddComponent<MorphEffect>();
		}
		else
		{
			morph = new GameObject("Morph").AddComponent<MorphEffect>();
		}
		morph.followed = entity.Trans;
		morph.expectedTime = expectedTime;
		morph.transform.parent = Parent;
		return morph;
	}

	/// <summary>
	/// Adds one stack of the named effect on the target, creating its marker on the first one.
	/// </summary>
	public static StackEffect CreateStack(StackEffect prefab, string stackName, IEntityControllable target, bool addCount)
	{
		if (instance == null || target == null)
			return null;
		StackEffect stack = instance.activeStacks.Find(s => s != null && s.target == target && s.stackName == stackName);
		if (stack == null)
		{
			if (prefab == null)
				prefab = instance.stackPrefabs.Find(s => s.stackName == stackName);
			stack = prefab != null ? (StackEffect)Object.Instantiate(prefab) : new GameObject(stackName).AddComponent<StackEffect>();
			stack.stackName = stackName;
			stack.target = target;
			stack.count = 0;
			stack.transform.parent = Parent;
			instance.activeStacks.Add(stack);
		}
		if (addCount)
			stack.count++;
		return stack;
	}

	public static StackEffect CreateStack(string stackName, IEntityControllable target)
	{
		return CreateStack(null, stackName, target, true);
	}

	/// <summary>
	/// Shows that the entity's armor is lowered.
	/// </summary>
	public static BoostVisual SetArmorCrush(Assets._Controllable.BasicEntity.Entity entity)
	{
		return CreateBoostVisual("ArmorCrush", entity, BoostType.Armor);
	}

	/// <summary>
	/// Shows that the entity's magic resistance is lowered.
	/// </summary>
	public static BoostVisual SetMResistCrush(Assets._Controllable.BasicEntity.Entity entity)
	{
		return CreateBoostVisual("MResistCrush", entity, BoostType.MagicResist);
	}

	private static BoostVisual CreateBoostVisual(string name, Assets._Controllable.BasicEntity.Entity entity, BoostType type)
	{
		if (entity == null)
			return null;
		BoostVisual visual = new GameObject(name).AddComponent<BoostVisual>();
		visual.target = entity;
		visual.boostType = type;
		visual.transform.parent = Parent;
		visual.transform.position = entity.Position;
		return visual;
	}

	public static void ReleaseOrDestroyGameObject(GameObject go)
	{
		if (go == null)
			return;
		if (instance != null)
			instance.activeStacks.RemoveAll(s => s == null || s.gameObject == go);
		Object.Destroy(go);
	}

	public static void ReleaseOrDestroyGameObject(Component component)
	{
		if (component != null)
			ReleaseOrDestroyGameObject(component.gameObject);
	}
}
