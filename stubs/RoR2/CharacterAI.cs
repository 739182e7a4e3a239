// Stand-in for Risk of Rain 2: the AI's target and its skill drivers, plain, for this mod's code to run.
using UnityEngine;

namespace RoR2.CharacterAI;

// On a master beside its skill drivers: keeps a target, does not drive the body.
public class BaseAI : MonoBehaviour
{
    public class Target
    {
        public GameObject gameObject;

        public void Reset() => gameObject = null;
    }

    public float aimVectorDampTime, aimVectorMaxSpeed;
    public Target currentEnemy = new();

    void Awake() => currentEnemy = new();

    public void ForceAcquireNearestEnemyIfNoCurrentEnemy()
    {
        HealthComponent health = currentEnemy.gameObject ? currentEnemy.gameObject.GetComponent<HealthComponent>() : null;
        CharacterMaster master = GetComponent<CharacterMaster>();
        CharacterBody self = master ? master.GetBody() : null;
        if (health && health.alive || !self)
            return;
        float best = float.PositiveInfinity;
        currentEnemy.Reset();
        foreach (CharacterBody body in FindObjectsOfType<CharacterBody>())
        {
            float distance = (body.transform.position - self.transform.position).sqrMagnitude;
            if (body.healthComponent && body.healthComponent.alive && body.teamComponent && body.teamComponent.teamIndex != master.teamIndex
                && distance < best)
            {
                best = distance;
                currentEnemy.gameObject = body.gameObject;
            }
        }
    }
}

/// <summary>
/// Only data in this stub: nothing reads these settings. In the game, BaseAI picks a driver by them
/// and presses its skill.
/// </summary>
public class AISkillDriver : MonoBehaviour
{
    public enum TargetType { CurrentEnemy }
    public enum MovementType { ChaseMoveTarget, StrafeMovetarget }
    public enum AimType { AtMoveTarget }
    public enum ButtonPressType { Hold }

    public string customName;
    public SkillSlot skillSlot;
    public Skills.SkillDef requiredSkill;
    public bool requireSkillReady, requireEquipmentReady, selectionRequiresTargetLoS, selectionRequiresOnGround, selectionRequiresAimTarget,
        activationRequiresTargetLoS, activationRequiresAimTargetLoS, activationRequiresAimConfirmation, ignoreNodeGraph, shouldSprint,
        shouldFireEquipment, resetCurrentEnemyOnNextDriverSelection, noRepeat;
    public float minUserHealthFraction, maxUserHealthFraction, minTargetHealthFraction, maxTargetHealthFraction, minDistance, maxDistance,
        moveInputScale, driverUpdateTimerOverride;
    public int maxTimesSelected;
    public TargetType moveTargetType;
    public MovementType movementType;
    public AimType aimType;
    public ButtonPressType buttonPressType;
    public AISkillDriver nextHighPriorityOverride;
}
