// Stand-in for the host program's RRS engine services (Tecnomatix.Engineering), the device that
// drives the robot controller simulation (RCS). Not the host's code: a plain stand-in that keeps
// what it is sent and moves through the targets, so that the library's code can run.
using System;
using System.Collections.Generic;

namespace Tecnomatix.Engineering
{
    public class TxRobotSimulationEngineServicesProvider
    {
        //=========================
        //! Raised by StartMotion when the robot reached or passed one target or more
        public event EventHandler TargetReached;

        public TxRRSMotionType MotionType { get; private set; }
        public double JointSpeed { get; private set; }
        public double CartesianPositionSpeed { get; private set; }
        public double CartesianOrientationSpeed { get; private set; }
        public double MotionTime { get; private set; }
        public double OverrideSpeed { get; private set; }
        public int PointAccuracy { get; private set; }
        public int AdvanceMotion { get; private set; }
        public TxFrame ReferenceFrame { get; private set; }
        public TxTransformation Tcpf { get; private set; }
        public Dictionary<string, string> RcsData { get; } = new Dictionary<string, string>();

        public void SelectMotionType(TxRRSMotionType eMotionType)
        {
            MotionType = eMotionType;
        }

        public void SetAllJointsSpeeds(double dPercent)
        {
            JointSpeed = dPercent;
        }

        public void SetCartesianPositionSpeed(double dSpeed)
        {
            CartesianPositionSpeed = dSpeed;
        }

        public void SetCartesianOrientationSpeed(int iOrientation, double dSpeed)
        {
            CartesianOrientationSpeed = dSpeed;
        }

        public void SetMotionTime(double dSeconds)
        {
            MotionTime = dSeconds;
        }

        //=========================
        //! The RCS refuses an override that is not a percentage above 0
        public void SetOverrideSpeed(double dPercent, TxRRSCorrectionType eCorrection)
        {
            if (dPercent <= 0 || dPercent > 100)
            {
                throw new ArgumentOutOfRangeException("dPercent", dPercent, "Override out of range");
            }
            OverrideSpeed = dPercent;
        }

        //=========================
        //! Accuracy 1 stops the robot on the target (fine); any other flies by it
        public void SelectPointAccuracy(int iAccuracy)
        {
            PointAccuracy = iAccuracy;
        }

        public void SetAdvanceMotion(int iAdvance)
        {
            AdvanceMotion = iAdvance;
        }

        public void SetReferenceFrameForRCS(TxFrame frame)
        {
            ReferenceFrame = frame;
        }

        public void SetSimulatedRobotTcpf(TxTransformation location)
        {
            Tcpf = location;
        }

        public void ModifyRCSData(TxRRSStorageType eStorage, string sName, string sValue)
        {
            RcsData[sName] = sValue;
        }

        //=========================
        //! Adds a target with the selected accuracy, the only thing the stand-in moves by; its id
        //! is its place in the list, from 1
        public uint SetNextTarget(string sTargetName)
        {
            m_aiTargetAccuracies.Add(PointAccuracy);
            return (uint)m_aiTargetAccuracies.Count;
        }

        //=========================
        //! Reaches every fine target and passes a fly-by one once a next target is there; a start
        //! with no new target runs the motion out to the last one
        public void StartMotion()
        {
            int iReachedBefore = m_iReachedCount;
            int iTargetCount = m_aiTargetAccuracies.Count;
            bool bNewTarget = iTargetCount > m_iStartedCount;
            m_iStartedCount = iTargetCount;
            while (m_iReachedCount < iTargetCount && (m_aiTargetAccuracies[m_iReachedCount] == C_POINT_ACCURACY_FINE
                || m_iReachedCount + 1 < iTargetCount || !bNewTarget))
            {
                m_iReachedCount++;
            }
            if (m_iReachedCount > iReachedBefore && TargetReached != null)
            {
                TargetReached(this, EventArgs.Empty);
            }
        }

        //=========================
        //! The id of the last target reached
        public uint GetCurrentTargetId()
        {
            if (m_iReachedCount == 0)
            {
                throw new InvalidOperationException("No target reached yet");
            }
            return (uint)m_iReachedCount;
        }

        private const int C_POINT_ACCURACY_FINE = 1;
        private List<int> m_aiTargetAccuracies = new List<int>();
        private int m_iReachedCount;
        private int m_iStartedCount;
    }
}
