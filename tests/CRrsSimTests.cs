/*
 * Tests the example RRS simulation and its motion parameter handler against a test RCS service
 * provider, checking what reaches the RCS and how targets and actions advance. Each test gets a
 * new instance of the class, so the provider, the RRS handler, the probe simulation and the list
 * of run actions start fresh. Locations come from program lines parsed by Program.ParseLocation:
 * name, motion type, speed, speed type, zone, one more field, object frame and tool. Run moves
 * through such lines and processes RCS events after each one. RecordAction stands in for a
 * location's action and logs the location's name.
 */
using System.Collections;
using System.IO;
using Example;
using Tecnomatix.Engineering;
using TxEuFanucUtil.Common;
using TxEuOlpUtil;
using Xunit;

namespace TxEuFanucUtil.Tests
{
    public class CRrsSimTests : CFolderTest
    {
        //=========================
        //! The example's simulation, showing the target id it last read from the RCS
        private class CProbeRrsSim : CExampleRrsSim
        {
            /// <summary>
            /// Every probe gets its own new robot system, but the RRS handler passed in can be
            /// shared, as in the parallel task test.
            /// </summary>
            public CProbeRrsSim(TxRobotSimulationEngineServicesProvider rrsEngineServices, COlpUtilRrsHandler rrsHandler)
                : base(new COlpUtilRobotSystem(), rrsEngineServices, rrsHandler)
            {
            }

            public uint CurrentTargetId
            {
                // Exposes the protected id so tests can see which target the simulation last read
                // from the RCS.
                get { return m_rrsCurrentTargetId; }
            }

            //=========================
            //! Set to have the RCS refuse the next targets
            public bool RefusesTargets;

            public override bool SetNextTarget(COlpUtilLocation loc)
            {
                // The operators short-circuit: with RefusesTargets set, the base method is never
                // called and nothing reaches the RCS.
                return !RefusesTargets && base.SetNextTarget(loc);
            }
        }

        //=========================
        //! The example's handler with a remote user frame
        private class CRemoteFrameHandler : CExampleMotionParamsHandler
        {
            public CRemoteFrameHandler(CExampleRrsSim app, COlpUtilRrsHandler rrsHandler, TxFrame remoteUFrame) : base(app, rrsHandler)
            {
                // Set after the base constructor has run, so this remote frame replaces the one in
                // the current parameters.
                m_currentRrsParams.RemoteUFrame = remoteUFrame;
            }
        }

        private readonly TxRobotSimulationEngineServicesProvider m_rcs = new TxRobotSimulationEngineServicesProvider();
        private readonly COlpUtilRrsHandler m_rrsHandler = new COlpUtilRrsHandler();
        private readonly CProbeRrsSim m_sim;
        /// <summary>
        /// Names of the locations whose action has run, in order.
        /// </summary>
        private readonly ArrayList m_actionsRun = new ArrayList();

        public CRrsSimTests()
        {
            m_sim = new CProbeRrsSim(m_rcs, m_rrsHandler);
        }

        private CExampleLocation Loc(string sLine)
        {
            // Parsing against the probe's robot system makes "world" and "toolframe" resolve to
            // that system's own frames.
            return Program.ParseLocation(sLine, m_sim.RobotSystem);
        }

        //=========================
        //! Moves to each location as the example does, the last one ending the program
        private CExampleLocation[] Run(bool bEndsProgram, params string[] asLines)
        {
            CExampleLocation[] locs = new CExampleLocation[asLines.Length];
            for (int i = 0; i < asLines.Length; i++)
            {
                locs[i] = Loc(asLines[i]);
                // Only the last line may end the program, and only when bEndsProgram is set.
                m_sim.Move(locs[i], bEndsProgram && i == asLines.Length - 1);
                // Events are processed after every move, so the target ids and actions the tests
                // check reflect each move in turn.
                m_sim.ProcessRcsEvents();
            }
            return locs;
        }

        private EnumOlpUtilSimulationStatus RecordAction(COlpUtilLocation loc, ArrayList actionParams)
        {
            m_actionsRun.Add(loc.Name);
            // FINISHED tells the simulation that the action is done.
            return EnumOlpUtilSimulationStatus.FINISHED;
        }

