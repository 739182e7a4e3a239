using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // A body's stand: an object hovering beside its user with the stand's model, a hit box group in front of it,
    // the stand gauge and the stand's actions.
    public class StandUser : MonoBehaviour
    {
        // The gauge refills at this many points a second, unless HoldRegen holds it.
        const float regenPerSecond = 10f;
        // Metres ahead of its user that the stand rushes while he sprints.
        const float sprintLead = 3f;

        /// <summary>
        /// Awake reads this at once, so it has to be set before the component wakes.
        /// </summary>
        public StandDefinition definition;
        /// <summary>
        /// Awake replaces whatever is here with the group it builds on StandObject.
        /// </summary>
        public HitBoxGroup hitBoxGroup;

        public GameObject StandObject { get; private set; }
        public bool DashWhileSprinting { get; set; } = true;
        public float Gauge { get; private set; }
        // Broken once the gauge has run dry, until it has refilled to the top; a broken stand can't be used.
        public bool IsBroken { get; private set; }

        public Color StandColor
        {
            get => color;
            // Writing through r.material gives each renderer its own material copy, and
            // DestroyModel frees those copies. With no model the colour is only stored, and
            // SetStandModel applies it later.
            set
            {
                color = value;
                if (model)
                    foreach (Renderer r in model.GetComponentsInChildren<Renderer>())
                        if (r.material)
                            r.material.color = value;
            }
        }

        CharacterBody body;
        CharacterDirection direction;
        GameObject model;
        Vector3 modelScale;
        Color color;
        float regenHold;

        bool acting, targeted;
        HurtBox actionTarget;
        Vector3 actionDirection, actionStart, targetPoint;
        float actionDistance, actionAge, actionDuration, arriveTime;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            direction = GetComponent<CharacterDirection>();
            Gauge = definition.maxGauge;

            // StandObject has no parent, so it doesn't follow its user by itself. Place moves it
            // every fixed step, and OnDestroy removes it.
            StandObject = new GameObject(name + "Stand");
            GameObject box = new GameObject("StandHitbox");
            box.transform.SetParent(StandObject.transform, false);
            // The hit box lives in the stand's local space, so it moves and turns with the stand.
            box.transform.localPosition = definition.hitboxCenter;
            box.transform.localScale = definition.hitboxSize;
            hitBoxGroup = StandObject.AddComponent<HitBoxGroup>();
            hitBoxGroup.groupName = "StandGroup";
            hitBoxGroup.hitBoxes = new[] { box.AddComponent<HitBox>() };

            color = definition.color;
            SetStandModel(definition.standModelPrefab);
            // Placed at once, so a stand with no model doesn't start at the world origin.
            Place();
        }

        void OnDestroy()
        {
            DestroyModel();
            if (StandObject)
                Destroy(StandObject);
        }

        // The model goes with the copies of its materials that StandColor made.
        void DestroyModel()
        {
            if (!model)
                return;
            foreach (Renderer r in model.GetComponentsInChildren<Renderer>())
                Destroy(r.sharedMaterial);
            Destroy(model);
        }

        public void SetStandModel(GameObject prefab)
        {
            DestroyModel();
            // Destroy only takes effect at the end of the frame, so the old model is dropped here
            // to keep Place from scaling it.
            model = null;
            if (!prefab)
                return;
            model = Instantiate(prefab, StandObject.transform);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            // Kept from the prefab so Place scales from a fixed base. With prefab scale 1 and
            // actionModelScale 1.5 the model is 1.5, never 2.25 after two calls.
            modelScale = prefab.transform.localScale;
            // Ensures PlayStandAnimation always finds an Animator.
            if (!model.GetComponentInChildren<Animator>())
                model.AddComponent<Animator>();
            StandColor = color;
            Place();
        }

        public void PlayStandAnimation(string name, float crossfade = 0.1f)
        {
            Animator animator = model ? model.GetComponentInChildren<Animator>() : null;
            if (animator)
                animator.CrossFadeInFixedTime(name, crossfade);
        }

        /// <summary>
        /// A cost equal to the whole gauge is allowed, and spending it breaks the stand.
        /// </summary>
        public bool CanUseStand(float cost) => !IsBroken && Gauge >= cost;

        public void UseStand(float cost) => Spend(cost);

        /// <summary>
        /// Clamped at zero. With gauge 30, spending 40 leaves gauge 0 and the stand broken.
        /// </summary>
        public void Spend(float amount)
        {
            Gauge = Mathf.Max(0f, Gauge - amount);
            if (Gauge <= 0f)
                IsBroken = true;
        }

        /// <summary>
        /// Only a full gauge mends a broken stand; partial restores leave it broken.
        /// </summary>
        public void Restore(float amount)
        {
            Gauge = Mathf.Min(definition.maxGauge, Gauge + amount);
            if (Gauge >= definition.maxGauge)
                IsBroken = false;
        }

        /// <summary>
        /// Keeps the longer hold, so a short hold never cuts an existing longer one.
        /// </summary>
        public void HoldRegen(float seconds) => regenHold = Mathf.Max(regenHold, seconds);

        // Sends the stand out along a direction, kept that far from its user, for duration seconds.
        public void BeginAction(Vector3 direction, float distance, float duration)
        {
            // The stand arrives within 0.1 seconds, or over the whole action if that is shorter.
            Begin(null, duration, Mathf.Min(0.1f, duration));
            // A zero direction falls back to the user's level facing.
            actionDirection = direction.sqrMagnitude > 0f ? direction.normalized : Facing() * Vector3.forward;
            actionDistance = distance;
        }

        // Sends the stand to stand off in front of the target (on its user's side) by arriveTime.
        public void BeginTargetedAction(HurtBox target, float duration, float arriveTime)
        {
            Begin(target, duration, arriveTime);
            actionDirection = Facing() * Vector3.forward;
        }

        public void EndAction()
        {
            acting = false;
            Place();
        }

        void Begin(HurtBox target, float duration, float arrive)
        {
            acting = true;
            // Fixed for the whole action, so a target that dies later keeps the targeted path.
            targeted = target;
            actionTarget = target;
            actionAge = 0f;
            actionDuration = duration;
            arriveTime = arrive;
            // The arrival lerp starts from wherever the stand is now.
            actionStart = StandObject.transform.position;
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            // Regen waits while a hold counts down. At 10 a second and a 0.02 s step, each step
            // restores 0.2.
            if (regenHold > 0f)
                regenHold -= dt;
            else if (Gauge < definition.maxGauge)
                Restore(regenPerSecond * dt);

            if (acting)
            {
                actionAge += dt;
                // The action ends on its own after its duration; EndAction ends it sooner.
                if (actionAge >= actionDuration)
                    acting = false;
            }
            Place();
        }

        Quaternion Facing() => Flat(direction ? direction.forward : transform.forward);

        // A rotation facing along the ground in the direction's heading.
        internal static Quaternion Flat(Vector3 forward)
        {
            forward.y = 0f;
            // A vertical or zero heading has no ground direction, so identity is used.
            return forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        }

        // Puts the stand where it belongs now: beside its user, ahead of him while he sprints, or out acting.
        void Place()
        {
            if (!StandObject)
                return;
            Vector3 origin = transform.position;
            Quaternion facing = Facing();
            // standOffset is in the user's facing frame: x to his right, z ahead.
            Vector3 position = origin + facing * definition.standOffset;
            Quaternion rotation = facing;
            if (acting)
            {
                if (targeted)
                {
                    // A target that is gone leaves the stand where it last stood.
                    if (actionTarget)
                        targetPoint = actionTarget.transform.position;
                    Vector3 toTarget = targetPoint - origin;
                    toTarget.y = 0f;
                    // A user standing on the target point keeps the last direction instead of a
                    // zero one.
                    if (toTarget.sqrMagnitude > 0f)
                        actionDirection = toTarget.normalized;
                    position = targetPoint - actionDirection * definition.standoffFromTarget;
                }
                else
                    position = origin + actionDirection * actionDistance;
                rotation = Quaternion.LookRotation(actionDirection);
                // With arriveTime 0.1 and age 0.05 the stand is halfway. An arriveTime of 0 skips
                // the lerp, so nothing divides by zero.
                if (actionAge < arriveTime)
                    position = Vector3.Lerp(actionStart, position, actionAge / arriveTime);
            }
            else if (DashWhileSprinting && body && body.isSprinting)
                position = origin + facing * Vector3.forward * sprintLead;
            StandObject.transform.position = position;
            StandObject.transform.rotation = rotation;

            if (model)
            {
                float scale = acting ? definition.actionModelScale : definition.modelScale;
                model.transform.localScale = modelScale * scale;
            }
        }
    }
}
