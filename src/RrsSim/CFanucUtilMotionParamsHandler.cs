/*
 * Shared base that turns simulated robot motion settings into RRS engine calls. Subclasses supply
 * the fly-by state, default parameters, frames and per-motion-type speed. This class sets fine
 * zone, explicit advance, speeds, override and motion type, and maps frames and tools to OBJECT[n]
 * and TOOL[n] identifiers. CFanucUtilRrsSim owns an instance and drives it, for a fine dummy
 * target calling SetFrames, SelectMotionType, a speed setter, SetFineZoneAndExplicitAdvance and
 * SetEquipmentNumber in that order. State kept in m_currentRrsParams is updated by SetFineZone and
 * SelectMotionType, so later calls can reuse the last motion type.
 */
using System;
using Tecnomatix.Engineering;
using TxEuFanucUtil.Common;
using TxEuOlpUtil;

namespace TxEuFanucUtil.RrsSim
{
    //=========================
    //! Class motion params handler interface
    public abstract class CFanucUtilMotionParamsHandler
    {
        //=========================
        //! Constructor
        public CFanucUtilMotionParamsHandler(CFanucUtilRrsSim app, COlpUtilRrsHandler rrsHandler)
        {
            m_app = app;
            m_rrsHandler = rrsHandler;
        }

        //=========================
        //! Abstract methods
        protected abstract bool GetCurrFlyByMode();
        public abstract void SetDefaultRrsMotionParams();
        public abstract void SetFrames();
        public abstract void SetSpeed(TxRRSMotionType motionType);

        //=========================
        //! Virtual properties
        public virtual bool CurrFlyByMode
        {
            // Reads through the abstract hook on every access, so nothing is cached;
            // CFanucUtilRrsSim.ForceFullArrival only forces a fine dummy target while this is
            // true.
            get { return GetCurrFlyByMode(); }
        }

        //=========================
        //! Get robot to abort its current motion
        //! @return bool
        public bool AbortMotion()
        {
            // Any exception from the RCS data write is swallowed and becomes false;
            // CFanucUtilRrsSim.Start reports a warning in that case and carries on.
            try
            {
                m_app.RrsEngineServices.ModifyRCSData(TxRRSStorageType.UserDefined, "AbortMotion", "");
            }
            catch
            {
                return false;
            }

            return true;
        }

        //=========================
        //! Set full joint speed (100%)
        //! @return void
        public void SetFullJointSpeed()
        {
            m_app.ReportDebugNote("Set Full Joint Speed (100%)");
            // Sets 100 for all joints regardless of any earlier SetSpeed call; the NO_ADVANCE
            // dummy target pairs this with JointInterpolated motion.
            m_app.RrsEngineServices.SetAllJointsSpeeds(100.0);
        }

        //=========================
        //! Set fine zone and explicit advance motion parameter
        //! @param eAdvanceMotion AdvanceMotion value
        //! @return void
        public void SetFineZoneAndExplicitAdvance(EnumFanucUtilAdvanceMotion eAdvanceMotion)
        {
            // The fine zone is always selected first, which also clears FlyBy in the stored
            // parameters. Only NO_ADVANCE and ADVANCE_ONE then send an advance value, so
            // DEFAULT_ADVANCE or any other value sends no advance call at all.
            SetFineZone();

            switch (eAdvanceMotion)
            {
                case EnumFanucUtilAdvanceMotion.NO_ADVANCE:
                    m_app.ReportDebugNote("Set Advance Motion 0");
                    m_app.RrsEngineServices.SetAdvanceMotion((int)EnumFanucUtilAdvanceMotion.NO_ADVANCE);
                    break;

                case EnumFanucUtilAdvanceMotion.ADVANCE_ONE:
                    m_app.ReportDebugNote("Set Advance Motion 1");
                    m_app.RrsEngineServices.SetAdvanceMotion((int)EnumFanucUtilAdvanceMotion.ADVANCE_ONE);
                    break;
            }
        }

        //=========================
        //! Set fine zone
        //! @return void
        public void SetFineZone()
        {
            m_app.ReportDebugNote("Set Zone Fine");
            // Recording FlyBy false keeps m_currentRrsParams consistent with the fine accuracy
            // selected just below.
            m_currentRrsParams.FlyBy = false;
            m_app.RrsEngineServices.SelectPointAccuracy(C_RRS_POINT_ACCURACY_FINE);
        }

