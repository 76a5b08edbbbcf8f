using System;
using System.Collections.Generic;
using Xunit;
using Hfsm = QUALEREX.Usefully.Experimental.StateMachine.HFSM;
using Easy = QUALEREX.Usefully.StateMachine.EasyStateMashine;

namespace QUALEREX.Usefully.Tests
{
    public class HfsmStateMachineTests
    {
        enum S { Idle, Run, Jump, Walk, Dash }
        enum T { Start, Stop, Hop, Land, Speed }

        readonly List<string> log = new List<string>();

        Hfsm.IState State(string name)
        {
            return new Hfsm.StateByFunction(() => log.Add(name + ".enter"), () => log.Add(name + ".exec"), () => log.Add(name + ".exit"));
        }

        [Fact]
        public void EntersTheEntryStateAndFollowsTransitsFromTheCurrentStateOnly()
        {
            var machine = new Hfsm.StateMachine<S, T>(S.Idle);
            machine.AddState(S.Idle, State("idle"));
            machine.AddState(S.Run, State("run"));
            machine.AddTransit(T.Start, S.Idle, S.Run);
            machine.AddTransit(T.Stop, S.Run, S.Idle);

            machine.Execute();
            Assert.False(machine.Transit(T.Stop));
            Assert.True(machine.Transit(T.Start));
            machine.Execute();
            Assert.False(machine.Transit(T.Start));

            Assert.Equal(new[] { "idle.enter", "idle.exit", "run.enter", "run.exec" }, log);
        }

        [Fact]
        public void HandsUnknownStatesAndTransitsDownToTheActiveChild()
        {
            var child = new Hfsm.StateMachine<S, T>(S.Walk);
            child.AddState(S.Walk, State("walk"));
            child.AddState(S.Dash, State("dash"));
            child.AddTransit(T.Speed, S.Walk, S.Dash);
            var machine = new Hfsm.StateMachine<S, T>(S.Idle);
            machine.AddState(S.Idle, State("idle"));
            machine.AddState(S.Run, State("run"));
            machine.AddSubStateMachine(S.Run, child);

            Assert.False(machine.ChangeState(S.Dash));
            Assert.True(machine.ChangeState(S.Run));
            Assert.True(machine.Transit(T.Speed));
            Assert.True(machine.ChangeState(S.Walk));
            Assert.False(machine.Transit(T.Hop));
            machine.Execute();

            Assert.Equal(new[] { "run.enter", "walk.enter", "walk.exit", "dash.enter", "dash.exit", "walk.enter", "run.exec", "walk.exec" }, log);
        }

        [Fact]
        public void LeavingAStateStopsItsChildMachine()
        {
            var child = new Hfsm.StateMachine<S, T>(S.Walk);
            child.AddState(S.Walk, State("walk"));
            var machine = new Hfsm.StateMachine<S, T>(S.Run);
            machine.AddState(S.Run, State("run"));
            machine.AddState(S.Idle, State("idle"));
            machine.AddSubStateMachine(S.Run, child);
            machine.AddTransit(T.Stop, S.Run, S.Idle);

            machine.Execute();
            Assert.Equal(new[] { "run.enter", "walk.enter", "walk.exec" }, log);

            log.Clear();
            Assert.True(machine.Transit(T.Stop));
            machine.Execute();
            Assert.Equal(new[] { "walk.exit", "run.exit", "idle.enter", "idle.exec" }, log);
            Assert.False(machine.ChangeState(S.Walk));
        }

        [Fact]
        public void RefusesDuplicatesUnknownStatesItselfAndAMissingEntry()
        {
            var machine = new Hfsm.StateMachine<S, T>(S.Idle);
            machine.AddState(S.Run, State("run"));
            machine.AddState(S.Jump, State("jump"));
            machine.AddTransit(T.Hop, S.Run, S.Jump);
            machine.AddSubStateMachine(S.Run, new Hfsm.StateMachine<S, T>(S.Walk));

            Assert.Throws<InvalidOperationException>(() => machine.AddState(S.Run, State("again")));
            Assert.Throws<InvalidOperationException>(() => machine.AddTransit(T.Hop, S.Run, S.Jump));
            Assert.Throws<InvalidOperationException>(() => machine.AddTransit(T.Land, S.Idle, S.Run));
            Assert.Throws<InvalidOperationException>(() => machine.AddTransit(T.Land, S.Run, S.Idle));
            Assert.Throws<InvalidOperationException>(() => machine.AddSubStateMachine(S.Run, new Hfsm.StateMachine<S, T>(S.Walk)));
            Assert.Throws<InvalidOperationException>(() => machine.AddSubStateMachine(S.Jump, machine));
            var error = Assert.Throws<InvalidOperationException>(() => machine.Execute());
            Assert.Equal("no set entry state!", error.Message);
        }
    }

    public class EasyStateMachineTests
    {
        readonly List<string> log = new List<string>();

        class Counting : Easy.State
        {
            readonly List<string> log;
            public Counting(List<string> log) { this.log = log; }
            public override void Enter() { log.Add("a.enter"); }
            public override void Update() { log.Add("a.update"); }
            public override void Exit() { log.Add("a.exit"); }
        }

        [Fact]
        public void ChangesBetweenStatesAddedInBothForms()
        {
            var machine = new Easy.StateMachine<string>();
            var changes = new List<string>();
            machine.OnChange.AddListener(changes.Add);
            machine.Add("a", new Counting(log));
            machine.Add("b", () => log.Add("b.enter"), () => log.Add("b.update"), () => log.Add("b.exit"));
            machine.Add("b", () => log.Add("other"), null, null);

            machine.Update();
            Assert.Null(machine.GetState());
            machine.Change("a");
            machine.Update();
            machine.Change("missing");
            machine.Change("b");
            machine.Update();

            Assert.Equal("b", machine.GetState());
            Assert.Equal(new[] { "a", "b" }, changes);
            Assert.Equal(new[] { "a.enter", "a.update", "a.exit", "b.enter", "b.update" }, log);
        }

        [Fact]
        public void ClearLeavesNoCurrentStateNorListener()
        {
            var machine = new Easy.StateMachine<string>();
            var changes = new List<string>();
            machine.OnChange.AddListener(changes.Add);
            machine.Add("a", new Counting(log));
            machine.Change("a");

            machine.Clear();
            machine.Update();
            machine.Change("a");
            machine.Add("a", new Counting(log));
            machine.Change("a");

            Assert.Equal(new[] { "a.enter", "a.exit", "a.enter" }, log);
            Assert.Equal(new[] { "a" }, changes);
        }
    }
}
