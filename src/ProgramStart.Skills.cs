using Assets._Controllable.BasicEntity;
using Assets._Animations.CustomAnimationControllers;
using UnityEngine;

/// <summary>
/// The heroes' and skills' parts of the program's start: the art packages the skills load by
/// their skillDataPackage names (blank effects, bullets and stack markers, as many as each skill's
/// code indexes), the units skills create, and the heroes' models with the animation controller
/// each has.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>
    /// Each skill's package: its name, then how many effects, bullets and stack markers it holds.
    /// </summary>
    static readonly object[][] SkillPackages =
    {
        new object[] { "WayOfSword", 3, 0, 0 },
        new object[] { "WayOfSigns", 6, 0, 0 },
        new object[] { "WayOfAlchemy", 2, 0, 0 },
        new object[] { "Charm", 2, 0, 0 },
        new object[] { "LifeForceLeech", 2, 0, 0 },
        new object[] { "StoneToss", 1, 3, 0 },
        new object[] { "ReflectionInIce", 4, 0, 1 },
        new object[] { "MirrorsEdge", 1, 0, 0 },
        new object[] { "Hailstorm", 2, 0, 0 },
        new object[] { "SummonGargoyles", 2, 0, 0 },
        new object[] { "TheBreach", 0, 0, 1 },
        new object[] { "TheFissure", 1, 0, 0 },
        new object[] { "ThePuzzle", 2, 0, 0 },
        new object[] { "Garotte", 4, 0, 0 },
        new object[] { "GreenHealingPotionNormal", 1, 0, 0 },
        new object[] { "RefreshingPotion", 1, 0, 0 },
        new object[] { "StrengthBrew", 1, 0, 0 },
        new object[] { "FuryBrew", 1, 0, 0 },
    };

    static void RegisterSkillPrefabs()
    {
        RegisterIcons();
        foreach (object[] package in SkillPackages)
        {
            object[] p = package;
            Engine.RegisterPrefab((string)p[0], () => SkillPackage((string)p[0], (int)p[1], (int)p[2], (int)p[3]).gameObject);
        }

        // The units skills create: a package whose skin is the unit, with the controllers it runs on.
        SpawnPackage<SimpleSpawn>("StoneWall", typeof(SimpleSpawnMasterController), typeof(SimpleSpawnSlaveController));
        SpawnPackage<Shield>("BreachShield", typeof(SimpleSpawnMasterController), typeof(SimpleSpawnSlaveController));
        SpawnPackage<Gargoyle>("Gargoyle", typeof(MovingSpawnMasterController), typeof(MovingSpawnSlaveController));

        HeroSkin("Geralt", typeof(GeraltAnimController));
        HeroSkin("Succubus", typeof(SuccubusAnimController));
        HeroSkin("Troll", typeof(TrollAnimController));
        HeroSkin("Sorceress", null);
        HeroSkin("Assassin", null);
        HeroSkin("Operator", null);
    }

    /// <summary>
    /// The map's pools of the units skills create, one for each unit and the hero whose skill
    /// makes it; each caches its units once the unit's prefab is loaded.
    /// </summary>
    static void SpawnPools()
    {
        foreach (string[] pool in new[] { new[] { "StoneWall", "Troll" }, new[] { "BreachShield", "Operator" }, new[] { "Gargoyle", "Sorceress" } })
        {
            var spawns = new GameObject("Pool" + pool[0]).AddComponent<Assets._Manager.PoolForEntities.PrecachingPoolForHeroBasedSpawns>();
            spawns.prefabName = pool[0];
            spawns.heroName = pool[1];
        }
    }

    /// <summary>
    /// The debug console: its panel, hidden until the console opens, with the command line and the
    /// answer of the last command.
    /// </summary>
    static void DebugConsoleView()
    {
        GameObject root = GuiRoot("DebugConsole");
        var console = root.AddComponent<DebugConsole>();
        console.panel = Control<dfPanel>(root, "Console");
        console.commandLine = Control<dfTextbox>(console.panel.gameObject, "CommandLine");
        console.output = Control<dfLabel>(console.panel.gameObject, "Output");
        StartHidden(console.panel);
    }

    static SkillDataPackage SkillPackage(string name, int effects, int bullets, int stacks)
    {
        var package = new GameObject(name).AddComponent<SkillDataPackage>();
        package.icon = new Texture2D(1, 1);
        package.effects = new Transform[effects];
        for (int i = 0; i < effects; i++)
        {
            Transform fx = Child(package.gameObject, name + "Fx" + i).transform;
            fx.gameObject.AddComponent<Autodestroy>();
            // A blank model to colour: the effects that copy or tint what they show read it.
            GameObject model = Child(fx.gameObject, "Model");
            model.AddComponent<MeshFilter>();
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            Child(fx.gameObject, "Bolt").AddComponent<Lightning>();
            package.effects[i] = fx;
        }
        package.bullets = new BulletEffect[bullets];
        for (int i = 0; i < bullets; i++)
            package.bullets[i] = Child(package.gameObject, name + "Bullet" + i).AddComponent<BulletEffect>();
        package.stacks = new StackEffect[stacks];
        for (int i = 0; i < stacks; i++)
            package.stacks[i] = Child(package.gameObject, name + "Stack" + i).AddComponent<StackEffect>();
        SkillSounds(package);
        return package;
    }

    /// <summary>
    /// A unit a skill creates: the unit (named as its init data, with the controllers it runs on)
    /// and its package, loaded by the init data's dataPackage name, whose skin is that unit.
    /// </summary>
    static void SpawnPackage<T>(string name, params System.Type[] controllers) where T : Entity
    {
        Engine.RegisterPrefab(name + "Unit", () =>
        {
            var unit = new GameObject(name);
            unit.AddComponent<T>();
            foreach (System.Type controller in controllers)
                unit.AddComponent(controller);
            MainRendererOf(unit);
            return unit;
        });
        Engine.RegisterPrefab(name, () =>
        {
            var package = new GameObject(name).AddComponent<EntityDataPackage>();
            package.icon = new Texture2D(1, 1);
            package.skin = ((GameObject)Resources.Load(name + "Unit")).transform;
            package.bullet = ((GameObject)Resources.Load("Bullet")).GetComponent<BulletEffect>();
            return package.gameObject;
        });
    }

    /// <summary>
    /// A hero's model, named after the hero's skinName: a blank body with its animator and, for the
    /// heroes that have one, the animation controller the game drives it with.
    /// </summary>
    static void HeroSkin(string name, System.Type animationController)
    {
        Engine.RegisterPrefab(name + "Skin", () =>
        {
            var model = new GameObject(name + "Skin");
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            model.AddComponent<Animator>();
            if (animationController != null)
                model.AddComponent(animationController);
            return model;
        });
    }
}
