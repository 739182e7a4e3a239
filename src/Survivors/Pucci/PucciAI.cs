/*
 * Builds the AI master for the body prefab and adds five skill drivers in a fixed order: a close
 * primary, a close secondary that waits for aim confirmation, a mid-range utility that strafes, a
 * special that reaches out to mid range, and a movement-only chase. BaseAI checks its
 * AISkillDriver components in the order they were added and takes the first one whose conditions
 * pass, so the order of the AddComponent calls is the priority list. Every driver moves toward and
 * aims at the current enemy, and the chase driver comes last with no skill and no distance cap.
 */
using JJBAMod.Modules;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace JJBAMod.Survivors.Pucci
{
    public static class PucciAI
    {
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            // The code relies on the blank master already carrying a BaseAI, because the component
            // is used below without a null check.
            GameObject master = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);
            BaseAI baseAI = master.GetComponent<BaseAI>();

            // Aim follows the target after 0.1 s of smoothing, and its turning rate is capped at
            // 360, so the body turns quickly but not instantly.
            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;

            // Primary - close range
            AISkillDriver mainAttack = master.AddComponent<AISkillDriver>();
            mainAttack.customName                   = "Use Primary Swing";
            mainAttack.skillSlot                    = SkillSlot.Primary;
            // With no required skill and requireSkillReady false, this driver is chosen in range
            // even while the primary is on cooldown.
            mainAttack.requiredSkill                = null;
            mainAttack.requireSkillReady            = false;
            mainAttack.requireEquipmentReady        = false;
            // Infinite bounds on both health fractions mean neither the user's health nor the
            // target's health ever filters this driver out.
            mainAttack.minUserHealthFraction        = Mathf.NegativeInfinity;
            mainAttack.maxUserHealthFraction        = Mathf.Infinity;
            mainAttack.minTargetHealthFraction      = Mathf.NegativeInfinity;
            mainAttack.maxTargetHealthFraction      = Mathf.Infinity;
            // The driver is chosen when the enemy is 0 to 8 units away. At 9 units, selection
            // passes to later drivers.
            mainAttack.minDistance                  = 0f;
            mainAttack.maxDistance                  = 8f;
            mainAttack.selectionRequiresTargetLoS   = false;
            mainAttack.selectionRequiresOnGround    = false;
            mainAttack.selectionRequiresAimTarget   = false;
            // A value of -1 puts no cap on how many times the driver can be picked.
            mainAttack.maxTimesSelected             = -1;
            mainAttack.moveTargetType               = AISkillDriver.TargetType.CurrentEnemy;
            mainAttack.activationRequiresTargetLoS     = false;
            mainAttack.activationRequiresAimTargetLoS  = false;
            mainAttack.activationRequiresAimConfirmation = false;
            mainAttack.movementType                 = AISkillDriver.MovementType.ChaseMoveTarget;
            mainAttack.moveInputScale               = 1f;
            mainAttack.aimType                      = AISkillDriver.AimType.AtMoveTarget;
            mainAttack.ignoreNodeGraph              = false;
            mainAttack.shouldSprint                 = false;
            mainAttack.shouldFireEquipment          = false;
            mainAttack.buttonPressType              = AISkillDriver.ButtonPressType.Hold;
            // A value of -1 leaves the time to the next driver re-evaluation to BaseAI's own
            // timer.
            mainAttack.driverUpdateTimerOverride    = -1f;
            mainAttack.resetCurrentEnemyOnNextDriverSelection = false;
            mainAttack.noRepeat                     = false;
            mainAttack.nextHighPriorityOverride     = null;

            // Secondary - close range, needs aim confirmation
            AISkillDriver secondaryAttack = master.AddComponent<AISkillDriver>();
            secondaryAttack.customName = "Use Secondary First Bomb";
            secondaryAttack.skillSlot = SkillSlot.Secondary;
            // Unlike the primary, this driver waits for the skill to be ready, so while it is on
            // cooldown the driver is skipped and a later one is tried.
            secondaryAttack.requireSkillReady = true;
            secondaryAttack.minDistance = 0f;
            secondaryAttack.maxDistance = 8f;
            secondaryAttack.selectionRequiresTargetLoS = false;
            secondaryAttack.selectionRequiresOnGround = false;
            secondaryAttack.selectionRequiresAimTarget = false;
            secondaryAttack.maxTimesSelected = -1;
            secondaryAttack.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            secondaryAttack.activationRequiresTargetLoS = false;
            secondaryAttack.activationRequiresAimTargetLoS = false;
            // Aim confirmation must hold before the button is pressed, so the body keeps chasing
            // until it faces the enemy.
            secondaryAttack.activationRequiresAimConfirmation = true;
            secondaryAttack.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            secondaryAttack.moveInputScale = 1f;
            secondaryAttack.aimType = AISkillDriver.AimType.AtMoveTarget;
            secondaryAttack.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Utility - mid range, strafes the target
            AISkillDriver utilityDash = master.AddComponent<AISkillDriver>();
            utilityDash.customName = "Use Utility Bomb Dash";
            utilityDash.skillSlot = SkillSlot.Utility;
            utilityDash.requireSkillReady = true;
            // The driver covers 8 to 20 units, starting where the close drivers stop. For example,
            // a target at 12 units with line of sight falls here.
            utilityDash.minDistance = 8f;
            utilityDash.maxDistance = 20f;
            // This is the only driver that asks for line of sight at selection, so a mid-range
            // target out of sight passes on to the special.
            utilityDash.selectionRequiresTargetLoS = true;
            utilityDash.selectionRequiresOnGround = false;
            utilityDash.selectionRequiresAimTarget = false;
            utilityDash.maxTimesSelected = -1;
            utilityDash.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            utilityDash.activationRequiresTargetLoS = false;
            utilityDash.activationRequiresAimTargetLoS = false;
            utilityDash.activationRequiresAimConfirmation = false;
            // Strafing circles the enemy instead of closing in, which keeps the body inside the
            // dash's range band.
            utilityDash.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            utilityDash.moveInputScale = 1f;
            utilityDash.aimType = AISkillDriver.AimType.AtMoveTarget;
            utilityDash.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Special - up to mid range
            AISkillDriver specialAttack = master.AddComponent<AISkillDriver>();
            specialAttack.customName = "Use Special Sheer Heart Attack";
            specialAttack.skillSlot = SkillSlot.Special;
            specialAttack.requireSkillReady = true;
            specialAttack.minDistance = 0f;
            // The range overlaps both the close and mid bands. Because this driver comes after
            // them, it is used when they were not picked, for example at 15 units while the
            // utility is on cooldown.
            specialAttack.maxDistance = 20f;
            specialAttack.selectionRequiresTargetLoS = false;
            specialAttack.selectionRequiresOnGround = false;
            specialAttack.selectionRequiresAimTarget = false;
            specialAttack.maxTimesSelected = -1;
            specialAttack.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            specialAttack.activationRequiresTargetLoS = false;
            specialAttack.activationRequiresAimTargetLoS = false;
            specialAttack.activationRequiresAimConfirmation = false;
            specialAttack.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            specialAttack.moveInputScale = 1f;
            specialAttack.aimType = AISkillDriver.AimType.AtMoveTarget;
            specialAttack.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Fallback movement driver - always chases the current enemy if no skill driver fires
            AISkillDriver bodyDriver = master.AddComponent<AISkillDriver>();
            bodyDriver.customName = "Chase";
            // SkillSlot.None presses no skill, so this driver only steers.
            bodyDriver.skillSlot = SkillSlot.None;
            bodyDriver.requireSkillReady = false;
            bodyDriver.minDistance = 0f;
            // An infinite max distance lets this last entry match at any range.
            bodyDriver.maxDistance = Mathf.Infinity;
            bodyDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            bodyDriver.activationRequiresTargetLoS = false;
            bodyDriver.activationRequiresAimTargetLoS = false;
            bodyDriver.activationRequiresAimConfirmation = false;
            bodyDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            bodyDriver.moveInputScale = 1f;
            bodyDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            bodyDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
        }
    }
}
