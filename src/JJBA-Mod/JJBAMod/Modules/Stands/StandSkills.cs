/*
 * Skill pieces for stand users. StandSkillDef makes a skill ready only when the body's StandUser
 * has enough stand to pay a cost. StandRush, an entity state, spends its cost on enter, sends the
 * stand to a target found by StandTracker or along the aim, and lands a timed series of hits that
 * ends in a stronger finisher. ExtraSkills adds a stand special slot outside the SkillLocator.
 * ExtraSkillSlot fires that slot and a second one from keyboard keys on the client that controls a
 * player body.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // A skill that needs the stand: ready only while the body's stand can pay standCost. The states spend it.
    public class StandSkillDef : SkillDef
    {
        public float standCost;

        /// <summary>
        /// Returns false when the slot, its body or the body's StandUser is missing; otherwise
        /// CanUseStand decides, using standCost.
        /// </summary>
        protected virtual bool StandAvailable(GenericSkill skillSlot)
        {
            StandUser user = skillSlot && skillSlot.characterBody ? skillSlot.characterBody.GetComponent<StandUser>() : null;
            return user && user.CanUseStand(standCost);
        }

        /// <summary>
        /// The skill is ready only when the usual cooldown and stock checks and the stand check all
        /// pass.
        /// </summary>
        public override bool IsReady(GenericSkill skillSlot) => base.IsReady(skillSlot) && StandAvailable(skillSlot);
    }

    // The stand's barrage: it goes to the locked-on target (or ahead), lands Hits hits, then a finisher.
    public abstract class StandRush : BaseSkillState
    {
        /// <summary>
        /// Times in seconds: the stand gets 0.2 s to approach, hits come 0.1 s apart before attack
        /// speed is applied, the finisher comes 0.25 s after the last hit slot, and 0.3 s of
        /// recovery ends the state.
        /// </summary>
        const float approach = 0.2f, baseHitInterval = 0.1f, finisherDelay = 0.25f, recovery = 0.3f;

        protected abstract int Hits { get; }
        protected abstract float HitDamageCoefficient { get; }
        protected abstract float FinisherDamageCoefficient { get; }
        protected abstract float StandCost { get; }
        protected abstract string StartSound { get; }
        protected abstract string FinishSound { get; }
        protected abstract string[] SwingSounds { get; }
        protected abstract NetworkSoundEventDef[] HitSounds { get; }

        StandUser standUser;
        float hitInterval, finisherTime, duration;
        int hitsDone;

        public override void OnEnter()
        {
            base.OnEnter();
            // Attack speed shortens the interval, and its floor of 0.1 keeps the division bounded.
            // Trace: Hits 10 at attack speed 2 gives an interval of 0.05, finisherTime 0.2 + 0.5 +
            // 0.25 = 0.95, and a duration of 1.25.
            hitInterval = baseHitInterval / Mathf.Max(attackSpeedStat, 0.1f);
            finisherTime = approach + Hits * hitInterval + finisherDelay;
            duration = finisherTime + recovery;
            standUser = GetComponent<StandUser>();
            StandTracker tracker = StandTracker.Of(gameObject);
            HurtBox target = tracker ? tracker.GetTrackingTarget() : null;
            if (standUser)
            {
                // This spends the state's own StandCost; readiness was checked against the skill
                // def's standCost, which is a separate field.
                standUser.UseStand(StandCost);
                if (target)
                    standUser.BeginTargetedAction(target, duration, approach);
                else
                    standUser.BeginAction(GetAimRay().direction, 2f, duration);
                standUser.PlayStandAnimation("Rush");
            }
            Util.PlaySound(StartSound, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Hits hits, then the finisher as hit number Hits.
            while (hitsDone <= Hits && fixedAge >= (hitsDone < Hits ? approach + hitsDone * hitInterval : finisherTime))
            {
                // The loop catches up on every hit that is due this step. Hit k, counting from 0,
                // is due at approach + k × hitInterval, and the finisher, as hit number Hits, is
                // due at finisherTime; after it hitsDone passes Hits and the loop stops.
                bool finisher = hitsDone == Hits;
                // hitsDone++ passes the current hit number to Hit, which uses it to choose the
                // swing and impact sounds.
                Hit(finisher ? FinisherDamageCoefficient : HitDamageCoefficient, hitsDone++);
                if (finisher)
                    Util.PlaySound(FinishSound, gameObject);
            }
            // Only the authority leaves the state, once recovery is over.
            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        // A fresh attack for every hit, so each one lands.
        void Hit(float coefficient, int index)
        {
            // Without a StandUser, Hit does nothing, though FixedUpdate still counts the hit.
            if (!standUser)
                return;
            // Sounds cycle through the list: with 3 swing sounds, hit 4 plays sound 1, and an
            // empty list would throw here. The swing sound plays on every client, but the attack
            // below runs only on the authority.
            Util.PlaySound(SwingSounds[index % SwingSounds.Length], standUser.StandObject);
            // Only the authority deals damage, and only when the stand has a hit box group.
            if (!isAuthority || !standUser.hitBoxGroup)
                return;
            // Damage is the coefficient times the body's damage stat, and the knockback points
            // along the stand's forward direction.
            OverlapAttack attack = new OverlapAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = coefficient * damageStat,
                procCoefficient = 1f,
                hitEffectPrefab = SharedEffects.punchHitImpactEffect,
                forceVector = standUser.StandObject.transform.forward * 200f,
                pushAwayForce = 0f,
                hitBoxGroup = standUser.hitBoxGroup,
                isCrit = RollCrit(),
                damageType = DamageTypeCombo.GenericSpecial,
                impactSound = HitSounds[index % HitSounds.Length].index
            };
            // Passing null means the list of hurt boxes that were hit is not collected.
            attack.Fire(null);
        }

        public override void OnExit()
        {
            // The stand's action ends however the state exits, including by interruption.
            if (standUser)
                standUser.EndAction();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    // The two skill slots beyond the four: the stand special and the ultimate.
    public static class ExtraSkills
    {
        public static GenericSkill AddStandSpecial(GameObject body, SkillDef skillDef)
        {
            // The slot is shown in character select, and its family is named after the body
            // followed by "StandSpecialFamily".
            GenericSkill slot = Skills.CreateGenericSkillWithSkillFamily(body, "StandSpecial", "StandSpecial", false);
            Skills.AddSkillToFamily(slot.skillFamily, skillDef);
            // Stored on the body's ExtraSkillSlot so that its Update can fire the slot from
            // standSpecialKey.
            Slots(body).standSpecial = slot;
            return slot;
        }

        public static ExtraSkillSlot Slots(GameObject body)
        {
            ExtraSkillSlot slots = body.GetComponent<ExtraSkillSlot>();
            // Returns the existing component or adds one, so repeated calls share the same slots.
            return slots ? slots : body.AddComponent<ExtraSkillSlot>();
        }
    }

    // The player's keys for the extra slots; they execute as any skill does.
    public class ExtraSkillSlot : MonoBehaviour
    {
        /// <summary>
        /// The keys are static, so changing one changes it for every body.
        /// </summary>
        public static KeyCode standSpecialKey = KeyCode.F, ultimateKey = KeyCode.V;

        /// <summary>
        /// standSpecial fires from standSpecialKey and skill from ultimateKey; either may be null
        /// and is then skipped.
        /// </summary>
        public GenericSkill standSpecial, skill;

        CharacterBody body;

        void Awake() => body = GetComponent<CharacterBody>();

        void Update()
        {
            // Keys are read only on the client that controls a player body, so AI bodies and other
            // players' copies never fire these slots.
            if (!body || !body.isPlayerControlled || !body.hasEffectiveAuthority)
                return;
            Use(standSpecial, standSpecialKey);
            Use(skill, ultimateKey);
        }

        static void Use(GenericSkill slot, KeyCode key)
        {
            // A skill with mustKeyPress fires once per press; any other fires on every frame the
            // key is held, and ExecuteIfReady refuses while the skill is not ready.
            if (slot && slot.skillDef && (slot.skillDef.mustKeyPress ? Input.GetKeyDown(key) : Input.GetKey(key)))
                slot.ExecuteIfReady();
        }
    }
}
