// Stand-in for the off-line-programming framework's RRS simulation base class (TxEuOlpUtil), with
// the location, callback and status types it uses. Not the framework's code: a small working
// replacement written from its callers in src/, with a plain loop that hands on the reach events of
// the RCS.
using System;
using System.Collections;
using Tecnomatix.Engineering;

namespace TxEuOlpUtil
{
    public enum EnumOlpUtilSimulationStatus
    {
        FINISHED,
        WAITING
    }

    public delegate EnumOlpUtilSimulationStatus OlpUtilOnLocationReachedDelegate(COlpUtilLocation loc, ArrayList actionParams);

    public class COlpUtilConst
    {
        //=========================
        //! Tune version of the framework; -99999 and below simulate without RRS calls
        public static readonly int TuneVersion = 0;
    }

    //=========================
    //! A location of the robot program
    public class COlpUtilLocation
    {
        public COlpUtilLocation(string sName)
        {
            Name = sName;
        }

        public string Name { get; private set; }
    }

    //=========================
    //! A callback kept for a location, with its parameters
    public class COlpUtilOnLocationReachedDelegateData
    {
        public COlpUtilOnLocationReachedDelegateData(COlpUtilLocation loc, OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams)
        {
            Location = loc;
            Callback = callback;
            ActionParams = actionParams;
        }

        public COlpUtilLocation Location { get; private set; }
        public OlpUtilOnLocationReachedDelegate Callback { get; private set; }
        public ArrayList ActionParams { get; private set; }
    }

    //=========================
    //! Simulation of a robot program against the RCS
    public abstract class COlpUtilRrsSim
    {
        public COlpUtilRobotSystem RobotSystem { get; set; }
        public bool AutoTeach { get; set; }
        public bool IsParallelTask { get; set; }
        public bool HasSimulationBeenResetSinceLastStart { get; set; } = true;
        //=========================
        //! Set by the host when it moves to the last location of the program
        public bool IsLastLocation { get; set; }

        public bool IsInMotion
        {
            get { return m_bInMotion; }
        }

        public uint LastRrsTargetId
        {
            get { return m_targetId; }
        }

        public TxRobotSimulationEngineServicesProvider RrsEngineServices
        {
            get { return m_rrsEngineServices; }
            set
            {
                m_rrsEngineServices = value;
                m_rrsEngineServices.TargetReached += delegate { m_bLocationReachedDue = true; };
            }
        }

        public abstract COlpUtilLocation GetCurrentTargetLocation();
        public abstract EnumOlpUtilSimulationStatus PerformActionAtLocation(COlpUtilLocation loc, OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams);
        public abstract EnumOlpUtilSimulationStatus PerformActionAfterFullArrival(COlpUtilLocation loc, OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams);
        public abstract EnumOlpUtilSimulationStatus ForceFullArrival();
        public abstract void OnEventReached(int eventId);
        public abstract bool IsRCSTurnedOffForNonSimulationActionsSupported();
        //=========================
        //! @return false when more motion was started and the end is not final yet
        protected abstract bool SimulationProcessEnded();

        public virtual void Start()
        {
            HasSimulationBeenResetSinceLastStart = false;
        }

        //=========================
        //! The callbacks of the targets reached become pending and run, until one waits for more motion
        public virtual void OnLocationReached()
        {
            ArrayList aReachedIds = new ArrayList();
            foreach (uint iTargetId in m_onLocationWithTargetIdReachedDelegateData.Keys)
            {
                if (iTargetId <= m_rrsCurrentTargetId)
                {
                    aReachedIds.Add(iTargetId);
                }
            }
            aReachedIds.Sort();
            foreach (uint iTargetId in aReachedIds)
            {
                m_pendingOnLocationReachDelegateDataArray.AddRange((ArrayList)m_onLocationWithTargetIdReachedDelegateData[iTargetId]);
                m_onLocationWithTargetIdReachedDelegateData.Remove(iTargetId);
            }

            do
            {
                COlpUtilOnLocationReachedDelegateData data = HandleAndExtractOnLocationReachedDelegate();
                if (data != null && data.Callback(data.Location, data.ActionParams) == EnumOlpUtilSimulationStatus.WAITING)
                {
                    return;
                }
            }
            while (m_pendingOnLocationReachDelegateDataArray.Count > 0);
        }

