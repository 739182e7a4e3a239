// Stand-in for Risk of Rain 2: bodies, their stats and buffs, teams, motion, input, models and masters, plain, for this mod's code to run.
using System.Collections.Generic;
using R2API;
using UnityEngine;

namespace RoR2;

public class CharacterBody : MonoBehaviour
{
    static readonly List<CharacterBody> instances = new();

    public static IReadOnlyList<CharacterBody> readOnlyInstancesList => instances;

    public string baseNameToken, subtitleNameToken;
    public Texture portraitIcon;
    public Color bodyColor;
    public GameObject defaultCrosshairPrefab, preferredPodPrefab;
    public float baseMaxHealth, baseRegen, baseArmor, baseDamage = 12f, baseAttackSpeed = 1f, baseCrit = 1f, baseMoveSpeed = 7f;
    public int baseJumpCount;
    public bool isChampion, isSprinting;

    public float maxHealth { get; private set; }
    public float damage { get; private set; }
    public float attackSpeed { get; private set; }
    public float moveSpeed { get; private set; }
    public float crit { get; private set; }
    // Multiplies every skill's recharge interval.
    public float cooldownScale { get; private set; } = 1f;

    public CharacterMaster master { get; internal set; }
    public bool isPlayerControlled { get; internal set; }
    /// <summary>
    /// Always true in this stub; in the game it is true only where this body is controlled.
    /// </summary>
    public bool hasEffectiveAuthority => true;

    HurtBox main;
    public HurtBox mainHurtBox
    {
        get => main ? main : main = GetComponentInChildren<HurtBox>();
        set => main = value;
    }

    public TeamComponent teamComponent => GetComponent<TeamComponent>();
    public HealthComponent healthComponent => GetComponent<HealthComponent>();
    public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
    public InputBankTest inputBank => GetComponent<InputBankTest>();
    public SkillLocator skillLocator => GetComponent<SkillLocator>();
    public Rigidbody rigidbody => GetComponent<Rigidbody>();

    // The root stands at the feet; the core is the main hurt box's centre.
    public Vector3 footPosition => transform.position;
    public Vector3 corePosition => mainHurtBox && mainHurtBox.collider ? HurtBox.Center(mainHurtBox.collider) : transform.position + Vector3.up;
    public float radius
    {
        get
        {
            Collider c = mainHurtBox ? mainHurtBox.collider : null;
            float scale = c ? c.transform.lossyScale.x : 1f;
            return c is CapsuleCollider cc ? cc.radius * scale : c is SphereCollider sc ? sc.radius * scale : 0.5f;
        }
    }

    List<int> buffs = new();
    List<(BuffIndex index, float timer)> timedBuffs = new();

    void Awake() => RecalculateStats();

    void Start() => RecalculateStats();

    void OnEnable()
    {
        if (!instances.Contains(this) && (!healthComponent || healthComponent.alive))
            instances.Add(this);
    }

    void OnDisable() => instances.Remove(this);

    internal void OnDeath() => instances.Remove(this);

    /// <summary>
    /// This stub makes a plain roll against crit as a percent; the game's roll also counts the
    /// master's luck.
    /// </summary>
    public bool RollCrit() => Random.value * 100f < crit;

    int GetBuffCount(BuffIndex index) => index >= 0 && (int)index < buffs.Count ? buffs[(int)index] : 0;
    public int GetBuffCount(BuffDef buffDef) => buffDef ? GetBuffCount(buffDef.buffIndex) : 0;
    public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;

    public void SetBuffCount(BuffIndex index, int count)
    {
        if (index < 0)
            return;
        while (buffs.Count <= (int)index)
            buffs.Add(0);
        count = Mathf.Max(0, count);
        if (buffs[(int)index] == count)
            return;
        buffs[(int)index] = count;
        RecalculateStats();
    }