        [Fact]
        public void SimulatesAProgramFileTheExampleWay()
        {
            string sProgram = Path.Combine(NewFolder(), "program.txt");
            // Four locations, one per motion type and speed type, with a blank line in between.
            CTestUtil.WriteFile(sProgram, "P1 JointInterpolated 50 PERCENT FINE - world toolframe\n\nP2 Linear 500 LINEAR CNT - uframe3 tool5\n"
                + "P3 Circular 90 ROTATIONAL CNT 1 uframe tool2\nP4 Spline 2 TIME CNT - world toolframe\n");

            // Runs the example's own entry point on the file and captures what it prints.
            string sOutput = CTestUtil.ConsoleOf(() => Program.Main(new[] { "simulate", sProgram }));

            Assert.Contains("action at P1 run", sOutput);
            Assert.Contains("ForceFullArrival: WAITING", sOutput);
            Assert.Contains("Target 7: P4", sOutput);
            Assert.Contains("curr target id: 7", sOutput);
            Assert.Contains("SimulationProcessEnded returned True", sOutput);
        }

        [Fact]
        public void SendsMotionParametersToTheRcs()
        {
            CExampleMotionParamsHandler handler = m_sim.MotionParamsHandler;
            handler.SelectMotionType(TxRRSMotionType.Linear);
            handler.SetSpeed(500, TxRRSMotionType.Linear, EnumFanucUtilCartSpeedType.LINEAR);
            handler.SetSpeedOverride(50);
            // ADVANCE_ONE is expected to reach the RCS as an advance of 1, and the fine zone as a
            // point accuracy of 1.
            handler.SetFineZoneAndExplicitAdvance(EnumFanucUtilAdvanceMotion.ADVANCE_ONE);

            Assert.True(handler.AbortMotion());
            Assert.Equal(TxRRSMotionType.Linear, m_rcs.MotionType);
            Assert.Equal(500, m_rcs.CartesianPositionSpeed);
            Assert.Equal(50, m_rcs.OverrideSpeed);
            Assert.Equal(1, m_rcs.PointAccuracy);
            Assert.Equal(1, m_rcs.AdvanceMotion);
            // AbortMotion is expected to be sent as an RCS data entry with an empty value.
            Assert.Equal("", m_rcs.RcsData["AbortMotion"]);
        }

        [Fact]
        public void SendsNumberedToolAndObjectFrames()
        {
            m_sim.MotionParamsHandler.SetLocationParams(Loc("P1 Linear 100 LINEAR FINE - uframe3 tool5"));

            // The numbers in uframe3 and tool5 become the ids OBJECT[3] and TOOL[5], under which
            // the frames are registered and then selected.
            Assert.Equal("uframe3", m_rrsHandler.ObjectFrames["OBJECT[3]"].Name);
            Assert.Equal("tool5", m_rrsHandler.Tools["TOOL[5]"].Name);
            Assert.Equal("OBJECT[3]", m_rrsHandler.SelectedObjectId);
            Assert.Equal("TOOL[5]", m_rrsHandler.SelectedToolId);
        }

        [Fact]
        public void StartResetsTheRcsOnlyAfterASimulationResetAndNotForAParallelTask()
        {
            m_sim.Start();
            // The first Start is expected to send a Reset of "0", an AbortMotion and an override
            // of 100.
            Assert.Equal("0", m_rcs.RcsData["Reset"]);
            Assert.True(m_rcs.RcsData.ContainsKey("AbortMotion"));
            Assert.Equal(100, m_rcs.OverrideSpeed);

            m_rcs.RcsData.Clear();
            // A second Start without a simulation reset in between must send nothing.
            m_sim.Start();
            Assert.Empty(m_rcs.RcsData);

            TxRobotSimulationEngineServicesProvider otherRcs = new TxRobotSimulationEngineServicesProvider();
            CProbeRrsSim parallelSim = new CProbeRrsSim(otherRcs, m_rrsHandler);
            parallelSim.IsParallelTask = true;
            // A parallel task must not reset its RCS, even on its first Start.
            parallelSim.Start();
            Assert.Empty(otherRcs.RcsData);
        }

