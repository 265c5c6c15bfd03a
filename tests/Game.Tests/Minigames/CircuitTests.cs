/*
 * Builds small logic circuits from CircuitNode components and checks their state as signals
 * change. Wire sets a node's single output, and the gates read the nodes listed in their _inputs.
 * The assertions right after SetSignal show that sources, gates and mechanisms update in the same
 * call, while WaitNode and KillCounter only act as simulated time runs.
 */
using GarneZo.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Logic circuits: sources, gates, counter, wait node, kill counter (J22).</summary>
    public class CircuitTests : MinigameTest
    {
        private static T Node<T>(string name) where T : CircuitNode
        {
            return new GameObject(name).AddComponent<T>();
        }

        private static void Wire(CircuitNode from, CircuitNode to)
        {
            // This replaces the node's outputs with a list that holds only the target.
            With(from, "_outputs", new System.Collections.Generic.List<CircuitNode> { to });
        }

        [Fact]
        public void TwoLeversThroughAnAndGateOpenTheDoorAndItsAnimator()
        {
            SignalSource left = Node<SignalSource>("Left lever"), right = Node<SignalSource>("Right lever");
            LogicGates gate = Node<LogicGates>("AND");
            // The gate's inputs are listed here, and each lever is also wired to the gate as an
            // output.
            gate._inputs.AddRange(new CircuitNode[] { left, right });
            Wire(left, gate);
            Wire(right, gate);
            SimpleMechanism door = Node<SimpleMechanism>("Door");
            Wire(gate, door);
            AnimatorNodeHelper helper = door.gameObject.AddComponent<AnimatorNodeHelper>();
            helper.animator = door.gameObject.AddComponent<Animator>();
            helper.OnActivate = new AnimationParameters { triggers = new[] { "Open" } };
            helper.OnActivate.bools.Add("IsOpen", true);
            helper.OnDeactivate = new AnimationParameters();
            helper.OnDeactivate.bools.Add("IsOpen", false);
            // The door's events drive the animator helper, which sets the IsOpen bool.
            door.OnActivate.AddListener(() => helper.TriggerAnimations(true));
            door.OnDeactivate.AddListener(() => helper.TriggerAnimations(false));

            left.SetSignal(true);
            // With only one lever on, the AND gate keeps the door shut.
            Assert.False(door.state);
            Assert.False(helper.animator.GetBool("IsOpen"));
            right.SetSignal(true);
            Assert.True(door.state);
            Assert.True(helper.animator.GetBool("IsOpen"));
            left.SetSignal(false);
            Assert.False(door.state);
            Assert.False(helper.animator.GetBool("IsOpen"));
        }

        [Fact]
        public void EachGateTypeFollowsItsTruthTable()
        {
            SignalSource a = Node<SignalSource>("A"), b = Node<SignalSource>("B");
            LogicGates gate = Node<LogicGates>("Gate");
            gate._inputs.AddRange(new CircuitNode[] { a, b });
            // Each string is one gate type, in enum order from 0, with one character per input
            // pair in the order 00, 01, 10, 11; for example, "0001" is high only when both inputs
            // are high.
            string[] expected = { "0001", "0111", "0110", "1110", "1000", "1001", "1100" };
            for (int t = 0; t < expected.Length; t++)
            {
                gate.type = (LogicType)t;
                string row = "";
                foreach ((bool x, bool y) in new[] { (false, false), (false, true), (true, false), (true, true) })
                {
                    a.SetSignal(x);
                    b.SetSignal(y);
                    row += gate.state ? "1" : "0";
                }
                // The type name is appended to both sides, so a failing row shows which gate it
                // came from.
                Assert.Equal(expected[t] + " " + (LogicType)t, row + " " + (LogicType)t);
            }
        }

        [Fact]
        public void CounterWaitAndKillCounterSignalWhenTheirConditionIsMet()
        {
            CounterSignal counter = Node<CounterSignal>("Three plates");
            counter.requirement = 3;
            WaitNode wait = Node<WaitNode>("Delay");
            wait.waitTime = 2f;
            // The counter's output feeds a wait node that holds for 2 s.
            Wire(counter, wait);
            int opened = 0;
            wait.OnActivate.AddListener(() => opened++);
            counter.SetSignal(true);
            counter.SetSignal(true);
            counter.SetSignal(true);
            // Three true signals meet the requirement of 3.
            Assert.True(counter.state);
            Engine.Run(1.5f);
            Assert.Equal(0, opened);
            Engine.Run(1f);
            // The wait node fires only after 2 s: none at 1.5 s, one at 2.5 s.
            Assert.Equal(1, opened);

            KillCounter kills = Node<KillCounter>("Arena");
            Health wolf = new GameObject("Wolf").AddComponent<Health>(), bear = new GameObject("Bear").AddComponent<Health>();
            wolf.maxHP = bear.maxHP = 10;
            wolf.HP = bear.HP = 10;
            kills.killables.Add(wolf);
            kills.killables.Add(bear);
            int cleared = 0;
            kills.OnActivate.AddListener(() => cleared++);
            kills.SetSignal(true);
            // A deactivated killable counts as gone; with the bear still active, nothing fires.
            wolf.gameObject.SetActive(false);
            Engine.Run(2.5f);
            Assert.Equal(0, cleared);
            bear.gameObject.SetActive(false);
            Engine.Run(1.5f);
            Assert.Equal(1, cleared);
            Engine.Run(3f);
            // The kill counter fires once for the cleared arena, and it does not fire again as
            // more time runs.
            Assert.Equal(1, cleared);
        }
    }
}