    // A stacking buff gains a stack with its own timer; another refreshes its timer to the longer one.
    public void AddTimedBuff(BuffDef buffDef, float duration)
    {
        BuffIndex index = buffDef ? buffDef.buffIndex : BuffIndex.None;
        BuffDef def = BuffCatalog.GetBuffDef(index);
        if (!def)
            return;
        int i = def.canStack ? -1 : timedBuffs.FindIndex(t => t.index == index);
        if (i >= 0)
            timedBuffs[i] = (index, Mathf.Max(timedBuffs[i].timer, duration));
        else
            timedBuffs.Add((index, duration));
        SetBuffCount(index, def.canStack ? GetBuffCount(index) + 1 : 1);
    }

    void FixedUpdate()
    {
        for (int i = timedBuffs.Count - 1; i >= 0; i--)
        {
            var (index, timer) = timedBuffs[i];
            timedBuffs[i] = (index, timer - Time.fixedDeltaTime);
            if (timedBuffs[i].timer > 0f)
                continue;
            timedBuffs.RemoveAt(i);
            SetBuffCount(index, GetBuffCount(index) - 1);
        }
    }

    // The stats from the base values, R2API's stat hooks and the game's own buffs.
    public void RecalculateStats()
    {
        var args = RecalculateStatsAPI.Collect(this);
        float oldMax = maxHealth;
        // Health and crit come straight from the base values here, with no level growth or items
        // as in the game. baseArmor and baseRegen feed nothing.
        maxHealth = baseMaxHealth;
        crit = baseCrit;
        // Here Weak only cuts damage, to 60%; in the game it also lowers armor and movement speed.
        damage = baseDamage * (1f + args.damageMultAdd) * (HasBuff(RoR2Content.Buffs.Weak) ? 0.6f : 1f);
        attackSpeed = baseAttackSpeed * (1f + args.attackSpeedMultAdd);
        float speed = baseMoveSpeed * (1f + args.moveSpeedMultAdd + (HasBuff(RoR2Content.Buffs.CloakSpeed) ? 0.4f : 0f));
        foreach (var (slow, factor) in new[]
            { (RoR2Content.Buffs.Slow50, 0.5f), (RoR2Content.Buffs.Slow60, 0.4f), (RoR2Content.Buffs.Slow80, 0.2f), (RoR2Content.Buffs.Cripple, 0.5f) })
            if (HasBuff(slow))
                speed *= factor;
        moveSpeed = HasBuff(RoR2Content.Buffs.Nullified) ? 0f : speed;
        cooldownScale = Mathf.Max(0f, 1f + args.cooldownMultAdd);
        HealthComponent health = healthComponent;
        if (health && !health.initialized)
        {
            health.initialized = true;
            health.health = maxHealth;
        }
        else if (health && health.alive && maxHealth > oldMax)
            health.health += maxHealth - oldMax;
    }
}

public enum TeamIndex { None = -1, Player, Monster }

public class TeamComponent : MonoBehaviour
{
    public TeamIndex teamIndex = TeamIndex.None;
}

public struct TeamMask
{
    int mask;

    public bool HasTeam(TeamIndex team) => team >= 0 && (mask & (1 << (int)team)) != 0;

    public static TeamMask GetEnemyTeams(TeamIndex team) => new() { mask = team >= 0 ? ~(1 << (int)team) : -1 };
}

// Walks the ground plane (y >= 0): speeds toward moveDirection * moveSpeed, falls under gravity.
public class CharacterMotor : MonoBehaviour
{
    const float acceleration = 80f, airControl = 0.25f;

    public Vector3 velocity, moveDirection;
    public bool isGrounded { get; private set; } = true;
    bool noAirControl;

