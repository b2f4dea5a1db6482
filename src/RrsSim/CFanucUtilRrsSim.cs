using System;
using System.Collections;
using Tecnomatix.Engineering;
using TxEuFanucUtil.Common;
using TxEuOlpUtil;


namespace TxEuFanucUtil.RrsSim
{
    //=========================
    //! Class robot controller RRS abstract class.
    public abstract class CFanucUtilRrsSim : COlpUtilRrsSim
    {
        //=========================
        //! Constructor
        public CFanucUtilRrsSim() : base() { }

        //=========================
        //! Abstract methods
        public abstract bool SetNextTarget(COlpUtilLocation loc);

        //=========================
        //! Set current simulated location from task
        //! @return void
        //! @remark must be called before dispatching onmove command to RRS
        public COlpUtilLocation CurrentSimulatedLocation
        {
            // This must be set before the move is sent to the RRS; dummy fine targets and
            // callbacks read it back.
            set { m_currentSimulatedLoc = value; }
        }

        //=========================
        //! CurrFlyByMode property implementation
        //! @return bool
        public bool CurrFlyByMode
        {
            get { return m_motionParamsHandler.CurrFlyByMode; }
        }

        //=========================
        //! IsCurrentSimulatedLocForcedToNoAdvance property implementation
        //! @return bool
        //! depends on the current motion & teach mode
        public bool IsCurrentSimulatedLocForcedToNoAdvance
        {
            get
            {
                // Auto teach always counts as advance 0, so each location is fully reached before
                // the program goes on.
                return (AutoTeach || (m_eCurrentSimulatedAdvanceMotion == EnumFanucUtilAdvanceMotion.NO_ADVANCE) ||
                    (m_bIsFineDummyTarget && (m_eFineDummyTargetAdvanceMotion == EnumFanucUtilAdvanceMotion.NO_ADVANCE)));
            }
        }

        //=========================
        //! IsCurrentSimulatedLocForcedToAdvanceOne property implementation
        //! @return bool
        //! true if this location is forced to advance 1 in current task
        public bool IsCurrentSimulatedLocForcedToAdvanceOne
        {
            get
            {
                return (m_eCurrentSimulatedAdvanceMotion == EnumFanucUtilAdvanceMotion.ADVANCE_ONE) ||
                    (m_bIsFineDummyTarget && (m_eFineDummyTargetAdvanceMotion == EnumFanucUtilAdvanceMotion.ADVANCE_ONE));
            }
        }

        //=========================
        //! Get TxEuOlpUtil.COlpUtilLocation associated with current RRS target identifier
        //! @return TxEuOlpUtil.COlpUtilLocation
        public override COlpUtilLocation GetCurrentTargetLocation()
        {
            // in simulation, return the simulated location - no RRS calls
            if ((int)COlpUtilConst.TuneVersion <= -99998)
            {
                // At this tune version the simulated location is returned straight, without any
                // RRS query.
                return m_currentSimulatedLoc;
            }

            uint iRrsTargetId = m_rrsCurrentTargetId;
            // While moving, the robot is heading to the next target, so the id is raised by one
            // unless a fly-by reach event is being handled.
            if (IsInMotion && !m_bIsAtFlyByTargetReachedEvent)
            {
                iRrsTargetId++;
            }

            return GetLocationFromTargetId(iRrsTargetId);
        }

        //=========================
        //! Start robot simulation
        //! @return void
        public override void Start()
        {
            ReportDebugNote("FanucUtil Start");
            // Reset only happens after a simulation reset, and never for a parallel task, since
            // that would reset a shared controller.
            if (HasSimulationBeenResetSinceLastStart && !IsParallelTask)
            {
                if (!ResetRcs())
                {
                    ReportWarning("RJ_FAILED_TO_RESET_RCS");
                }

                if (!SetRobotInitialPosition(false))
                {
                    // When setting the initial position fails, the RCS is reset again and the
                    // result of that second reset is not checked.
                    ResetRcs();
                }

                if (!m_motionParamsHandler.AbortMotion())
                {
                    ReportWarning("RJ_FAILED_TO_ABORT_MOTION");
                }

                m_motionParamsHandler.SetDefaultRrsMotionParams();
            }

            base.Start();
        }