        //=========================
        //! The host's loop: hands each reach event of the RCS to OnLocationReached, and at the last
        //! location, with no event left, ends the simulation
        public void ProcessRcsEvents()
        {
            while (!m_bSimulationEnded)
            {
                if (m_bLocationReachedDue)
                {
                    m_bLocationReachedDue = false;
                    OnLocationReached();
                }
                else if (!IsLastLocation)
                {
                    return;
                }
                else if (SimulationProcessEnded())
                {
                    m_bSimulationEnded = true;
                }
                else if (!m_bLocationReachedDue)
                {
                    return;
                }
            }
        }

        public void ReportDebugNote(string sFormat, params object[] args)
        {
            Console.WriteLine("debug: " + sFormat, args);
        }

        public void ReportWarning(string sMessageId, params object[] args)
        {
            Console.WriteLine("WARNING {0}: {1}", sMessageId, String.Join(", ", args));
        }

        public void ReportError(string sMessageId, params object[] args)
        {
            Console.WriteLine("ERROR {0}: {1}", sMessageId, String.Join(", ", args));
        }

        //=========================
        //! The first pending callback, taken from the list; null when none is pending
        protected virtual COlpUtilOnLocationReachedDelegateData HandleAndExtractOnLocationReachedDelegate()
        {
            if (m_pendingOnLocationReachDelegateDataArray.Count == 0)
            {
                return null;
            }
            COlpUtilOnLocationReachedDelegateData data = (COlpUtilOnLocationReachedDelegateData)m_pendingOnLocationReachDelegateDataArray[0];
            m_pendingOnLocationReachDelegateDataArray.RemoveAt(0);
            return data;
        }

        protected virtual uint GetCurrentRrsTargetId()
        {
            return m_rrsCurrentTargetId;
        }

        //=========================
        //! Records the target id that the RCS gave the location
        protected void AddTarget(uint iTargetId, COlpUtilLocation loc)
        {
            m_targetId = iTargetId;
            m_locationsByTargetId[iTargetId] = loc;
            m_targetIdsByLocation[loc] = iTargetId;
        }

        protected COlpUtilLocation GetLocationFromTargetId(uint iTargetId)
        {
            return (COlpUtilLocation)m_locationsByTargetId[iTargetId];
        }

        //=========================
        //! The last target id of the location; 0 when it was not sent
        protected uint GetTargetIdFromLocation(COlpUtilLocation loc)
        {
            object oTargetId = m_targetIdsByLocation[loc];
            return oTargetId == null ? 0 : (uint)oTargetId;
        }

        protected void AddLocationReachedCallback(uint iTargetId, OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams)
        {
            if (!m_onLocationWithTargetIdReachedDelegateData.Contains(iTargetId))
            {
                m_onLocationWithTargetIdReachedDelegateData.Add(iTargetId, new ArrayList());
            }
            ((ArrayList)m_onLocationWithTargetIdReachedDelegateData[iTargetId]).Add(
                new COlpUtilOnLocationReachedDelegateData(GetLocationFromTargetId(iTargetId), callback, actionParams));
        }

        //=========================
        //! Waits for the RCS to reach the last target sent
        protected void RegisterToLocationReachedNotification(TxRobotTargetReachAccuracy eAccuracy, OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams)
        {
            RegisterToLocationReachedNotification(eAccuracy, m_targetId, callback, actionParams);
        }

        protected void RegisterToLocationReachedNotification(TxRobotTargetReachAccuracy eAccuracy, uint iTargetId, OlpUtilOnLocationReachedDelegate callback, ArrayList actionParams)
        {
            m_bInMotion = true;
            if (callback != null)
            {
                AddLocationReachedCallback(iTargetId, callback, actionParams);
            }
        }

        protected bool SetRobotInitialPosition(bool bUpdateDisplay)
        {
            ReportDebugNote("Robot initial position set");
            return true;
        }

        protected void SimulationProcessFailed()
        {
            ReportError("SIMULATION_FAILED");
            m_bSimulationEnded = true;
        }

        protected COlpUtilLocation m_currentSimulatedLoc;
        protected bool m_currentSimulatedLocForcedToFullArrival;
        protected uint m_targetId;
        protected uint m_rrsCurrentTargetId;
        protected bool m_bInMotion;
        protected bool m_bIsAtFlyByTargetReachedEvent = false;
        protected Hashtable m_onLocationWithTargetIdReachedDelegateData = new Hashtable();
        protected ArrayList m_pendingOnLocationReachDelegateDataArray = new ArrayList();

        private TxRobotSimulationEngineServicesProvider m_rrsEngineServices;
        private Hashtable m_locationsByTargetId = new Hashtable();
        private Hashtable m_targetIdsByLocation = new Hashtable();
        private bool m_bLocationReachedDue;
        private bool m_bSimulationEnded;
    }
}