    internal void ApplyForce(Vector3 force, bool disableAirControlUntilCollision)
    {
        // This stub divides by a fixed 100; the game divides the force by the motor's mass.
        velocity += force / 100f;
        noAirControl |= disableAirControlUntilCollision;
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        CharacterBody body = GetComponent<CharacterBody>();
        Vector3 target = moveDirection * (body ? body.moveSpeed : 0f);
        Vector3 flat = new(velocity.x, 0f, velocity.z);
        Vector3 change = new Vector3(target.x, 0f, target.z) - flat;
        float step = acceleration * (isGrounded ? 1f : airControl) * dt;
        if (!(noAirControl && !isGrounded))
            flat += change.magnitude <= step ? change : change.normalized * step;
        float y = isGrounded && velocity.y <= 0f ? 0f : velocity.y + Physics.gravity.y * dt;
        velocity = new Vector3(flat.x, y, flat.z);
        Vector3 position = transform.position + velocity * dt;
        isGrounded = position.y <= 0f;
        if (isGrounded)
        {
            position.y = 0f;
            velocity.y = Mathf.Max(0f, velocity.y);
            noAirControl = false;
        }
        transform.position = position;
    }
}

// The body's facing; turns the model (targetTransform) with it.
public class CharacterDirection : MonoBehaviour
{
    public Transform targetTransform;
    Vector3 facing;

    public Vector3 forward
    {
        get => facing.sqrMagnitude > 0f ? facing : Flat(transform.forward);
        set
        {
            value = Flat(value);
            if (value.sqrMagnitude == 0f)
                return;
            facing = value;
            if (targetTransform)
                targetTransform.rotation = Quaternion.LookRotation(value);
        }
    }

    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z).normalized;
}

// What the body is told to do, by the host (or AI).
public class InputBankTest : MonoBehaviour
{
    public struct ButtonState
    {
        public bool down;
        internal bool wasDown;

        public bool justPressed => down && !wasDown;
    }

    public Vector3 moveVector;
    public ButtonState skill1, skill2, skill3, skill4;
    Vector3 aim;

    public Vector3 aimDirection
    {
        get => aim.sqrMagnitude > 0f ? aim : transform.forward;
        set => aim = value.normalized;
    }

    public Ray GetAimRay() => new(GetComponent<CharacterBody>()?.corePosition ?? transform.position, aimDirection);

    // justPressed holds for the fixed steps until the first one after the press.
    void OnEnable() => EngineHost.onFixedStep += Roll;

    void OnDisable() => EngineHost.onFixedStep -= Roll;

    void Roll() => (skill1.wasDown, skill2.wasDown, skill3.wasDown, skill4.wasDown) = (skill1.down, skill2.down, skill3.down, skill4.down);
}

public class ModelLocator : MonoBehaviour
{
    public Transform modelTransform;
}

public class CharacterModel : MonoBehaviour
{
    public struct RendererInfo
    {
        public Renderer renderer;
        public Material defaultMaterial;
        public bool ignoreOverlays;
    }

    public CharacterBody body;
    public RendererInfo[] baseRendererInfos;
}

public class ChildLocator : MonoBehaviour
{
    public struct NameTransformPair
    {
        public string name;
        public Transform transform;
    }

    public NameTransformPair[] transformPairs = new NameTransformPair[0];

    public Transform FindChild(string childName) => System.Array.Find(transformPairs, pair => pair.name == childName).transform;
}

public class ModelSkinController : MonoBehaviour
{
    public SkinDef[] skins;
}

public class SkinDef : ScriptableObject
{
    public Sprite icon;
    public GameObject rootObject;
    public CharacterModel.RendererInfo[] rendererInfos;
}

// Owns a body; the player's master outlives stages.
public class CharacterMaster : MonoBehaviour
{
    public GameObject bodyPrefab;
    public TeamIndex teamIndex;
    internal bool isPlayer;
    CharacterBody body;

    public CharacterBody GetBody() => body;

    internal CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
    {
        if (!bodyPrefab)
            return null;
        body = Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
        if (!body)
            return null;
        body.master = this;
        body.isPlayerControlled = isPlayer;
        if (body.teamComponent)
            body.teamComponent.teamIndex = teamIndex;
        return body;
    }
}