        //=========================
        //! Perform an action once full arrival (motion accuracy)
        //! @param loc  TxEuOlpUtil.COlpUtilLocation
        //! @param callback Callback to fire specific action when reaching full accuracy
        //! @param actionParams Arraylist of action parameters
        //! @return TxEuOlpUtil.EnumOlpUtilSimulationStatus
        //! @remark delegate is "OlpUtilOnLocationReachedDelegate"
        public override EnumOlpUtilSimulationStatus PerformActionAfterFullArrival(COlpUtilLocation loc,
            OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams)
        {
            // Fanuc makes no difference between plain and full arrival here; the fine-zone
            // handling happens elsewhere.
            return PerformActionAtLocation(loc, callback, actionParams);
        }

        //=========================
        //! Force full arrival at current robot location
        //! @return TxEuOlpUtil.EnumOlpUtilSimulationStatus
        //! Do nothing unless CFanucUtilRrsSim::CurrFlyByMode is true
        public override EnumOlpUtilSimulationStatus ForceFullArrival()
        {
            // This only acts once per location; a second call after the forced dummy target
            // returns FINISHED, and so does a call whose dummy target could not be sent.
            if (CurrFlyByMode && !m_currentSimulatedLocForcedToFullArrival
                && SimulateFineDummyTargetWithExplicitAdvance(EnumFanucUtilAdvanceMotion.NO_ADVANCE, null, null))
            {
                m_currentSimulatedLocForcedToFullArrival = true;
                return EnumOlpUtilSimulationStatus.WAITING;
            }

            return EnumOlpUtilSimulationStatus.FINISHED;
        }

        //========================================
        //! Perform an action at the current location
        //! @param loc TxEuOlpUtil.COlpUtilLocation
        //! @param callback Callback to fire specific action when reaching location
        //! @param actionParams Actions applied to the path
        //! @return TxEuOlpUtil.EnumOlpUtilSimulationStatus
        //! @remark Advanced software of robot setup may wish to execute a program after reaching an arbitrary current
        //! location. After setting SetNextTarget() & OnLocationReached() to the correct target location, call
        //! RegisterToLocationReachedNotification() followed by a call to PerformActionAtLocation(). Only when
        //! OnLocationReached() is called back for the correct location should the program be executed - this is
        //! using the other mechanism built into the RSAD.
        //! The above enables proper use of the GetCurrentTargetLocation() method allowing the program to execute
        //! as if the current location is the arbitrary location.
        //! Logic should also take into account the motion accuracy mode of the motion to the current location, but
        //! that is beyond the scope of this description.
        public override EnumOlpUtilSimulationStatus PerformActionAtLocation(COlpUtilLocation loc,
            OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams)
        {
            // special case for auto teach mode:
            // rrs target id will not change if user performs 2 JogTCP actions on the same location.
            // this is an RRS issue...
            if (AutoTeach && (loc == this.m_currentSimulatedLoc))
            {
                // Two JogTCP actions on the same location leave the target id unchanged, so the
                // callback runs at once instead of waiting; with no callback this just finishes.
                return callback != null ? callback(loc, actionParams) : EnumOlpUtilSimulationStatus.FINISHED;
            }

            // get the target id from location
            uint iRrsTargetId = GetTargetIdFromLocation(loc);
            // The target was already reached, so the callback runs now; with no callback this just
            // finishes.
            if (m_rrsCurrentTargetId >= iRrsTargetId)
            {
                return callback != null ? callback(loc, actionParams) : EnumOlpUtilSimulationStatus.FINISHED;
            }

            // Add to pending array (called in COlpUtilRrsSim::OnMove)
            if (callback != null)
            {
                AddLocationReachedCallback(iRrsTargetId, callback, actionParams);
            }

            return EnumOlpUtilSimulationStatus.FINISHED;
        }

        //=========================
        //! OnEventReached RRS callback handler
        //! @param eventId  Event index
        //! @return void
        //! @remark occur midway between 2 targets when there is an event in the robot program
        public override void OnEventReached(int eventId)
        {
            ReportDebugNote("OnEventReached: {0}", eventId);
        }