        //=========================
        //! Set speed
        public void SetSpeed(double dSpeed, TxRRSMotionType motionType, EnumFanucUtilCartSpeedType cartSpeedType)
        {
            // Nothing is sent when dSpeed equals -999999.270471. Otherwise TIME means a motion
            // time in seconds for any motion type, and joint motion otherwise takes a percentage
            // for all joints. Cartesian motion takes mm/s, or for ROTATIONAL degrees per second
            // converted to radians per second.
            if (dSpeed != -999999.270471)
            {
                if (motionType == TxRRSMotionType.JointInterpolated)
                {
                    if (cartSpeedType == EnumFanucUtilCartSpeedType.TIME)
                    {
                        m_app.ReportDebugNote("Set Motion Time {0}s", dSpeed);
                        m_app.RrsEngineServices.SetMotionTime(dSpeed);
                    }
                    else
                    {
                        m_app.ReportDebugNote("Set Joint Speed {0}%", dSpeed);
                        m_app.RrsEngineServices.SetAllJointsSpeeds(dSpeed);
                    }
                }
                else
                {
                    if (cartSpeedType == EnumFanucUtilCartSpeedType.TIME)
                    {
                        m_app.ReportDebugNote("Set Motion Time {0}s", dSpeed);
                        m_app.RrsEngineServices.SetMotionTime(dSpeed);
                    }
                    else
                    {
                        // A value of -1.0 only changes the debug text; the same value is still
                        // passed to the position or orientation setter below.
                        if (dSpeed == -1.0)
                        {
                            m_app.ReportDebugNote("Set Cartesian Speed max_speed");
                        }
                        else
                        {
                            if (cartSpeedType == EnumFanucUtilCartSpeedType.ROTATIONAL)
                            {
                                m_app.ReportDebugNote("Set Cartesian Orientation Speed {0:f3}rad/s", COlpUtilMath.DegToRad(dSpeed));
                            }
                            else
                            {
                                m_app.ReportDebugNote("Set Cartesian Speed {0}mm/s", dSpeed);
                            }
                        }

                        // Example: ROTATIONAL with dSpeed 90 logs and sends DegToRad(90), about
                        // 1.571 rad/s.
                        if (cartSpeedType == EnumFanucUtilCartSpeedType.ROTATIONAL)
                        {
                            m_app.RrsEngineServices.SetCartesianOrientationSpeed(0, COlpUtilMath.DegToRad(dSpeed));
                        }
                        else
                        {
                            m_app.RrsEngineServices.SetCartesianPositionSpeed(dSpeed);
                        }
                    }
                }
            }
        }

        //=========================
        //! Get appropriate current motion type
        //! @return Tecnomatix.Engineering.TxRRSMotionType
        public virtual Tecnomatix.Engineering.TxRRSMotionType GetCurrMotionType(
            Tecnomatix.Engineering.TxRRSMotionType motionType)
        {
            EnumFanucUtilAdvanceMotion eAdvance;
            // A fine dummy target sent with NO_ADVANCE always moves joint-interpolated, overriding
            // the requested type; this matches the JointInterpolated selection CFanucUtilRrsSim
            // makes for that target.
            if (m_app.IsCurrentSimulatedLocFineDummyTarget(out eAdvance) && (eAdvance == EnumFanucUtilAdvanceMotion.NO_ADVANCE))
            {
                return TxRRSMotionType.JointInterpolated;
            }

            // Types other than joint, linear, circular and spline are reported and downgraded to
            // joint, and the spline check below still runs. Example: Circular passes unchanged,
            // while Spline with AutoTeach set returns Linear.
            if (motionType != TxRRSMotionType.JointInterpolated
                && motionType != TxRRSMotionType.Linear
                && motionType != TxRRSMotionType.Circular
                && motionType != TxRRSMotionType.Spline)
            {
                m_app.ReportError("UNSUPPORTED_MOTION_TYPE_USING_PTP", motionType.ToString());
                motionType = TxRRSMotionType.JointInterpolated;
            }

            // auto teach mode - spline motion is replaced by linear motion
            if (motionType == TxRRSMotionType.Spline && m_app.AutoTeach)
            {
                motionType = TxRRSMotionType.Linear;
            }

            return motionType;
        }

