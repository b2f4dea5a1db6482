// Stand-in for the off-line-programming framework's robot system (TxEuOlpUtil), with a plain
// stand-in for the host's RCS module that keeps its state. Not the framework's code: written from
// its callers in src/; the directory work is done for real.
using System;
using System.IO;
using Tecnomatix.Engineering;

namespace TxEuOlpUtil
{
    //=========================
    //! The simulated robot: its RRS folders, controller, frames and RCS
    public class COlpUtilRobotSystem
    {
        //=========================
        //! Folder of the RCS module, set by the host
        public string RrsModulePathName { get; set; }
        //=========================
        //! Robot area of the RCS, where virtual robot folders are copied, set by the host
        public string RrsRobotPathName { get; set; }
        public ITxRobotRRSController Controller { get; } = new TxRobotRRSController();
        public TxFrame RrsWorldFrame { get; } = new TxFrame("world");
        public TxFrame Toolframe { get; } = new TxFrame("toolframe");
        public TxFrame TCPF { get; } = new TxFrame("TCPF");

        //=========================
        //! The host's option that keeps the RCS off outside simulation
        public bool RcsTurnedOffForNonSimulationActions { get; set; }
        public bool IsRcsRunning { get; private set; }
        public int RcsRestartCount { get; private set; }
        public int RcsTerminateCount { get; private set; }

        public bool IsRCSTurnedOffForNonSimulationActions()
        {
            return RcsTurnedOffForNonSimulationActions;
        }

        public void RestartRcs()
        {
            IsRcsRunning = true;
            RcsRestartCount++;
        }

        public void TerminateRcs()
        {
            IsRcsRunning = false;
            RcsTerminateCount++;
        }

        public string GetRrsExceptionMessage(Exception e)
        {
            return e.Message;
        }

        public void CreateDirectory(string sPath)
        {
            Directory.CreateDirectory(sPath);
        }

        //=========================
        //! Copies the whole tree of sSource into sTarget
        public void CopyDirectory(string sSource, string sTarget)
        {
            Directory.CreateDirectory(sTarget);
            foreach (string sFile in Directory.GetFiles(sSource))
            {
                File.Copy(sFile, Path.Combine(sTarget, Path.GetFileName(sFile)), true);
            }
            foreach (string sFolder in Directory.GetDirectories(sSource))
            {
                CopyDirectory(sFolder, Path.Combine(sTarget, Path.GetFileName(sFolder)));
            }
        }

        public void DeleteDirectory(string sPath, bool bRecursive)
        {
            Directory.Delete(sPath, bRecursive);
        }
    }
}