        [Fact]
        public void RunsAnActionAtAReachedTargetAtOnceAndKeepsItForAComingOne()
        {
            // P1 is a FINE location whose events have been processed; P2 is moved to without
            // processing, so it is the current target.
            CExampleLocation p1 = Run(false, "P1 Linear 100 LINEAR FINE - world toolframe")[0];
            CExampleLocation p2 = Loc("P2 Linear 100 LINEAR CNT - world toolframe");
            m_sim.Move(p2, false);
            Assert.Same(p2, m_sim.GetCurrentTargetLocation());

            // The action at the reached P1 runs at once; the one at the coming P2 waits.
            m_sim.PerformActionAtLocation(p1, RecordAction, null);
            m_sim.PerformActionAtLocation(p2, RecordAction, null);
            Assert.Equal(new object[] { "P1" }, m_actionsRun.ToArray());

            // Reaching P3 passes P2, so its kept action runs then.
            Run(false, "P3 Linear 100 LINEAR FINE - world toolframe");
            Assert.Equal(new object[] { "P1", "P2" }, m_actionsRun.ToArray());

            // With no action, a passed location and, in auto teach, the current target both give
            // FINISHED.
            Assert.Equal(EnumOlpUtilSimulationStatus.FINISHED, m_sim.PerformActionAtLocation(p1, null, null));
            m_sim.AutoTeach = true;
            Assert.Equal(EnumOlpUtilSimulationStatus.FINISHED, m_sim.PerformActionAtLocation(m_sim.GetCurrentTargetLocation(), null, null));
        }

        [Fact]
        public void ForceFullArrivalSendsOneFineTargetAtAFlyByLocation()
        {
            CExampleLocation p1 = Run(false, "P1 Linear 500 LINEAR CNT - world toolframe")[0];
            m_sim.PerformActionAtLocation(p1, RecordAction, null);

            // The first call gives WAITING while it sends one extra fine target; the second gives
            // FINISHED without sending another.
            Assert.Equal(EnumOlpUtilSimulationStatus.WAITING, m_sim.ForceFullArrival());
            Assert.Equal(EnumOlpUtilSimulationStatus.FINISHED, m_sim.ForceFullArrival());
            m_sim.ProcessRcsEvents();

            // After the events, the extra target has id 2 and P1's action has run once; the extra
            // target is joint interpolated at 100 with no advance.
            Assert.Equal(2u, m_sim.CurrentTargetId);
            Assert.Equal(new object[] { "P1" }, m_actionsRun.ToArray());
            Assert.Equal(TxRRSMotionType.JointInterpolated, m_rcs.MotionType);
            Assert.Equal(100, m_rcs.JointSpeed);
            Assert.Equal(0, m_rcs.AdvanceMotion);

            Run(false, "P2 Linear 500 LINEAR CNT - world toolframe");
            m_sim.RefusesTargets = true;
            // If the RCS refuses the extra target, ForceFullArrival gives FINISHED at once instead
            // of WAITING.
            Assert.Equal(EnumOlpUtilSimulationStatus.FINISHED, m_sim.ForceFullArrival());
        }

        [Theory]
        [InlineData("CNT", 3u)]
        [InlineData("FINE", 2u)]
        public void EndsAFlyByProgramWithAFinalFineTarget(string sLastZone, uint iLastTargetId)
        {
            // A last CNT location is expected to get an extra fine target, id 3; a last FINE one
            // ends at id 2 with no extra target.
            string sOutput = CTestUtil.ConsoleOf(() => Run(true, "P1 Linear 100 LINEAR FINE - world toolframe",
                "P2 Linear 100 LINEAR " + sLastZone + " - world toolframe"));

            Assert.Equal(iLastTargetId, m_rcs.GetCurrentTargetId());
            Assert.Equal(1, m_rcs.PointAccuracy);
            Assert.Contains("SimulationProcessEnded returned True", sOutput);
        }

