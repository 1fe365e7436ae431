/*
 * Runs a small hierarchical state machine on HSMQueue and checks entry order, signals handled by
 * an ancestor state, and transitions across branches. It also checks unhandled and unknown
 * signals, thread-safe queueing, and one-at-a-time handling per machine. DemoMachine nests B in A
 * and C in B, with D as a second child of A, and starts in C; its handlers record enters and exits
 * in Trace. The first test uses the shared HSMQueue.Instance, while the others build private
 * queues through the non-public constructor so nothing else feeds them. Each test that starts a
 * queue also stops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Pelmemex.Core.Utilities;
using Xunit;

namespace Pelmemex.Tests.CoreUtilities
{
    public class CoreUtilitiesStateMachineTests
    {
        public CoreUtilitiesStateMachineTests() => CoreUtilitiesTestEnvironment.Init();

        class DemoMachine : HierarchicalStateMachine
        {
            public readonly HSMSignal GO = new HSMSignal("GO");
            public readonly HSMSignal PING = new HSMSignal("PING");
            public readonly HSMSignal BACK = new HSMSignal("BACK");
            public readonly HSMSignal SLOW = new HSMSignal("SLOW");
            public int Busy, MostBusy;
            public readonly List<string> Trace = new List<string>();
            public HSMState A, B, C, D;

            /// <summary>
            /// Returning false leaves the event unconsumed; only ENTER and EXIT signals are
            /// recorded, under a lock because the queue calls handlers from its own thread.
            /// </summary>
            HSMEventHandler Record(string name) => e =>
            {
                if (e.Siqnal == SIGNAL_ENTER_STATE || e.Siqnal == SIGNAL_EXIT_STATE)
                    lock (Trace) Trace.Add((e.Siqnal == SIGNAL_ENTER_STATE ? "enter " : "exit ") + name);
                return false;
            };

            protected override void CreateStates()
            {
                A = CreateState("A", Record("A"));
                B = CreateState("B", Record("B"), A);
                C = CreateState("C", Record("C"), B);
                D = CreateState("D", Record("D"), A);
            }

            protected override void RegisterSignals()
            {
                // PING and SLOW are registered on A, so while the machine is in C they are handled
                // by the ancestor.
                A.RegisterSiqnal(PING).Run(e => { lock (Trace) Trace.Add("ping at A"); });
                A.RegisterSiqnal(SLOW).Run(e =>
                {
                    // Busy counts handlers running at once and MostBusy keeps its peak; two SLOW
                    // events handled together would push the peak to 2.
                    MostBusy = Math.Max(MostBusy, Interlocked.Increment(ref Busy));
                    Thread.Sleep(400);
                    Interlocked.Decrement(ref Busy);
                });
            }

            protected override void RegisterTransitions()
            {
                // Only C registers transitions, and the test expects BACK to go unhandled once the
                // machine is in D.
                C.RunTransition(GO, D);
                C.RunTransition(BACK, B);
            }

            /// <summary>
            /// Starting in C enters A, B and C in that order.
            /// </summary>
            protected override HSMState StartStateMachine() => C;
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms, about five seconds, then asserts, so a timeout fails
            // with the condition still false.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void SignalsDriveNestedStatesThroughTheQueue()
        {
            var machine = new DemoMachine();
            var changes = new List<Tuple<HSMState, HSMState>>();
            var unhandled = new List<string>();
            machine.OnChangedState += (prev, curr) => { lock (changes) changes.Add(Tuple.Create(prev, curr)); };
            machine.UnhandledEvent += (s, e) => unhandled.Add(e.Signal.Name);

            var queue = HSMQueue.Instance;
            queue.QuerySpeedSeconds = 0;
            queue.RegisterHSM(machine);
            queue.Start();
            try
            {
                Assert.Equal(new[] { "enter A", "enter B", "enter C" }, machine.Trace);
                // The first change reports no previous state.
                Assert.Null(changes[0].Item1);
                Assert.Same(machine.C, machine.CurrentState);

                queue.QueueEvent(machine.PING);
                WaitFor(() => machine.Trace.Contains("ping at A"));

                queue.QueueEvent(machine.GO);
                // Seven entries: three enters, the ping, then three entries from the transition.
                WaitFor(() => machine.CurrentState == machine.D && machine.Trace.Count == 7);
                // A, the ancestor shared by C and D, is neither exited nor re-entered.
                Assert.Equal(new[] { "exit B", "exit C", "enter D" }, machine.Trace.GetRange(4, 3));
                Assert.Equal(Tuple.Create(machine.C, machine.D), changes[1]);

                // BACK is known to the machine but not to A.D: reported and logged
                queue.QueueEvent(machine.BACK);
                WaitFor(() => unhandled.Contains("BACK"));
                var log = Path.Combine(PelmemexDirectories.InstrumentLogs, "InstrumentLog" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                WaitFor(() => CoreUtilitiesTestEnvironment.ReadShared(log).Contains("A.D doesn't handle the signal BACK"));

                // A signal that no registered machine knows is refused at once by QueueEvent with
                // an informational ErrorCodeException naming it.
                var ex = Assert.Throws<ErrorCodeException>(() => queue.QueueEvent(new HSMSignal("NOBODY")));
                Assert.Equal(ErrorCodeCategory.INFORMATIONAL, ex.Category);
                Assert.Contains("NOBODY", ex.Details);
            }
            finally { queue.Stop(); }
        }

        // Events queued from several threads at once are all kept, none lost and none throwing.
        [Fact]
        public void EventsQueuedFromSeveralThreadsAreAllKept()
        {
            var machine = new DemoMachine();
            var queue = (HSMQueue)Activator.CreateInstance(typeof(HSMQueue), true);
            queue.QuerySpeedSeconds = 0;
            queue.RegisterHSM(machine);
            queue.Start();
            // Stopping right after starting leaves nothing to take events off the queue, and the
            // pause gives the stopped queue time to settle, so every event stays queued for the
            // count.
            queue.Stop();
            Thread.Sleep(300);

            var errors = new List<Exception>();
            var threads = new List<Thread>();
            for (int t = 0; t < 8; t++)
                threads.Add(new Thread(() =>
                {
                    try { for (int i = 0; i < 20000; i++) queue.QueueEvent(machine.PING); }
                    catch (Exception ex) { lock (errors) errors.Add(ex); }
                }));
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());

            Assert.Empty(errors);
            object events = typeof(HSMQueue).GetField("queue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(queue);
            // 8 threads times 20000 events give 160000 entries, read through reflection from the
            // private queue field.
            Assert.Equal(8 * 20000, (int)events.GetType().GetProperty("Count").GetValue(events));
        }

        // One machine handles one event at a time, even when the next event is taken off the
        // queue while the previous one is still being handled.
        [Fact]
        public void OneMachineHandlesItsEventsOneAtATime()
        {
            var machine = new DemoMachine();
            var queue = (HSMQueue)Activator.CreateInstance(typeof(HSMQueue), true);
            queue.QuerySpeedSeconds = 0;
            queue.RegisterHSM(machine);
            queue.Start();
            try
            {
                queue.QueueEvent(machine.SLOW);
                queue.QueueEvent(machine.SLOW);
                WaitFor(() => machine.MostBusy > 0);
                // Two SLOW handlers of 400 ms each finish within this wait even when run one after
                // the other.
                Thread.Sleep(1000);
                // A peak of 1 means the second SLOW started only after the first had ended.
                Assert.Equal(1, machine.MostBusy);
            }
            finally { queue.Stop(); }
        }
    }
}
