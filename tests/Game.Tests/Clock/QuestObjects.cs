/*
 * Builds quest-related scene objects laid out the way their prefabs hold them: plain
 * interactables, quest NPCs, quest items, location triggers, repairable upgrade objects and reward
 * pickups. Most builders start from an InteractableObject with a MeshRenderer and no radial menu.
 * They then call Own, which points the new component's unset component references at its own
 * object and sets private quest fields by name. QuestNpc steps the engine by zero seconds before
 * it returns. The other builders return without stepping, so the caller decides when they run.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;

using static Game.Tests.ClockJobs.ClockTest;

namespace Game.Tests.ClockJobs
{
    /// <summary>Quest objects of the world as their prefabs hold them; each starts (and is seen) at the next frame.</summary>
    internal static class QuestObjects
    {
        public static InteractableObject Interactable(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<MeshRenderer>();
            InteractableObject io = go.AddComponent<InteractableObject>();
            io.requestedMenu = RadialMenuType.None;
            return io;
        }

        public static Quest_NPC QuestNpc(NPC npc)
        {
            GameObject go = npc.gameObject;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<InteractableObject>().requestedMenu = RadialMenuType.None;
            // The NPC starts with its quest marker hidden.
            Scenes.Wire(go.AddComponent<NPCUI>()).questMarker.SetActive(false);
            go.AddComponent<BehaviourTreeOwner>();
            go.AddComponent<Blackboard>();
            Quest_NPC quest = Own(go.AddComponent<Quest_NPC>());
            // This zero-length step lets the components added above run their start-up before the
            // Quest_NPC is returned.
            Engine.Step(0f);
            return quest;
        }

        public static Quest_Item Item(string name, Quest_Template quest)
        {
            InteractableObject io = Interactable(name);
            io.forceOff = true;
            io.gameObject.AddComponent<Quest_Item_Component>().m_Quest = quest;
            return io.gameObject.AddComponent<Quest_Item>();
        }

        public static Quest_Location Location(string name, Quest_Template quest, Vector3 at)
        {
            GameObject go = new GameObject(name + " Zone");
            go.transform.position = at;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            // The trigger starts disabled, so no trigger contact can happen until a test enables
            // the collider.
            box.enabled = false;
            return Own(go.AddComponent<Quest_Location>(), ("m_LocationName", name), ("m_Quest", quest));
        }

        public static Interactable_UpgradeObject Reparable(string name, Quest_Template quest)
        {
            InteractableObject io = Interactable(name);
            Interactable_UpgradeObject upgrade = Scenes.Wire(io.gameObject.AddComponent<Interactable_UpgradeObject>());
            upgrade.m_UpgradeObjName = name;
            upgrade.notifcationText = null;
            Own(io.gameObject.AddComponent<Quest_Reparable>(), ("m_Quest", quest));
            return upgrade;
        }

        public static InteractableObject RewardItem(string name, Quest_Template quest, ItemProfile weapon)
        {
            InteractableObject io = null;
            // Unlike the other builders, this one creates its objects inside Engine.Build, the
            // same way MenuPlayer does.
            Engine.Build(() =>
            {
                io = Interactable(name);
                io.gameObject.AddComponent<DiscoverItem>().thisItem = weapon;
                Own(io.gameObject.AddComponent<Quest_Reward_Item>(), ("m_Quest", quest));
            });
            return io;
        }
    }
}
