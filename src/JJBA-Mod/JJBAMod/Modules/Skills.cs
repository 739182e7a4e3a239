/*
 * Builds a body's skill slots and the skill definitions that fill them. Each slot is a
 * GenericSkill with a fresh, empty SkillFamily registered with Content. The four main slots are
 * also wired into the body's SkillLocator, so AddPrimarySkills through AddSpecialSkills work only
 * after the matching slot has been created. Skill definitions are built from a SkillDefInfo,
 * registered with Content and appended to a family as variants in the order they are added.
 * SkillDefInfo holds the defaults, so a caller sets only the fields that differ.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;

namespace JJBAMod.Modules
{
    internal static class Skills
    {
        internal static void ClearGenericSkills(GameObject body)
        {
            // Every slot on the body is removed, but the SkillLocator's fields are not reset here;
            // the slot creation methods assign them again.
            foreach (GenericSkill skill in body.GetComponents<GenericSkill>())
                UnityEngine.Object.DestroyImmediate(skill);
        }

        // A new skill slot in the SkillLocator's primary..special.
        internal static GenericSkill CreateGenericSkillWithSkillFamily(GameObject body, SkillSlot slot, bool hidden)
        {
            // For Primary through Special, a body without a SkillLocator makes the assignment
            // below throw.
            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            // The slot's enum name, such as "Primary", is used as both the family name and the
            // skill name; for a body named "MyBody" the family becomes "MyBodyPrimaryFamily".
            GenericSkill skill = CreateGenericSkillWithSkillFamily(body, slot.ToString(), slot.ToString(), hidden);
            // Any other slot value, such as SkillSlot.None, still gets a slot and a family but is
            // left out of the SkillLocator.
            switch (slot)
            {
                case SkillSlot.Primary: skillLocator.primary = skill; break;
                case SkillSlot.Secondary: skillLocator.secondary = skill; break;
                case SkillSlot.Utility: skillLocator.utility = skill; break;
                case SkillSlot.Special: skillLocator.special = skill; break;
            }
            return skill;
        }

        // A skill slot of its own, outside the SkillLocator's four.
        internal static GenericSkill CreateGenericSkillWithSkillFamily(GameObject body, string familyName, string genericSkillName, bool hidden)
        {
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            // The parts are joined with no separator: body "MyBody" with familyName "StandSpecial"
            // gives "MyBodyStandSpecialFamily".
            family.name = body.name + familyName + "Family";
            // The family starts with no variants; AddSkillToFamily grows the array one entry at a
            // time.
            family.variants = new SkillFamily.Variant[0];
            Content.AddSkillFamily(family);

            GenericSkill skill = body.AddComponent<GenericSkill>();
            skill.skillName = genericSkillName;
            skill.hideInCharacterSelect = hidden;
            // The family is stored in the slot's backing field; AddSkills and ExtraSkills read it
            // back through the skillFamily property.
            skill._skillFamily = family;
            return skill;
        }

        internal static void AddSkillToFamily(SkillFamily family, SkillDef skillDef)
        {
            // The array grows by one on each call, so adding n skills copies it n times. The new
            // skill always becomes the last variant, which keeps the variants in the order they
            // were added.
            Array.Resize(ref family.variants, family.variants.Length + 1);
            // Only skillDef is set; the variant's other fields keep their default values.
            family.variants[family.variants.Length - 1] = new SkillFamily.Variant { skillDef = skillDef };
        }

        /// <summary>
        /// Each helper looks up its slot on the SkillLocator, so that slot must already exist
        /// through CreateGenericSkillWithSkillFamily; a null slot throws inside AddSkills.
        /// </summary>
        internal static void AddPrimarySkills(GameObject body, params SkillDef[] skillDefs) => AddSkills(body.GetComponent<SkillLocator>().primary, skillDefs);
        internal static void AddSecondarySkills(GameObject body, params SkillDef[] skillDefs) => AddSkills(body.GetComponent<SkillLocator>().secondary, skillDefs);
        internal static void AddUtilitySkills(GameObject body, params SkillDef[] skillDefs) => AddSkills(body.GetComponent<SkillLocator>().utility, skillDefs);
        internal static void AddSpecialSkills(GameObject body, params SkillDef[] skillDefs) => AddSkills(body.GetComponent<SkillLocator>().special, skillDefs);

        private static void AddSkills(GenericSkill slot, SkillDef[] skillDefs)
        {
            foreach (SkillDef skillDef in skillDefs)
                AddSkillToFamily(slot.skillFamily, skillDef);
        }

        /// <summary>
        /// Creates a plain SkillDef; the generic form below lets a subclass such as StandSkillDef
        /// get the same fields.
        /// </summary>
        internal static SkillDef CreateSkillDef(SkillDefInfo info) => CreateSkillDef<SkillDef>(info);

        internal static T CreateSkillDef<T>(SkillDefInfo info) where T : SkillDef
        {
            // Every field is copied from info and the def is then registered with Content. Fields
            // that belong only to a subclass, such as StandSkillDef.standCost, are left for the
            // caller to set on the returned object.
            T skillDef = ScriptableObject.CreateInstance<T>();
            // The asset name and skillName both take info.skillName.
            skillDef.name = info.skillName;
            skillDef.skillName = info.skillName;
            skillDef.skillNameToken = info.skillNameToken;
            skillDef.skillDescriptionToken = info.skillDescriptionToken;
            skillDef.keywordTokens = info.keywordTokens;
            skillDef.icon = info.skillIcon;
            skillDef.activationState = info.activationState;
            skillDef.activationStateMachineName = info.activationStateMachineName;
            skillDef.interruptPriority = info.interruptPriority;
            skillDef.baseRechargeInterval = info.baseRechargeInterval;
            skillDef.baseMaxStock = info.baseMaxStock;
            skillDef.rechargeStock = info.rechargeStock;
            skillDef.requiredStock = info.requiredStock;
            skillDef.stockToConsume = info.stockToConsume;
            skillDef.fullRestockOnAssign = info.fullRestockOnAssign;
            skillDef.mustKeyPress = info.mustKeyPress;
            skillDef.isCombatSkill = info.isCombatSkill;
            skillDef.cancelSprintingOnActivation = info.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = info.forceSprintDuringState;
            Content.AddSkillDef(skillDef);
            return skillDef;
        }
    }

    /// <summary>
    /// Holds the settings that CreateSkillDef copies onto a new SkillDef. The initializers make a
    /// default skill with one charge that restocks one at a time, requires and spends one stock,
    /// cancels sprinting and counts as a combat skill.
    /// </summary>
    internal class SkillDefInfo
    {
        public string skillName, skillNameToken, skillDescriptionToken;
        /// <summary>
        /// The default is an empty array rather than null, so a skill with no keywords still gets a
        /// non-null keywordTokens.
        /// </summary>
        public string[] keywordTokens = new string[0];
        public Sprite skillIcon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public float baseRechargeInterval;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public bool fullRestockOnAssign = true, mustKeyPress, isCombatSkill = true, cancelSprintingOnActivation = true, forceSprintDuringState;

        /// <summary>
        /// Leaves every field at its initializer, for callers that fill in the rest with an object
        /// initializer.
        /// </summary>
        public SkillDefInfo() { }

        // A skill usable at will (a primary): nothing to recharge, no stock spent.
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon,
            SerializableEntityStateType activationState, string activationStateMachineName)
        {
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;
            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;
            // Only the stock needs change from the defaults here; baseRechargeInterval is already
            // zero.
            requiredStock = 0;
            stockToConsume = 0;
        }
    }
}
