// The example's part of a controller-specific library: the short subclasses that such a library
// derives from the FANUC library's abstract classes, with no more than the example's jobs need.
using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;
using TxEuFanucUtil.Common;
using TxEuFanucUtil.ControllerServices;
using TxEuFanucUtil.RrsSim;
using TxEuOlpUtil;

namespace Example
{
    /// <summary>
    /// Adds nothing to the FANUC library's controller services; Main's list command creates it,
    /// sets RobotSystem and calls the inherited GetAvailableManipulatorTypes.
    /// </summary>
    public class CExampleControllerServices : CFanucUtilControllerServices
    {
    }

    //=========================
    //! A location of the program file, with the motion parameters of its line
    public class CExampleLocation : COlpUtilLocation
    {
        public CExampleLocation(string sName) : base(sName)
        {
        }

        /// <summary>
        /// Filled field by field by Program.ParseLocation from one program line; SetLocationParams
        /// sends them to the RCS, and Move reads FlyBy and Advance.
        /// </summary>
        public TxRRSMotionType MotionType;
        public double Speed;
        public EnumFanucUtilCartSpeedType SpeedType;
        public bool FlyBy;
        /// <summary>
        /// DEFAULT_ADVANCE unless the line gave 0 or 1; only a fly-by location with one of those
        /// two gets a fine dummy target in Move.
        /// </summary>
        public EnumFanucUtilAdvanceMotion Advance;
        public TxFrame UFrame;
        public COlpUtilWorkToolOrFrame Tool;
    }

    public class CExampleRrsSim : CFanucUtilRrsSim
    {
        /// <summary>
        /// The base setter of RrsEngineServices subscribes to the RCS's TargetReached, which is how
        /// ProcessRcsEvents learns that a target was reached.
        /// </summary>
        public CExampleRrsSim(COlpUtilRobotSystem robotSystem, TxRobotSimulationEngineServicesProvider rrsEngineServices, COlpUtilRrsHandler rrsHandler)
        {
            RobotSystem = robotSystem;
            RrsEngineServices = rrsEngineServices;
            m_motionParamsHandler = new CExampleMotionParamsHandler(this, rrsHandler);
        }

        public CExampleMotionParamsHandler MotionParamsHandler
        {
            // The cast holds because the constructor stores a CExampleMotionParamsHandler in
            // m_motionParamsHandler.
            get { return (CExampleMotionParamsHandler)m_motionParamsHandler; }
        }

        public override bool SetNextTarget(COlpUtilLocation loc)
        {
            // The RCS gives the target an id, its place in the target list from 1; AddTarget makes
            // it m_targetId and maps location and id both ways, so the later notification and
            // callbacks find this location.
            uint iTargetId = RrsEngineServices.SetNextTarget(loc.Name);
            AddTarget(iTargetId, loc);
            ReportDebugNote("Target {0}: {1}", iTargetId, loc.Name);
            return true;
        }

        //=========================
        //! The move to the next location of the program: its motion parameters, its target, and for
        //! a fly-by location with an explicit advance a fine dummy target with that advance
        public void Move(CExampleLocation loc, bool bIsLastLocation)
        {
            // Per-location state: IsLastLocation lets ProcessRcsEvents end the simulation, and the
            // two flags start false for each location.
            CurrentSimulatedLocation = loc;
            IsLastLocation = bIsLastLocation;
            m_currentSimulatedLocForcedToFullArrival = false;
            m_bIsFineDummyTarget = false;
            m_eCurrentSimulatedAdvanceMotion = loc.Advance;
            // Must come before SetNextTarget: the RCS stores the accuracy selected when a target
            // is added, so a CNT location whose accuracy 0 were set afterwards would keep the
            // previous line's accuracy.
            MotionParamsHandler.SetLocationParams(loc);
            SetNextTarget(loc);
            // A fine target is reached at once; a fly-by target is passed only once a later target
            // exists, so it stays unreached until the next Move.
            RrsEngineServices.StartMotion();
            // With no callback this only marks the robot in motion for the target just added.
            RegisterToLocationReachedNotification(TxRobotTargetReachAccuracy.FullAccuracy, null, null);
            if (loc.FlyBy && loc.Advance != EnumFanucUtilAdvanceMotion.DEFAULT_ADVANCE)
            {
                SimulateFineDummyTargetWithExplicitAdvance(loc.Advance, null, null);
            }
        }
    }

