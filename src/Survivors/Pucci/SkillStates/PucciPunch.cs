/*
 * Runs Pucci's primary melee attack, built on BaseMeleeAttack and set up in two ways. On the
 * authority, if the Stand can pay the cost and the tracker has a target, the Stand throws the
 * punch at that target. Otherwise Pucci punches himself with lighter damage, more hitstop and a
 * small hop. All base fields are set before base.OnEnter, which reads them. The choice, aim
 * direction and target are serialized so every peer plays the same variant.
 */
using UnityEngine;
using UnityEngine.Networking;
using JJBAMod.Modules;
using JJBAMod.Modules.BaseStates;
using JJBAMod.Modules.Stands;
using RoR2;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    /// <summary>
    /// M1. The body throws the swing; when Whitesnake has a target in range the arm is his —
    /// the Stand strikes the locked target and the hit is the Stand's 2.5×, 300 force,
    /// White Snake's own punch sound.
    /// </summary>
    public class PucciPunch : BaseMeleeAttack
    {
        private bool useStand;
        private Vector3 punchDirection;
        private HurtBoxReference lockedTarget;
        private StandUser standUser;

        public override void OnEnter()
        {
            standUser = GetComponent<StandUser>();

            // The cost shrinks with attack speed, which is clamped at 0.1: a cost of 10 becomes 5
            // at attack speed 2 and 100 at 0.05.
            float standCost = PucciStaticValues.punchStandCost / Mathf.Max(characterBody.attackSpeed, 0.1f);

            // Only the authority decides; other peers receive useStand, the direction and the
            // target through OnDeserialize.
            if (isAuthority)
            {
                punchDirection = GetAimRay().direction;

                // The tracker is consulted only when the Stand can afford the cost, so being
                // unable to pay always means Pucci's own punch.
                StandTracker tracker = standUser && standUser.CanUseStand(standCost)
                    ? StandTracker.Of(gameObject) : null;

                HurtBox target = tracker ? tracker.GetTrackingTarget() : null;
                // Any tracked target turns on the Stand variant.
                useStand = target;
                lockedTarget = HurtBoxReference.FromHurtBox(target);
            }

            hitboxGroupName = "SwordGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            procCoefficient = 1f;
            bonusForce = Vector3.zero;
            attackStartPercentTime = 0.2f;
            attackEndPercentTime = 0.4f;
            earlyExitPercentTime = 0.55f;
            attackRecoil = 0.5f;
            hitSoundString = "";
            muzzleString = swingIndex % 2 == 0 ? "SwingLeft" : "SwingRight";
            playbackRateParam = "Slash.playbackRate";
            swingEffectPrefab = SharedEffects.punchSwingEffect;
            hitEffectPrefab = SharedEffects.punchHitImpactEffect;

            if (useStand)
            {
                // The strength and the weight are Whitesnake's.
                damageCoefficient = PucciStaticValues.punchDamageCoefficient;
                hitStopDuration = 0f;
                aimUser = false;
                pushForce = 300f;
                baseDuration = 0.75f;
                hitHopVelocity = 0f;
                // The modulo cycles through the sound arrays, so any swingIndex stays in range.
                swingSoundString = PucciSounds.standPunchSwings[swingIndex % PucciSounds.standPunchSwings.Length];
                swingSoundSource = standUser.StandObject;
                impactSound = PucciAssets.standPunchHitSoundEvents[swingIndex % PucciAssets.standPunchHitSoundEvents.Length].index;

                // The cost is paid only on the Stand path.
                standUser.UseStand(standCost);
            }
            else
            {
                // Pucci's own arm.
                damageCoefficient = PucciStaticValues.pucciPunchDamageCoefficient;
                hitStopDuration = 0.012f;
                pushForce = 150f;
                baseDuration = 0.9f;
                hitHopVelocity = 4f;
                swingSoundString = PucciSounds.pucciSwings[swingIndex % PucciSounds.pucciSwings.Length];
                impactSound = PucciAssets.pucciPunchHitSoundEvent.index;
            }

            base.OnEnter();

            Util.PlaySound(PucciSounds.PunchShout(swingIndex), gameObject);

            // The Stand goes for the locked target if it still resolves,
            // otherwise it punches along the aim direction.
            if (useStand)
            {
                // The target is re-resolved here. If it no longer resolves, the Stand punches
                // along the stored aim direction.
                HurtBox target = lockedTarget.ResolveHurtBox();
                if (target)
                    standUser.BeginTargetedAction(target, duration, attackStartPercentTime * duration);
                else
                    standUser.BeginAction(punchDirection, 1.6f, duration);
                standUser.PlayStandAnimation("Punch" + (1 + swingIndex));
            }
        }

        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);
            // Swaps in the Stand's own hitbox group so the hit comes from the Stand's position.
            if (useStand && standUser && standUser.hitBoxGroup)
                attack.hitBoxGroup = standUser.hitBoxGroup;
        }

        /// <summary>The Stand throws the punch; Pucci's own swing effect is skipped.</summary>
        protected override void PlaySwingEffect()
        {
            if (useStand)
                return;
            base.PlaySwingEffect();
        }

        protected override void PlayAttackAnimation()
        {
            if (useStand)
                PlayCrossfade("Gesture, Override", "StandPunch" + (1 + swingIndex), playbackRateParam, duration, 0.1f * duration);
            else
                PlayCrossfade("Gesture, Override", "Slash" + (1 + swingIndex), playbackRateParam, duration, 0.1f * duration);
        }

        /// <summary>
        /// The write order must match OnDeserialize.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(useStand);
            writer.Write(punchDirection);
            writer.Write(lockedTarget);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            useStand = reader.ReadBoolean();
            punchDirection = reader.ReadVector3();
            lockedTarget = reader.ReadHurtBoxReference();
        }
    }
}