        [Fact]
        public void SetSpeedSendsEachSpeedTypeInItsUnit()
        {
            CExampleMotionParamsHandler handler = m_sim.MotionParamsHandler;
            handler.SetSpeed(50, TxRRSMotionType.JointInterpolated, EnumFanucUtilCartSpeedType.PERCENT);
            Assert.Equal(50, m_rcs.JointSpeed);
            // TIME speeds go to MotionTime for joint and linear motion alike.
            handler.SetSpeed(3, TxRRSMotionType.JointInterpolated, EnumFanucUtilCartSpeedType.TIME);
            Assert.Equal(3, m_rcs.MotionTime);
            handler.SetSpeed(2, TxRRSMotionType.Linear, EnumFanucUtilCartSpeedType.TIME);
            Assert.Equal(2, m_rcs.MotionTime);
            // A rotational speed of 90 is expected to reach the RCS as PI/2, which is 90 degrees
            // in radians.
            handler.SetSpeed(90, TxRRSMotionType.Circular, EnumFanucUtilCartSpeedType.ROTATIONAL);
            Assert.Equal(System.Math.PI / 2, m_rcs.CartesianOrientationSpeed, 9);
            handler.SetSpeed(-1, TxRRSMotionType.Linear, EnumFanucUtilCartSpeedType.LINEAR);
            Assert.Equal(-1, m_rcs.CartesianPositionSpeed);

            // This value is not sent for either motion type, so the speeds set before (50 and -1)
            // remain.
            handler.SetSpeed(-999999.270471, TxRRSMotionType.JointInterpolated, EnumFanucUtilCartSpeedType.PERCENT);
            handler.SetSpeed(-999999.270471, TxRRSMotionType.Linear, EnumFanucUtilCartSpeedType.LINEAR);
            Assert.Equal(50, m_rcs.JointSpeed);
            Assert.Equal(-1, m_rcs.CartesianPositionSpeed);
        }

        [Fact]
        public void GetCurrMotionTypeFallsBackToJointAndTurnsSplineLinearInAutoTeach()
        {
            CExampleMotionParamsHandler handler = m_sim.MotionParamsHandler;
            // Undefined falls back to joint motion and prints a warning naming the type it got.
            string sOutput = CTestUtil.ConsoleOf(() => Assert.Equal(TxRRSMotionType.JointInterpolated, handler.GetCurrMotionType(TxRRSMotionType.Undefined)));
            Assert.Contains("UNSUPPORTED_MOTION_TYPE_USING_PTP: Undefined", sOutput);

            Assert.Equal(TxRRSMotionType.Spline, handler.GetCurrMotionType(TxRRSMotionType.Spline));
            m_sim.AutoTeach = true;
            // Spline is kept as it is, except in auto teach, where it becomes linear.
            Assert.Equal(TxRRSMotionType.Linear, handler.GetCurrMotionType(TxRRSMotionType.Spline));

            m_sim.AutoTeach = false;
            Run(false, "P1 Linear 500 LINEAR CNT - world toolframe");
            m_sim.ForceFullArrival();
            // After ForceFullArrival, a linear request is reported as joint, as the extra fine
            // target was sent joint.
            Assert.Equal(TxRRSMotionType.JointInterpolated, handler.GetCurrMotionType(TxRRSMotionType.Linear));
        }

        [Fact]
        public void ReportsAnOverrideTheRcsRefuses()
        {
            m_sim.MotionParamsHandler.SetSpeedOverride(50);

            // 150 is expected to be refused, with the value and "Raw" in the message, while the
            // override stays at 50.
            string sOutput = CTestUtil.ConsoleOf(() => m_sim.MotionParamsHandler.SetSpeedOverride(150));

            Assert.Contains("RRS_SET_OVERRIDE_SPEED_FAILED: 150, Raw", sOutput);
            Assert.Equal(50, m_rcs.OverrideSpeed);
        }

