/*
 * Runs phone conversations without the game window. A Sim and a CommSystem built without its
 * constructor are wired together by reflection, and CommConversation.commSystem is pointed at that
 * CommSystem. Each test creates a conversation, attaches the private handler the game code would
 * use, and sets State directly. Bare, Set and Run build objects without constructors and reach
 * private members. Call fills macros from name/value pairs, and Spawn registers a spawn track with
 * one section in the Sim's track lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Common.Helpers;
using Common.Wrappers;
using RenviRen;
using RenviRen.Comm;
using RenviRen.GamePlay;
using RenviRen.Simulation;
using RenviRen.TimeTable;
using RenviRen.UI;
using RenviRen.Vehicles;
using Xunit;
using Kind = RenviRen.Comm.CommConversation.ConversationType;

namespace Tests
{
    /// <summary>
    /// Each call is answered through its conversation's own steps (a reply button sets State) and
    /// must reach the handler its caller hangs on it, as in the running simulation.
    /// </summary>
    public class PhoneTests
    {
        /// <summary>
        /// Covers private and public instance members, so fields such as simulation and handlers
        /// such as c_OnResult are reachable whatever their access.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// xUnit builds a new class instance for each fact, so every test starts with its own Sim,
        /// empty track lists and empty endpoints.
        /// </summary>
        readonly Sim sim = new Sim(null, null, null, new DateTime(1965, 7, 14, 12, 0, 16), new LocalizationAgent("<x/>", "en"));
        readonly CommSystem comm = Bare<CommSystem>();

        /// <summary>
        /// Sets only the CommSystem fields the tests use. CommConversation.commSystem is static and
        /// shared, so each new instance repoints it at its own CommSystem.
        /// </summary>
        public PhoneTests()
        {
            Set(comm, "simulation", sim);
            Set(comm, "endpoints", new Hashtable());
            Set(comm, "outgoing", new Queue<CommConversation>());
            CommConversation.commSystem = comm;
            sim.soundManager = new SoundManager(IntPtr.Zero);
            sim.ThisBox = "Lodelo";
            sim.tracks = new List<Track>();
            sim.trackHashed = new Hashtable();
        }

        /// <summary>
        /// GetUninitializedObject runs no constructor or field initializer, so every field starts
        /// null or zero until set. SuppressFinalize keeps the finalizer from ever running on the
        /// half-built object.
        /// </summary>
        static T Bare<T>()
        {
            object o = FormatterServices.GetUninitializedObject(typeof(T));
            GC.SuppressFinalize(o);
            return (T)o;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field ends in
        /// NullReferenceException rather than a clear message.
        /// </summary>
        static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, Any).SetValue(o, value);
        }

        /// <summary>
        /// GetMethod with only a name throws AmbiguousMatchException on an overloaded method. args
        /// must match the parameters in count and order.
        /// </summary>
        static object Run(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, Any).Invoke(o, args);
        }

        CommConversation Call(Kind kind, params string[] macros)
        {
            var call = new CommConversation(kind, "x", "x", sim) { macros = new Dictionary<string, string>() };
            // Macros are read in pairs, name then value: ("A", "B") adds the entry A → B. An odd
            // count throws IndexOutOfRangeException at the last name.
            for (int i = 0; i < macros.Length; i += 2)
                call.macros.Add(macros[i], macros[i + 1]);
            return call;
        }

        /// <summary>
        /// Hooks the section on the side the direction names: Right goes to sectionRight, anything
        /// else to sectionLeft. The track is registered under its name in both lists, and
        /// Hashtable.Add throws on a repeated name.
        /// </summary>
        Track Spawn(string name, RenviRen.Direction way, Section.Type type)
        {
            var t = new Track(Point.Empty, Track.Type.SpawnPoint, 500, 100, null, null, name, null, null, way, "", "");
            var s = new Section(type, 1500, 100, 1, Section.Symmetry.Symmetrical, t, "BLOCK_" + name, t, name, name, Point.Empty, Point.Empty,
                new Point(-1, -1), Point.Empty, way, null, sim);
            if (way == RenviRen.Direction.Right) t.sectionRight = s; else t.sectionLeft = s;
            sim.tracks.Add(t);
            sim.trackHashed.Add(name, t);
            return t;
        }

        /// <summary>
        /// The form's constructor never runs. It gets only the Sim and a panel whose commSystem is
        /// the test's CommSystem.
        /// </summary>
        CommunicationsForm Form()
        {
            var form = Bare<CommunicationsForm>();
            Set(form, "simulation", sim);
            form.panel = Bare<CommPanel>();
            form.panel.commSystem = comm;
            return form;
        }

        [Fact]
        public void ThrowingAKeyUpAnswersItsUpperLampAndReturningItEndsTheCall()
        {
            var lamp = new Element("12_BULB", Element.ElementType.Lamp, Element.ElementState.Off, Point.Empty);
            var key = new Element("12", "11", Element.ElementType.Signal, Element.ElementState.Neutral, Point.Empty) { Top = lamp };
            // The form's private handler is bound to the key with CreateDelegate, so Press reaches
            // it the same way the game's wiring would.
            key.onElementStateChange += (Element.OnElementStateChange)Delegate.CreateDelegate(typeof(Element.OnElementStateChange), Form(),
                typeof(CommunicationsForm).GetMethod("elementSignal_onElementStateChange", Any));
            comm.AddEndPoint("12", lamp);
            CommConversation call = Call(Kind.TrainWaitingAtSignal);
            call.Call("12", CommSystem.Transceivers.Signal, CommSystem.Transceivers.Dispatcher);
            // A right press is expected to answer the call (State 1). A left press is expected to
            // end it (State -1) and leave the lamp off.
            Run(key, "Press", MouseButtons.Right);
            Assert.Equal(1, call.State);
            Run(key, "Press", MouseButtons.Left);
            Assert.Equal(-1, call.State);
            Assert.Equal(Element.ElementState.Off, lamp.State);
        }

        [Fact]
        public void AllowingAPossessionStartsTheWorksAndPays()
        {
            // The static simulation field must be set before the work item is created.
            EngineeringWorkItem.simulation = sim;
            var site = new Track(Point.Empty, Track.Type.Boundary, 100, 80, null, null, "W1", null, null, RenviRen.Direction.Neutral, "", "") { FriendlyName = "Points 1" };
            Assert.Equal("Points 1", Run(sim, "TranslateTrackToPhone", site));
            var works = new EngineeringWorkItem(sim.timer.Now, sim.timer.Now.AddMinutes(10), site, EngineeringWorkType.Unspecified);
            CommConversation call = Call(Kind.EngineeringManagerRequestsTrackPossession);
            call.OnResult += r => Run(works, "c_OnResult", r);
            // Setting State 4 must raise OnResult into c_OnResult. That activates the works, gives
            // the possession and sets the salary field to ApprovedEngWorks.
            call.State = 4;
            Assert.True(works.Active && site.PossessionGiven);
            Assert.Equal(Salary.ApprovedEngWorks, typeof(Salary).GetField("currentSalary", Any).GetValue(sim.salary));
        }

        [Fact]
        public void TheDriversMyFaultAndPowerBackCallsLetTheTrainGoOn()
        {
            var train = new Consist(sim, RenviRen.Vehicles.Type.Passenger, "3051", 80, 100, RenviRen.Vehicles.Direction.Right, false, "Oostveen", false);
            train.Physics = new VehiclePhysics("EMU", 2, 1, 0.8, 1.2, 0.6, true, false, true, 15, 60, false);
            // Both flags are set first, so the assertion can see the handler clear the brake and
            // grant leave to proceed.
            train.EmergencyBrakeTriggered = true;
            train.DidRunInToPossession = true;
            CommConversation call = Call(Kind.TrainEmergencyCallOfDriver);
            call.OnResult += r => Run(train, "c_OnResultDidRunIntoPossession", r);
            call.State = 5;
            Assert.True(!train.EmergencyBrakeTriggered && train.MayProceedOutOfPossession);

            // The same train is reused with the brake set again and the pantograph lowered. State
            // 4 on the power-back call must clear the brake and raise the pantograph.
            train.EmergencyBrakeTriggered = true;
            train.Physics.PantographIsUp = false;
            call = Call(Kind.TrainCallsInAsThereIsPowerAgain);
            call.OnResult += r => Run(train, "c_OnResultTrainCallsInForPower", r);
            call.State = 4;
            Assert.True(!train.EmergencyBrakeTriggered && train.Physics.PantographIsUp);
        }

        [Fact]
        public void ADriversCallFromInsideABlockCanBeAnswered()
        {
            Section block = Spawn("SPAWN_OOSTVEEN_0", RenviRen.Direction.Left, Section.Type.Cooperative).sectionLeft;
            var train = new Consist(sim, RenviRen.Vehicles.Type.Passenger, "3052", 80, 100, RenviRen.Vehicles.Direction.Left, false, "Haverdam", false);
            // The lamp endpoint is registered under the block's ShortDescription, and the train
            // stands on the block's first track. If the call-in attaches no conversation to that
            // lamp, lamp.Conversation is null and the next steps throw.
            train.On.Enqueue(block.Tracks[0]);
            var lamp = new Element("BULB", Element.ElementType.Lamp, Element.ElementState.Off, Point.Empty);
            comm.AddEndPoint(block.ShortDescription, lamp);
            // comm has no constructor-built fields, so bitTranslations would otherwise be null.
            Set(comm, "bitTranslations", new Dictionary<string, string>());
            comm.buttonRequested += (s, text, next, c) => { };
            Run(train, "CallInForRunIntoEarthedCatenary");
            lamp.Conversation.State = 1;
            Assert.Equal(1, lamp.Conversation.State);
        }

        [Fact]
        public void AllowingTheNeighboursAlternativeTrackSendsTheTrainThere()
        {
            Track other = Spawn("SPAWN_HAVERDAM_1", RenviRen.Direction.Right, Section.Type.Passive);
            var item = Bare<TimeTableItem>();
            item.EntryPoint = "SPAWN_HAVERDAM_0";
            var schedule = Bare<Schedule>();
            // The hashtable maps the conversation ID to the alternative track and the timetable
            // item. With decisionResult 4 and State 5, the handler must rewrite EntryPoint to the
            // alternative track's name.
            Set(schedule, "spawnAttemptAlternatives", new Hashtable { { "id", new object[] { other, item } } });
            CommConversation call = Call(Kind.NeighbourRequestsAltTrack);
            call.ID = "id";
            call.OnResultUnique += (r, id) => Run(schedule, "conversation_OnResultUnique", r, id);
            Set(call, "decisionResult", 4);
            call.State = 5;
            Assert.Equal("SPAWN_HAVERDAM_1", item.EntryPoint);
        }

        [Fact]
        public void TheNeighboursChoicesAct()
        {
            Track line = Spawn("SPAWN_OOSTVEEN_0", RenviRen.Direction.Left, Section.Type.Cooperative);
            sim.SpawnTrackForCallingOut = line;
            CommunicationsForm form = Form();
            // Each answer builds a fresh call naming the spawn track in ALTERNATIVE and the
            // neighbour in Tag, then sets State. All steps act on the same track in order, so 8 is
            // checked after 7 disabled spawning, and 11 after 9 turned wrong-line working on.
            Action<int> answer = state =>
            {
                CommConversation call = Call(Kind.DispatcherCallsNeighbour, "ALTERNATIVE", "SPAWN_OOSTVEEN_0");
                call.Tag = "Oostveen";
                call.OnResultSenderTag += (c, r, tag) => Run(form, "OutGoing_OnResultSenderTag", c, r, tag);
                call.State = state;
            };
            answer(6);
            // State 6 must set the section's DirectionFlag to Right, opposite the Left the track
            // was spawned with.
            Assert.Equal(RenviRen.Direction.Right, line.sectionLeft.DirectionFlag);
            answer(7);
            Assert.True(line.SpawningDisabled);
            answer(8);
            Assert.False(line.SpawningDisabled);
            answer(9);
            Assert.True(line.WrongLineWorkingIsActive);
            answer(11);
            Assert.False(line.WrongLineWorkingIsActive);
        }
    }
}