        //=========================
        //! OnLocationReached RRS callback handler
        //! @return void
        public override void OnLocationReached()
        {
            m_bInMotion = false;

            try
            {
                m_rrsCurrentTargetId = RrsEngineServices.GetCurrentTargetId();
                if (m_rrsCurrentTargetId > this.m_targetId)
                {
                    // A reported id above the last issued id is treated as stale and reset to 0.
                    m_rrsCurrentTargetId = 0;
                }

                ReportDebugNote("OnLocationReached, curr target id: " + m_rrsCurrentTargetId);
            }
            catch
            {
                // If the id cannot be read and the location forces advance 0, the robot is taken
                // to have reached the next target in order; otherwise it resets to 0.
                if (IsCurrentSimulatedLocForcedToNoAdvance)
                {
                    m_rrsCurrentTargetId++;
                    ReportDebugNote("OnLocationReached, curr target id : " + m_rrsCurrentTargetId);
                }
                else
                {
                    m_rrsCurrentTargetId = 0;
                }
            }

            base.OnLocationReached();
        }

        //========================================
        //! Method to know if the RCS has to be disabled when executing a non-simulation action in RRS
        //! @return bool
        public override bool IsRCSTurnedOffForNonSimulationActionsSupported()
        {
            return true;
        }

        //========================================
        //! Method to handle and extract the pending delegate when reaching the current location
        //! @return TxEuOlpUtil.COlpUtilOnLocationReachedDelegateData
        protected override COlpUtilOnLocationReachedDelegateData HandleAndExtractOnLocationReachedDelegate()
        {
            COlpUtilOnLocationReachedDelegateData pendingOnLocationReachedDelegateData = base.HandleAndExtractOnLocationReachedDelegate();

            // For forced advance locations, a continuation is queued until the last issued target
            // is reached, so the motion ends at full accuracy.
            if (IsCurrentSimulatedLocForcedToNoAdvance || IsCurrentSimulatedLocForcedToAdvanceOne)
            {
                // continue motion until full arrival while the last target is not reached yet
                if (m_rrsCurrentTargetId < m_targetId)
                {
                    m_pendingOnLocationReachDelegateDataArray.Add(new COlpUtilOnLocationReachedDelegateData(m_currentSimulatedLoc,
                        new OlpUtilOnLocationReachedDelegate(ContinueMotionUntilFullArrival), null));
                }
            }

            return pendingOnLocationReachedDelegateData;
        }

        //=========================
        //! Method called upon simulation end
        //! @return bool Indicating success or failure of method
        protected override bool SimulationProcessEnded()
        {
            bool OlpUtilEnosReturnCode = true;

            // end of program on full advance motion
            if (IsLastLocation && (m_rrsCurrentTargetId != LastRrsTargetId))
            {
                // last target is fly-by and is not dummy fine target
                // simulate explicit full advance target
                if ((m_currentSimulatedLoc != null) && !IsCurrentSimulatedLocForcedToNoAdvance)
                {
                    if (!SimulateFineDummyTargetWithExplicitAdvance(EnumFanucUtilAdvanceMotion.NO_ADVANCE, null, null))
                    {
                        SimulationProcessFailed();
                        // The true/false values look reversed: false means more motion was started
                        // and the end is not final yet.
                        OlpUtilEnosReturnCode = true;
                    }
                    else
                    {
                        OlpUtilEnosReturnCode = false;
                    }
                }
                else
                {
                    // continue motion until reaching its full accuracy
                    RrsEngineServices.StartMotion();

                    // Call notification API with full acc
                    RegisterToLocationReachedNotification(TxRobotTargetReachAccuracy.FullAccuracy, null, null);
                    OlpUtilEnosReturnCode = false;
                }
            }

            ReportDebugNote("SimulationProcessEnded returned " + OlpUtilEnosReturnCode);
            return OlpUtilEnosReturnCode;
        }

        //=========================
        //! Get current target Id from RRS
        //! @return uint
        //! It is used in RSAD library
        protected override uint GetCurrentRrsTargetId()
        {
            // Specific case : current target is not reached yet
            uint iRrsTargetId = base.GetCurrentRrsTargetId();

            // An id of 0 means nothing has been reached yet, so it is not advanced even while
            // moving.
            if (iRrsTargetId > 0 && IsInMotion)
            {
                iRrsTargetId++;
            }

            return iRrsTargetId;
        }

