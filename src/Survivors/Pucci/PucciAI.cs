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
            GameObject master = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);
            BaseAI baseAI = master.GetComponent<BaseAI>();

            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;

            // Primary - close range
            AISkillDriver mainAttack = master.AddComponent<AISkillDriver>();
            mainAttack.customName                   = "Use Primary Swing";
            mainAttack.skillSlot                    = SkillSlot.Primary;
            mainAttack.requiredSkill                = null;
            mainAttack.requireSkillReady            = false;
            mainAttack.requireEquipmentReady        = false;
            mainAttack.minUserHealthFraction        = Mathf.NegativeInfinity;
            mainAttack.maxUserHealthFraction        = Mathf.Infinity;
            mainAttack.minTargetHealthFraction      = Mathf.NegativeInfinity;
            mainAttack.maxTargetHealthFraction      = Mathf.Infinity;
            mainAttack.minDistance                  = 0f;
            mainAttack.maxDistance                  = 8f;
            mainAttack.selectionRequiresTargetLoS   = false;
            mainAttack.selectionRequiresOnGround    = false;
            mainAttack.selectionRequiresAimTarget   = false;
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
            mainAttack.driverUpdateTimerOverride    = -1f;
            mainAttack.resetCurrentEnemyOnNextDriverSelection = false;
            mainAttack.noRepeat                     = false;
            mainAttack.nextHighPriorityOverride     = null;

            // Secondary - close range, needs aim confirmation
            AISkillDriver bombDash = master.AddComponent<AISkillDriver>();
            bombDash.customName = "Use Secondary First Bomb";
            bombDash.skillSlot = SkillSlot.Secondary;
            bombDash.requireSkillReady = true;
            bombDash.minDistance = 0f;
            bombDash.maxDistance = 8f;
            bombDash.selectionRequiresTargetLoS = false;
            bombDash.selectionRequiresOnGround = false;
            bombDash.selectionRequiresAimTarget = false;
            bombDash.maxTimesSelected = -1;
            bombDash.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            bombDash.activationRequiresTargetLoS = false;
            bombDash.activationRequiresAimTargetLoS = false;
            bombDash.activationRequiresAimConfirmation = true;
            bombDash.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            bombDash.moveInputScale = 1f;
            bombDash.aimType = AISkillDriver.AimType.AtMoveTarget;
            bombDash.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Utility - mid range, strafes the target
            AISkillDriver utilBombDash = master.AddComponent<AISkillDriver>();
            utilBombDash.customName = "Use Utility Bomb Dash";
            utilBombDash.skillSlot = SkillSlot.Utility;
            utilBombDash.requireSkillReady = true;
            utilBombDash.minDistance = 8f;
            utilBombDash.maxDistance = 20f;
            utilBombDash.selectionRequiresTargetLoS = true;
            utilBombDash.selectionRequiresOnGround = false;
            utilBombDash.selectionRequiresAimTarget = false;
            utilBombDash.maxTimesSelected = -1;
            utilBombDash.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            utilBombDash.activationRequiresTargetLoS = false;
            utilBombDash.activationRequiresAimTargetLoS = false;
            utilBombDash.activationRequiresAimConfirmation = false;
            utilBombDash.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            utilBombDash.moveInputScale = 1f;
            utilBombDash.aimType = AISkillDriver.AimType.AtMoveTarget;
            utilBombDash.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Special - up to mid range
            AISkillDriver specialAttack = master.AddComponent<AISkillDriver>();
            specialAttack.customName = "Use Special Sheer Heart Attack";
            specialAttack.skillSlot = SkillSlot.Special;
            specialAttack.requireSkillReady = true;
            specialAttack.minDistance = 0f;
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
            bodyDriver.skillSlot = SkillSlot.None;
            bodyDriver.requireSkillReady = false;
            bodyDriver.minDistance = 0f;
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