    /// <summary>
    /// Turns a program location's fields into RCS calls and keeps the last speed of each motion
    /// type.
    /// </summary>
    public class CExampleMotionParamsHandler : CFanucUtilMotionParamsHandler
    {
        public CExampleMotionParamsHandler(CFanucUtilRrsSim app, COlpUtilRrsHandler rrsHandler) : base(app, rrsHandler)
        {
        }

        protected override bool GetCurrFlyByMode()
        {
            return m_currentRrsParams.FlyBy;
        }

        /// <summary>
        /// The world frame, the robot's toolframe, joint motion at full joint speed, a 100%
        /// override and a fine zone.
        /// </summary>
        public override void SetDefaultRrsMotionParams()
        {
            m_currentRrsParams.UFrame = m_app.RobotSystem.RrsWorldFrame;
            m_currentRrsParams.ToolFrame = new COlpUtilWorkToolOrFrame(m_app.RobotSystem.Toolframe);
            SelectMotionType(TxRRSMotionType.JointInterpolated);
            SetFullJointSpeed();
            SetSpeedOverride(100.0);
            SetFineZone();
        }

        public override void SetFrames()
        {
            // The object frame and the tool are sent first, so that SelectWorkFrames selects
            // frames the RCS already holds.
            SetObjectFrame(m_currentRrsParams.UFrame);
            SetTcpf(m_currentRrsParams.ToolFrame);
            SelectWorkFrames();
        }

        //=========================
        //! Sends again the last speed given for the motion type
        public override void SetSpeed(TxRRSMotionType motionType)
        {
            Tuple<double, EnumFanucUtilCartSpeedType> speed;
            // Nothing is sent for a motion type that no location has used yet; after a Linear
            // location at 500, SetSpeed(Linear) resends 500 with that location's speed type.
            if (m_lastSpeeds.TryGetValue(motionType, out speed))
            {
                SetSpeed(speed.Item1, motionType, speed.Item2);
            }
        }

        //=========================
        //! The motion type, speed, zone, advance and frames of a program location
        public void SetLocationParams(CExampleLocation loc)
        {
            TxRRSMotionType motionType = GetCurrMotionType(loc.MotionType);
            SelectMotionType(motionType);
            // Kept under the motion type that was selected, the key SetSpeed(motionType) looks up
            // later.
            m_lastSpeeds[motionType] = Tuple.Create(loc.Speed, loc.SpeedType);
            SetSpeed(loc.Speed, motionType, loc.SpeedType);
            if (loc.FlyBy)
            {
                m_app.ReportDebugNote("Set Zone CNT");
                m_currentRrsParams.FlyBy = true;
                // Accuracy 0 is not the fine value 1, so the robot flies by this target.
                m_app.RrsEngineServices.SelectPointAccuracy(0);
            }
            else
            {
                SetFineZoneAndExplicitAdvance(loc.Advance);
            }
            m_currentRrsParams.UFrame = loc.UFrame;
            m_currentRrsParams.ToolFrame = loc.Tool;
            SetFrames();
        }

        /// <summary>
        /// One entry per motion type, overwritten by each location of that type.
        /// </summary>
        private Dictionary<TxRRSMotionType, Tuple<double, EnumFanucUtilCartSpeedType>> m_lastSpeeds = new Dictionary<TxRRSMotionType, Tuple<double, EnumFanucUtilCartSpeedType>>();
    }
}