        //=========================
        //! Simulate dummy fine target with explicit forced advance
        //! @param eAdvanceMotion AdvanceMotion Target advance value
        //! @param callback
        //! @param actionParams
        //! @return bool
        //! These fine targets are used in :
        //! 1) non-fly-by mode using advance 0 : because no other mean to end simulation with fly-by motions
        //! 2) fly-by mode using advance 1 : because no other mean to force full arrival before some motions
        //! 3) preserve explicit advance on all targets after move and teach. Depends on FanucUtil option
        protected bool SimulateFineDummyTargetWithExplicitAdvance(EnumFanucUtilAdvanceMotion eAdvanceMotion, OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams)
        {
            // Turn to MoveJ so that advance 0 prevents motion (no fly-by)
            try
            {
                // Frames are set first so the dummy target uses the current tool and object.
                m_motionParamsHandler.SetFrames();

                switch (eAdvanceMotion)
                {
                    case EnumFanucUtilAdvanceMotion.NO_ADVANCE:
                        {
                            m_motionParamsHandler.SelectMotionType(TxRRSMotionType.JointInterpolated);
                            m_motionParamsHandler.SetFullJointSpeed();
                        }
                        break;
                    case EnumFanucUtilAdvanceMotion.ADVANCE_ONE:
                        {
                            m_motionParamsHandler.SelectMotionType(m_motionParamsHandler.CurrentRrsParams.MotionType);
                            m_motionParamsHandler.SetSpeed(m_motionParamsHandler.CurrentRrsParams.MotionType);
                        }
                        break;
                }

                m_motionParamsHandler.SetFineZoneAndExplicitAdvance(eAdvanceMotion);
                m_motionParamsHandler.SetEquipmentNumber();

                // The dummy target is the current location again; only the zone, advance and speed
                // differ.
                if (!SetNextTarget(m_currentSimulatedLoc))
                {
                    return false;
                }

                // Move last parameter to last fine target
                if (m_onLocationWithTargetIdReachedDelegateData.Contains(m_targetId - 1))
                {
                    ArrayList paramArray = m_onLocationWithTargetIdReachedDelegateData[m_targetId - 1] as ArrayList;
                    m_onLocationWithTargetIdReachedDelegateData.Add(m_targetId, paramArray);
                    m_onLocationWithTargetIdReachedDelegateData.Remove(m_targetId - 1);
                }

                RrsEngineServices.StartMotion();

                RegisterToLocationReachedNotification(TxRobotTargetReachAccuracy.FullAccuracy, LastRrsTargetId, callback, actionParams);
            }
            catch
            {
                return false;
            }

            // These flags are set only on success; IsCurrentSimulatedLocForcedTo* read them.
            m_bIsFineDummyTarget = true;
            m_eFineDummyTargetAdvanceMotion = eAdvanceMotion;
            return true;
        }

        //=========================
        //! Is current simulated location a dummy target, and which advance does it have
        //! @param eAdvanceMotion advance out
        //! @return bool
        internal bool IsCurrentSimulatedLocFineDummyTarget(out EnumFanucUtilAdvanceMotion eAdvanceMotion)
        {
            eAdvanceMotion = m_eFineDummyTargetAdvanceMotion;
            return m_bIsFineDummyTarget;
        }

        //=========================
        //#! Members

        protected bool m_bIsFineDummyTarget;

        protected EnumFanucUtilAdvanceMotion m_eFineDummyTargetAdvanceMotion = EnumFanucUtilAdvanceMotion.DEFAULT_ADVANCE;
        protected EnumFanucUtilAdvanceMotion m_eCurrentSimulatedAdvanceMotion = EnumFanucUtilAdvanceMotion.DEFAULT_ADVANCE;

        protected CFanucUtilMotionParamsHandler m_motionParamsHandler;

        //=========================
        //! Restore RCS to default state
        //! @return bool
        private bool ResetRcs()
        {
            try
            {
                // Sends a user-defined Reset with value 0; any exception becomes false.
                RrsEngineServices.ModifyRCSData(TxRRSStorageType.UserDefined, "Reset", "0");
            }
            catch
            {
                return false;
            }

            return true;
        }

        //=========================
        //! Callback for location reached
        //! @param loc
        //! @param actionParams
        //! @return TxEuOlpUtil.EnumOlpUtilSimulationStatus
        private EnumOlpUtilSimulationStatus ContinueMotionUntilFullArrival(COlpUtilLocation loc, ArrayList actionParams)
        {
            // This restarts motion and waits again at full accuracy;
            // HandleAndExtractOnLocationReachedDelegate re-queues it until the last target is
            // reached.
            RrsEngineServices.StartMotion();

            // Call notification API with full acc
            RegisterToLocationReachedNotification(TxRobotTargetReachAccuracy.FullAccuracy, null, null);
            return EnumOlpUtilSimulationStatus.WAITING;
        }
    }
}
