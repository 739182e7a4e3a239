/*
 * Helpers that build a body's parts during setup: blank prefabs kept out of the scene, a hit box
 * group on a model's named child, entity state machines, and an AI master for a body.
 * CreateBlankMasterPrefab builds on NewPrefab and registers the result with Content.
 * ClearEntityStateMachines removes every machine on the body, so calling it after the Add methods
 * would also remove the machines they added.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using System;
using UnityEngine;

namespace JJBAMod.Modules
{
    internal static class Prefabs
    {
        // An empty prefab (not in the scene).
        internal static GameObject NewPrefab(string name)
        {
            // The temporary object exists in the scene; InstantiateClone copies it into a prefab
            // with network registration turned off, and the temporary is destroyed at once so
            // nothing is left behind in the scene.
            GameObject temp = new GameObject(name);
            GameObject prefab = PrefabAPI.InstantiateClone(temp, name, false);
            UnityEngine.Object.DestroyImmediate(temp);
            return prefab;
        }

        internal static void SetupHitBoxGroup(GameObject model, string groupName, string childName)
        {
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            // A missing ChildLocator counts as a missing child: the error is logged and no group
            // is added.
            Transform child = childLocator ? childLocator.FindChild(childName) : null;
            if (!child)
            {
                Log.Error("no child " + childName + " on " + model.name + " for hit box group " + groupName);
                return;
            }
            HitBoxGroup group = model.AddComponent<HitBoxGroup>();
            group.groupName = groupName;
            // The group holds one HitBox, added to the named child itself, so the hit box takes
            // its volume from that child's transform.
            group.hitBoxes = new[] { child.gameObject.AddComponent<HitBox>() };
        }

        internal static void ClearEntityStateMachines(GameObject body)
        {
            // DestroyImmediate removes the machines now rather than at the end of the frame, so
            // later GetComponents calls during setup no longer see them.
            foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>())
                UnityEngine.Object.DestroyImmediate(machine);
        }

        internal static EntityStateMachine AddMainEntityStateMachine(GameObject body, string name, Type mainState, Type initialState)
        {
            EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
            machine.customName = name;
            // mainStateType is the state that SetNextStateToMain returns to; initialStateType is
            // the state the machine enters first.
            machine.mainStateType = new SerializableEntityStateType(mainState);
            machine.initialStateType = new SerializableEntityStateType(initialState);
            return machine;
        }

        internal static EntityStateMachine AddEntityStateMachine(GameObject body, string name)
        {
            // Creates a side machine that starts and rests in Idle, for skills that name it as
            // their activation machine.
            return AddMainEntityStateMachine(body, name, typeof(Idle), typeof(Idle));
        }

        // A master for the body with a BaseAI and no skill drivers.
        internal static GameObject CreateBlankMasterPrefab(GameObject body, string masterName)
        {
            GameObject master = NewPrefab(masterName);
            CharacterMaster characterMaster = master.AddComponent<CharacterMaster>();
            characterMaster.bodyPrefab = body;
            // Every master built here is on the monster team unless the caller changes teamIndex
            // afterwards.
            characterMaster.teamIndex = TeamIndex.Monster;
            master.AddComponent<BaseAI>();
            Content.AddMasterPrefab(master);
            return master;
        }
    }
}
