// Stand-in for the off-line-programming framework's controller services base class (TxEuOlpUtil).
// Not the framework's code: a small working replacement written from its callers in src/.
using System;

namespace TxEuOlpUtil
{
    public enum EnumOlpUtilSimulationEngine
    {
        ENUM_OLP_UTIL_SIMULATION_ENGINE_RRS
    }

    //=========================
    //! Services of a robot controller, derived by each controller library
    public abstract class COlpUtilControllerServices
    {
        public COlpUtilControllerServices(EnumOlpUtilSimulationEngine eSimulationEngine)
        {
        }

        //=========================
        //! The robot that the host sets up the services for
        public COlpUtilRobotSystem RobotSystem { get; set; }

        public abstract string[] GetAvailableManipulatorTypes();

        //=========================
        //! Shows the message id with its arguments on the console
        public void ReportError(string sMessageId, params object[] args)
        {
            Console.WriteLine("ERROR {0}: {1}", sMessageId, String.Join(", ", args));
        }
    }
}