        [Theory]
        [InlineData(EnumFanucUtilAdvanceMotion.NO_ADVANCE, 0)]
        [InlineData(EnumFanucUtilAdvanceMotion.DEFAULT_ADVANCE, 7)]
        public void SendsOnlyAnExplicitAdvanceWithTheFineZone(EnumFanucUtilAdvanceMotion eAdvance, int iAdvanceSent)
        {
            // The RCS is preset to an advance of 7, so the test can see whether anything was sent.
            m_rcs.SetAdvanceMotion(7);

            m_sim.MotionParamsHandler.SetFineZoneAndExplicitAdvance(eAdvance);

            // NO_ADVANCE sends 0; DEFAULT_ADVANCE sends nothing, so 7 remains; both cases set
            // point accuracy 1.
            Assert.Equal(iAdvanceSent, m_rcs.AdvanceMotion);
            Assert.Equal(1, m_rcs.PointAccuracy);
        }

        [Fact]
        public void SendsTheRobotsOwnUnnumberedAndRemoteFrames()
        {
            COlpUtilRobotSystem robotSystem = m_sim.RobotSystem;
            m_sim.MotionParamsHandler.SetLocationParams(Loc("P1 Linear 100 LINEAR FINE - world toolframe"));
            // "world" and "toolframe" use the robot's own frames: nothing is registered, the ids
            // use index 0 and the robot's TCPF takes the toolframe's location.
            Assert.Same(robotSystem.RrsWorldFrame, m_rcs.ReferenceFrame);
            Assert.Same(robotSystem.Toolframe.AbsoluteLocation, m_rcs.Tcpf);
            Assert.Same(robotSystem.Toolframe.AbsoluteLocation, robotSystem.TCPF.AbsoluteLocation);
            Assert.Empty(m_rrsHandler.ObjectFrames);
            Assert.Empty(m_rrsHandler.Tools);
            Assert.Equal("OBJECT[0]", m_rrsHandler.SelectedObjectId);
            Assert.Equal("TOOL[0]", m_rrsHandler.SelectedToolId);

            m_sim.MotionParamsHandler.SetLocationParams(Loc("P2 Linear 100 LINEAR FINE - uframe tool"));
            // An unnumbered uframe and tool use index 1.
            Assert.Equal("uframe", m_rrsHandler.ObjectFrames["OBJECT[1]"].Name);
            Assert.Equal("OBJECT[1]", m_rrsHandler.SelectedObjectId);
            Assert.Equal("TOOL[1]", m_rrsHandler.SelectedToolId);

            // A remote user frame is expected to take the place of uframe3, so OBJECT[4] is
            // selected.
            new CRemoteFrameHandler(m_sim, m_rrsHandler, new TxFrame("rframe4")).SetLocationParams(Loc("P3 Linear 100 LINEAR FINE - uframe3 tool5"));
            Assert.Equal("OBJECT[4]", m_rrsHandler.SelectedObjectId);
        }

        [Fact]
        public void OnLocationReachedCountsOnOrDropsATargetIdItCannotTrust()
        {
            m_sim.AutoTeach = true;
            // With no target sent, auto teach counts the id on to 1, while normal mode drops it to
            // 0.
            m_sim.OnLocationReached();
            Assert.Equal(1u, m_sim.CurrentTargetId);
            m_sim.AutoTeach = false;
            m_sim.OnLocationReached();
            Assert.Equal(0u, m_sim.CurrentTargetId);

            Run(false, "P1 Linear 100 LINEAR FINE - world toolframe");
            Assert.Equal(1u, m_sim.CurrentTargetId);
            // A target that the simulation did not issue must reset the id to 0 once it is
            // reached.
            m_rcs.SetNextTarget("not issued by the simulation");
            m_rcs.StartMotion();
            m_sim.OnLocationReached();
            Assert.Equal(0u, m_sim.CurrentTargetId);
        }

        [Theory]
        [InlineData(false, 1u)]
        [InlineData(true, 2u)]
        public void LocationsForcedToNoAdvanceContinueToTheLastTarget(bool bAutoTeach, uint iReachedTargetId)
        {
            m_sim.AutoTeach = bAutoTeach;

            // Two CNT locations: without auto teach the id stops at 1, and in auto teach it goes
            // on to 2.
            Run(false, "P1 Linear 100 LINEAR CNT - world toolframe", "P2 Linear 100 LINEAR CNT - world toolframe");

            Assert.Equal(iReachedTargetId, m_sim.CurrentTargetId);
        }
    }
}