        //=========================
        //! Set speed override
        //! @param dOverridePercent Override percent
        //! @return void
        public void SetSpeedOverride(double dOverridePercent)
        {
            m_app.ReportDebugNote("Set Speed Override {0} %", dOverridePercent);
            try
            {
                // A failure is reported with the percent, the Raw correction type and the RRS
                // message, and is not rethrown to the caller.
                m_app.RrsEngineServices.SetOverrideSpeed(dOverridePercent, TxRRSCorrectionType.Raw);
            }
            catch (Exception ex)
            {
                string strMessage = m_app.RobotSystem.GetRrsExceptionMessage(ex);
                m_app.ReportError("RRS_SET_OVERRIDE_SPEED_FAILED", COlpUtilMisc.DoubleToString(dOverridePercent), TxRRSCorrectionType.Raw, strMessage);
            }

        }

        /// <summary>
        /// Sends the type to the engine and then records it, so CurrentRrsParams.MotionType holds
        /// the last selected type, which CFanucUtilRrsSim reuses for ADVANCE_ONE dummy targets. If
        /// the engine call throws, the stored type is left unchanged.
        /// </summary>
        public void SelectMotionType(Tecnomatix.Engineering.TxRRSMotionType eMotionType)
        {
            m_app.ReportDebugNote("SelectMotionType " + eMotionType);
            m_app.RrsEngineServices.SelectMotionType(eMotionType);
            m_currentRrsParams.MotionType = eMotionType;
        }
        //========================================
        //! Method to set the object reference frame: sets the parameters for the frame
        //! for the workobject
        //! @param uframe
        //! @return void
        protected void SetObjectFrame(TxFrame uframe)
        {
            // World frame
            if (uframe == m_app.RobotSystem.RrsWorldFrame)
            {
                // The RRS world frame becomes the RCS reference frame directly; any other frame
                // goes through the handler with the world frame's absolute location and its OBJECT
                // id.
                m_app.RrsEngineServices.SetReferenceFrameForRCS(uframe);
            }
            else
            {
                m_rrsHandler.SetObjectFrame(uframe, m_app.RobotSystem.RrsWorldFrame.AbsoluteLocation, GetObjectId(uframe));
            }

        }

        //========================================
        //! Method to set the tool reference frame
        //! @param utool
        //! @return void
        protected void SetTcpf(COlpUtilWorkToolOrFrame utool)
        {
            // Toolframe
            if (utool.IsFrame && utool.Frame == m_app.RobotSystem.Toolframe)
            {
                ((TxRobotSimulationEngineServicesProvider)m_app.RrsEngineServices).SetSimulatedRobotTcpf(utool.AbsoluteLocation);
                // The robot system's TCPF object is moved to the same location as the simulated
                // TCPF set just above, keeping the two in step; the cast above requires the engine
                // services to be a TxRobotSimulationEngineServicesProvider.
                m_app.RobotSystem.TCPF.AbsoluteLocation = utool.AbsoluteLocation;
            }
            else
            {
                // Any other tool, including a frame that is not the robot's tool frame, is sent
                // through the handler with its TOOL id.
                m_rrsHandler.SetTCPF(utool, GetToolId(utool));
            }

        }

        //========================================
        //! Method to select the tool and object work frames
        //! @return void
        protected void SelectWorkFrames()
        {
            // Select in RRS the workframe
            m_rrsHandler.SelectWorkFrames(GetToolId(m_currentRrsParams.ToolFrame), C_RRS_NOT_CHANGED);

            // Tool and object are selected in separate handler calls, each passing NOT_CHANGED for
            // the other slot; a RemoteUFrame, when set, takes precedence over UFrame.
            if (m_currentRrsParams.RemoteUFrame != null)
            {
                m_rrsHandler.SelectWorkFrames(C_RRS_NOT_CHANGED, GetObjectId(m_currentRrsParams.RemoteUFrame));
            }
            else
            {
                m_rrsHandler.SelectWorkFrames(C_RRS_NOT_CHANGED, GetObjectId(m_currentRrsParams.UFrame));
            }

        }

