// Stand-in for Risk of Rain 2: entity states (the base states, a body's main, spawn and stun states), plain, for this mod's code to run.
using System;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Frozen, Death }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; set; }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        protected float fixedAge, age;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected CharacterBody characterBody => outer.GetComponent<CharacterBody>();
        protected CharacterMotor characterMotor => outer.GetComponent<CharacterMotor>();
        protected CharacterDirection characterDirection => outer.GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => outer.GetComponent<InputBankTest>();
        protected SkillLocator skillLocator => outer.GetComponent<SkillLocator>();
        protected HealthComponent healthComponent => outer.GetComponent<HealthComponent>();
        protected ModelLocator modelLocator => outer.GetComponent<ModelLocator>();
        protected TeamComponent teamComponent => outer.GetComponent<TeamComponent>();
        protected bool isAuthority => !characterBody || characterBody.hasEffectiveAuthority;

        public virtual void OnEnter() { }

        public virtual void OnExit() { }

        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        public virtual void Update() => age += Time.deltaTime;

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;

        public virtual void OnSerialize(NetworkWriter writer) { }

        public virtual void OnDeserialize(NetworkReader reader) { }

        protected T GetComponent<T>() where T : Component => outer.GetComponent<T>();

        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;

        protected Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.gameObject.GetComponentInChildren<Animator>() : null;
        }

        protected void PlayAnimation(string layerName, string animationStateName)
        {
            Animator animator = GetModelAnimator();
            if (animator)
                animator.Play(animationStateName, animator.GetLayerIndex(layerName));
        }

        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            Animator animator = GetModelAnimator();
            if (!animator)
                return;
            animator.SetFloat(playbackRateParam, duration > 0f ? 1f / duration : 1f);
            animator.Play(animationStateName, animator.GetLayerIndex(layerName));
        }

        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
            Animator animator = GetModelAnimator();
            if (!animator)
                return;
            animator.SetFloat(playbackRateParam, duration > 0f ? 1f / duration : 1f);
            animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat, attackSpeedStat = 1f, moveSpeedStat, critStat;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody body = characterBody;
            if (!body)
                return;
            damageStat = body.damage;
            attackSpeedStat = body.attackSpeed;
            moveSpeedStat = body.moveSpeed;
            critStat = body.crit;
        }

        protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);

        // Turns the body toward its aim.
        protected void StartAimMode(float duration = 2f, bool snap = false)
        {
            if (characterDirection && inputBank)
                characterDirection.forward = inputBank.aimDirection;
        }

        protected bool RollCrit() => characterBody && characterBody.RollCrit();

        protected TeamIndex GetTeam() => teamComponent ? teamComponent.teamIndex : TeamIndex.None;

        // Camera recoil: there is no player camera to kick in the stand-in.
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;
    }

    public class Idle : EntityState
    {
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    // Walks along the input's move vector, faces it, and uses the four skills whose buttons are down
    // (just pressed, for the skills that must be pressed).
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            InputBankTest input = inputBank;
            if (!input)
                return;
            if (characterMotor)
                characterMotor.moveDirection = input.moveVector;
            if (characterDirection && input.moveVector.sqrMagnitude > 0f)
                characterDirection.forward = input.moveVector;
            SkillLocator skills = skillLocator;
            if (!isAuthority || !skills)
                return;
            Use(skills.primary, input.skill1);
            Use(skills.secondary, input.skill2);
            Use(skills.utility, input.skill3);
            Use(skills.special, input.skill4);
        }

        static void Use(GenericSkill skill, InputBankTest.ButtonState button)
        {
            if (skill && skill.skillDef && (skill.skillDef.mustKeyPress ? button.justPressed : button.down))
                skill.ExecuteIfReady();
        }

        public override void OnExit()
        {
            if (characterMotor)
                characterMotor.moveDirection = Vector3.zero;
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    // The body's arrival: it stands a moment, then goes to its main state.
    public class SpawnTeleporterState : BaseState
    {
        const float duration = 0.5f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Frozen;
    }

    public class StunState : BaseState
    {
        public float stunDuration = 1f;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterMotor)
                characterMotor.moveDirection = Vector3.zero;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= stunDuration)
                outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Pain;
    }
}
