// Stand-in for the host program's API (namespace Tecnomatix.Engineering): the frames,
// transformations, controller and RRS enums that src/ and the example call. Not the host's code:
// plain types that let the library run outside the host.
namespace Tecnomatix.Engineering
{
    //=========================
    //! Motion types of the RCS; Undefined is one the FANUC library does not support
    public enum TxRRSMotionType
    {
        JointInterpolated,
        Linear,
        Circular,
        Spline,
        Undefined
    }

    public enum TxRRSStorageType
    {
        UserDefined
    }

    public enum TxRRSCorrectionType
    {
        Raw
    }

    public enum TxRobotTargetReachAccuracy
    {
        FullAccuracy
    }

    //=========================
    //! A location in space; the stand-in holds no values, only its identity
    public class TxTransformation
    {
    }

    //=========================
    //! A named frame with its location
    public class TxFrame
    {
        public TxFrame(string sName)
        {
            Name = sName;
            AbsoluteLocation = new TxTransformation();
        }

        public string Name { get; private set; }
        public TxTransformation AbsoluteLocation { get; set; }
    }

    //=========================
    //! The robot controller of an RRS robot, keeping its manipulator type
    public interface ITxRobotRRSController
    {
        string ManipulatorType { get; set; }
    }

    public class TxRobotRRSController : ITxRobotRRSController
    {
        public string ManipulatorType { get; set; }
    }
}