        //========================================
        //! Virtual method to get the current RRS object identifier (object[1])
        //! @param oUFrame
        //! @return string
        protected virtual string GetObjectId(TxFrame oUFrame)
        {
            // A null frame, or a trailing number below zero, gives OBJECT[1], and the RRS world
            // frame gives OBJECT[0]. Any other frame uses its trailing number, so a trailing
            // number of 3 gives OBJECT[3].
            if (oUFrame == null)
            {
                return C_RRS_DEFAULT_OBJECT_ID;
            }

            int iObjectId;

            // World frame
            if (oUFrame == m_app.RobotSystem.RrsWorldFrame)
            {
                iObjectId = 0;
            }
            else
            {
                iObjectId = COlpUtilMisc.GetTrailingNumber(oUFrame.Name);
                if (iObjectId < 0)
                {
                    return C_RRS_DEFAULT_OBJECT_ID;
                }
            }

            return string.Format(C_RRS_OBJECT_ID_FMT, (iObjectId).ToString());
        }
        /// <summary>
        /// Empty by default; CFanucUtilRrsSim calls it after fine zone and advance are set for a
        /// dummy target, so an override can add settings at that point.
        /// </summary>
        protected internal virtual void SetEquipmentNumber()
        {

        }
        /// <summary>
        /// Returns a copy of the struct, so callers can read frames, fly-by and motion type, but
        /// changes to the returned value never reach m_currentRrsParams.
        /// </summary>
        internal tFanucUtilRrsParams CurrentRrsParams
        {
            get { return m_currentRrsParams; }
        }
        //=========================
        //! Parameter constants
        protected const int C_RRS_POINT_ACCURACY_FINE = 1;
        protected const string C_RRS_PARAM_TRUE = "TRUE";
        protected const string C_RRS_PARAM_FALSE = "FALSE";
        protected const string C_RRS_PARAM_USE_CONFIG = "$GROUP[1].$USE_CONFIG";

        private const string C_RRS_TOOL_ID_FMT = "TOOL[{0}]";
        protected const string C_RRS_OBJECT_ID_FMT = "OBJECT[{0}]";

        private const string C_RRS_DEFAULT_TOOL_ID = "TOOL[1]";
        private const string C_RRS_DEFAULT_OBJECT_ID = "OBJECT[1]";
        private const string C_RRS_NOT_CHANGED = "NOT_CHANGED";

        public const double C_DBL_WELD_SPEED_EMPTY = -2;

        //! Members
        protected CFanucUtilRrsSim m_app;
        protected COlpUtilRrsHandler m_rrsHandler;
        /// <summary>
        /// In this class only SetFineZone and SelectMotionType write it, and SelectWorkFrames reads
        /// its frames; being protected, its frames are left for subclasses to fill.
        /// </summary>
        protected tFanucUtilRrsParams m_currentRrsParams;

        //=========================
        //! Get the current RRS tool identifier (tool[1])
        //! @param oUTool
        //! @return string
        private string GetToolId(COlpUtilWorkToolOrFrame oUTool)
        {
            // Same mapping as GetObjectId but for tools: null or a negative trailing number gives
            // TOOL[1], the robot's tool frame gives TOOL[0], otherwise TOOL[n]; it is private and
            // cannot be overridden.
            if (oUTool == null)
            {
                return C_RRS_DEFAULT_TOOL_ID;
            }

            int iToolId;

            // Toolframe
            if (oUTool.IsFrame && oUTool.Frame == m_app.RobotSystem.Toolframe)
            {
                iToolId = 0;
            }
            else
            {
                iToolId = COlpUtilMisc.GetTrailingNumber(oUTool.Name);
                if (iToolId < 0)
                {
                    return C_RRS_DEFAULT_TOOL_ID;
                }
            }

            return string.Format(C_RRS_TOOL_ID_FMT, (iToolId).ToString());
        }

        //=========================
        //! CurrentRrsParams
        //! @struct
        protected internal struct tFanucUtilRrsParams
        {
            public TxFrame UFrame;
            public COlpUtilWorkToolOrFrame ToolFrame;
            public TxFrame RemoteUFrame;
            public bool FlyBy;
            public TxRRSMotionType MotionType;
        }
    }
}
