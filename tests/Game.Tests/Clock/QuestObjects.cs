using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;

namespace Game.Tests.ClockJobs
{
    /// <summary>Quest objects of the world as their prefabs hold them; each starts (and is seen) at the next frame.</summary>
    internal static class QuestObjects
    {
        /// <summary>An interactable at the player's feet that opens no menu.</summary>
        public static InteractableObject Interactable(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<MeshRenderer>();
            InteractableObject io = go.AddComponent<InteractableObject>();
            io.requestedMenu = RadialMenuType.None;
            return io;
        }

        /// <summary>The agent's quest marker, dialogue blackboard and Quest_NPC.</summary>
        public static Quest_NPC QuestNpc(NPC npc)
        {
            GameObject go = npc.gameObject;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<InteractableObject>().requestedMenu = RadialMenuType.None;
            NPCUI ui = Scenes.Wire(go.AddComponent<NPCUI>());
            ui.questMarker.SetActive(false);
            go.AddComponent<BehaviourTreeOwner>();
            Quest_NPC quest = go.AddComponent<Quest_NPC>();
            Set(quest, "blackboard", go.AddComponent<Blackboard>());
            Set(quest, "npcui", ui);
            Engine.Step(0f);
            return quest;
        }

        /// <summary>A pick-up that a GatherItem task of the quest names by the object's name.</summary>
        public static Quest_Item Item(string name, Quest_Template quest)
        {
            InteractableObject io = Interactable(name);
            io.forceOff = true;
            io.gameObject.AddComponent<Quest_Item_Component>().m_Quest = quest;
            return io.gameObject.AddComponent<Quest_Item>();
        }

        /// <summary>A trigger zone (off until its ReachLocation task starts).</summary>
        public static Quest_Location Location(string name, Quest_Template quest, Vector3 at)
        {
            GameObject go = new GameObject(name + " Zone");
            go.transform.position = at;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.enabled = false;
            Quest_Location zone = go.AddComponent<Quest_Location>();
            Set(zone, "m_LocationName", name);
            Set(zone, "m_Quest", quest);
            Set(zone, "boxcollider", box);
            Set(zone, "meshrend", go.GetComponent<MeshRenderer>());
            return zone;
        }

        /// <summary>A broken structure that a Repair task names; upgrading it costs nothing here.</summary>
        public static Interactable_UpgradeObject Reparable(string name, Quest_Template quest)
        {
            InteractableObject io = Interactable(name);
            Interactable_UpgradeObject upgrade = Scenes.Wire(io.gameObject.AddComponent<Interactable_UpgradeObject>());
            upgrade.m_UpgradeObjName = name;
            upgrade.notifcationText = null;
            Quest_Reparable reparable = io.gameObject.AddComponent<Quest_Reparable>();
            Set(reparable, "m_Quest", quest);
            Set(reparable, "upgradeObjectComponent", upgrade);
            Set(reparable, "interactableObjectComponent", io);
            Set(reparable, "meshrend", io.GetComponent<MeshRenderer>());
            return upgrade;
        }

        /// <summary>A locked weapon on display that a quest reward item of its name unlocks.</summary>
        public static InteractableObject RewardItem(string name, Quest_Template quest, ItemProfile weapon)
        {
            InteractableObject io = null;
            Engine.Build(() =>
            {
                io = Interactable(name);
                io.gameObject.AddComponent<DiscoverItem>().thisItem = weapon;
                Quest_Reward_Item reward = io.gameObject.AddComponent<Quest_Reward_Item>();
                Set(reward, "m_Quest", quest);
                Set(reward, "m_DiscoverItem", io.GetComponent<DiscoverItem>());
                Set(reward, "m_InteractableObject", io);
                Set(reward, "m_MeshRenderer", io.GetComponent<MeshRenderer>());
            });
            return io;
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
