/*
 * Runs one melee swing as an entity state. OnEnter scales the duration by attack speed, plays the
 * slash animation and builds an OverlapAttack on the model's named hit box group. FixedUpdate then
 * advances a clock that freezes during hit stop, and fires the attack on each tick inside the
 * active window. The protected fields must hold their final values by the time OnEnter runs, since
 * the duration and the attack are built from them there; ModifyOverlapAttack can still adjust the
 * attack afterwards. SteppedSkillDef hands in the combo step through SetStep, and the step is
 * serialized so the receiving side plays the same slash.
 */
using EntityStates;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Modules.BaseStates
{
    // A melee swing: an OverlapAttack on a hit box group of the model, from the start time to the end time.
    public class BaseMeleeAttack : BaseSkillState, SteppedSkillDef.IStepSetter
    {
        /// <summary>
        /// The combo step; PlayAttackAnimation turns step 0 into "Slash1", step 1 into "Slash2",
        /// and so on.
        /// </summary>
        protected int swingIndex;

        protected string hitboxGroupName = "SwordGroup";
        protected DamageTypeCombo damageType = DamageTypeCombo.Generic;
        /// <summary>
        /// The damage is damageCoefficient times the body's damage: 3.5 with damage 12 gives 42 per
        /// hit.
        /// </summary>
        protected float damageCoefficient = 3.5f, procCoefficient = 1f, pushForce = 300f, baseDuration = 1f;
        protected Vector3 bonusForce = Vector3.zero;
        /// <summary>
        /// These are fractions of duration: for a 1 s swing, hits land from 0.2 s to 0.4 s and the
        /// state can be interrupted from 0.4 s.
        /// </summary>
        protected float attackStartPercentTime = 0.2f, attackEndPercentTime = 0.4f, earlyExitPercentTime = 0.4f;
        protected float hitStopDuration = 0.012f, attackRecoil = 0.75f, hitHopVelocity = 4f;
        protected bool aimUser = true;
        protected string swingSoundString = "", hitSoundString = "", muzzleString = "SwingCenter", playbackRateParam = "Slash.playbackRate";
        protected GameObject swingSoundSource, swingEffectPrefab, hitEffectPrefab;
        protected NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;

        protected float duration;
        // the state's clock: stands still during hit stop
        protected float stopwatch;
        /// <summary>
        /// The time left in the current hit stop; while above zero, the stopwatch does not advance.
        /// </summary>
        private float hitPauseTimer;
        private bool hasFired, hasHopped;
        private OverlapAttack attack;

        public void SetStep(int i)
        {
            swingIndex = i;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Faster attacks shorten the swing: a baseDuration of 1 at attack speed 2 gives 0.5 s.
            duration = baseDuration / attackSpeedStat;
            // Aim mode covers the whole swing plus half a second.
            if (aimUser) StartAimMode(0.5f + duration, false);
            PlayAttackAnimation();

            attack = new OverlapAttack
            {
                damageType = damageType,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = damageCoefficient * damageStat,
                procCoefficient = procCoefficient,
                hitEffectPrefab = hitEffectPrefab,
                forceVector = bonusForce,
                pushAwayForce = pushForce,
                hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                isCrit = RollCrit(),
                impactSound = impactSound,
            };
            // This is called last, so an override's changes win over the defaults set above.
            ModifyOverlapAttack(attack);
        }

        protected virtual void ModifyOverlapAttack(OverlapAttack attack) { }

        protected virtual void PlayAttackAnimation()
        {
            // The 0.05 s crossfade blends into the slash, and the playback rate parameter is
            // driven so that the clip spans the scaled duration.
            PlayCrossfade("Gesture, Override", "Slash" + (1 + swingIndex), playbackRateParam, duration, 0.05f);
        }

        protected virtual void PlaySwingEffect()
        {
            if (swingEffectPrefab) EffectManager.SimpleMuzzleFlash(swingEffectPrefab, gameObject, muzzleString, true);
        }

        private HitBoxGroup FindHitBoxGroup(string groupName)
        {
            Transform model = GetModelTransform();
            if (!model) return null;
            foreach (HitBoxGroup group in model.GetComponents<HitBoxGroup>())
            {
                if (group.groupName == groupName) return group;
            }
            return null;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // During hit stop the clock stands still and the motor's velocity is zeroed each tick,
            // so the hit window and the end of the state move later by the pause.
            if (hitPauseTimer > 0f)
            {
                hitPauseTimer -= Time.fixedDeltaTime;
                if (characterMotor) characterMotor.velocity = Vector3.zero;
            }
            else
            {
                stopwatch += Time.fixedDeltaTime;
            }

            // The first firing happens once the start time is reached, even if a long tick carried
            // the clock past the end time: with a duration of 0.1 and a clock that jumps from 0 to
            // 0.05, the swing still fires once. After that, firing stops at the end time.
            if (stopwatch >= duration * attackStartPercentTime && (!hasFired || stopwatch < duration * attackEndPercentTime))
            {
                if (!hasFired) StartSwing();
                FireAttack();
            }

            // Only the authority moves the machine on to its main state.
            if (isAuthority && stopwatch >= duration) outer.SetNextStateToMain();
        }

        private void StartSwing()
        {
            hasFired = true;
            Util.PlaySound(swingSoundString, swingSoundSource ? swingSoundSource : gameObject);
            PlaySwingEffect();
            // Recoil is applied on the authority only, and its size is set by attackRecoil.
            if (isAuthority) AddRecoil(-attackRecoil, -2f * attackRecoil, -0.5f * attackRecoil, 0.5f * attackRecoil);
        }

        private void FireAttack()
        {
            // Only the authority fires; the follow-up effects run only when this tick's Fire
            // reports a hit.
            if (!isAuthority || !attack.Fire()) return;

            if (!string.IsNullOrEmpty(hitSoundString)) Util.PlaySound(hitSoundString, gameObject);
            // The hop happens once per swing and only in the air, and it never lowers the upward
            // speed: a vertical velocity of -3 becomes 4, while 6 stays 6.
            if (!hasHopped && characterMotor && !characterMotor.isGrounded && hitHopVelocity > 0f)
            {
                Vector3 velocity = characterMotor.velocity;
                characterMotor.velocity = new Vector3(velocity.x, Mathf.Max(velocity.y, hitHopVelocity), velocity.z);
                hasHopped = true;
            }
            // A new pause starts only when none is running, so consecutive hits do not stack it;
            // 0.012 s at attack speed 2 pauses for 0.006 s.
            if (hitStopDuration > 0f && hitPauseTimer <= 0f) hitPauseTimer = hitStopDuration / attackSpeedStat;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before earlyExitPercentTime, only skill-level interrupts can cut the swing; after
            // it, anything can.
            return stopwatch >= duration * earlyExitPercentTime ? InterruptPriority.Any : InterruptPriority.Skill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The writer and the reader must handle the same fields in the same order, after the
            // base state's data.
            writer.Write(swingIndex);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            swingIndex = reader.ReadInt32();
        }
    }
}
