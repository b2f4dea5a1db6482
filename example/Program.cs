// The example: the host's part of each job, in a console program.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using Tecnomatix.Engineering;
using TxEuFanucUtil.Common;
using TxEuFanucUtil.RobotSetup;
using TxEuOlpUtil;

namespace Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            // A command is taken only when an argument follows it, so args[1] exists below; "list"
            // alone prints the usage and returns 1.
            string sCommand = args.Length > 1 ? args[0] : "";
            if (sCommand == "list")
            {
                CExampleControllerServices services = new CExampleControllerServices();
                services.RobotSystem = new COlpUtilRobotSystem { RrsModulePathName = args[1] };
                foreach (string sManipulatorType in services.GetAvailableManipulatorTypes())
                {
                    Console.WriteLine(sManipulatorType);
                }
            }
            else if (sCommand == "load-machine-data")
            {
                // The stored manipulator type is optional; "" when it is not given.
                LoadMachineData(args[1], args.Length > 2 ? args[2] : "");
            }
            else if (sCommand == "simulate")
            {
                // Auto-teach is on only when the third argument is exactly "--auto-teach".
                Simulate(args[1], args.Length > 2 && args[2] == "--auto-teach");
            }
            else
            {
                Console.WriteLine("usage: Example.exe list <RCS module folder>");
                Console.WriteLine("       Example.exe load-machine-data <robot area folder> [<stored manipulator type>]");
                Console.WriteLine("       Example.exe simulate <program file> [--auto-teach]");
                return 1;
            }
            return 0;
        }

        //=========================
        //! The toolbar's "Load Machine data" on a robot whose RCS robot area is sRobotArea
        private static void LoadMachineData(string sRobotArea, string sManipulatorType)
        {
            COlpUtilRobotSystem robotSystem = new COlpUtilRobotSystem { RrsRobotPathName = sRobotArea };
            robotSystem.Controller.ManipulatorType = sManipulatorType;
            COlpUtilApplicationLayer app = new COlpUtilApplicationLayer(robotSystem);
            // Runs the toolbar button's handler directly, with empty event arguments in place of a
            // click.
            new CFanucUtilRobotSetup(app).LoadMachineDataClickCb(app, EventArgs.Empty);
            Console.WriteLine("ManipulatorType: {0}", robotSystem.Controller.ManipulatorType);
            Console.WriteLine("RCS restarted {0} time(s), terminated {1} time(s)", robotSystem.RcsRestartCount, robotSystem.RcsTerminateCount);
        }

        //=========================
        //! Runs the program file's locations against the RCS: one action at the first location, and
        //! a forced full arrival at the first fly-by location
        private static void Simulate(string sProgramFile, bool bAutoTeach)
        {
            COlpUtilRobotSystem robotSystem = new COlpUtilRobotSystem();
            TxRobotSimulationEngineServicesProvider rrsEngineServices = new TxRobotSimulationEngineServicesProvider();
            COlpUtilRrsHandler rrsHandler = new COlpUtilRrsHandler();
            CExampleRrsSim sim = new CExampleRrsSim(robotSystem, rrsEngineServices, rrsHandler);
            // Set before Start, so the simulation starts with it.
            sim.AutoTeach = bAutoTeach;
            sim.Start();

            COlpUtilFileReader oProgramFile = new COlpUtilFileReader(sim);
            // A missing file is reported and ends the run before any motion.
            if (!oProgramFile.OpenFile(sProgramFile))
            {
                sim.ReportError("FILE_NOT_FOUND", sProgramFile);
                return;
            }
            // One trimmed, non-blank line per location; all lines are read before the file is
            // closed.
            StringCollection asLines = oProgramFile.AllCleanLines;
            oProgramFile.Close();

            // Makes the forced full arrival happen at the first fly-by location only.
            bool bForcedFullArrival = false;
            for (int i = 0; i < asLines.Count; i++)
            {
                // A line with fewer than eight fields, an unknown enum name or a bad number throws
                // here.
                CExampleLocation loc = ParseLocation(asLines[i], robotSystem);
                Console.WriteLine("== {0}", asLines[i]);
                // Only the last line gets true, so ProcessRcsEvents may end the simulation only
                // there.
                sim.Move(loc, i == asLines.Count - 1);
                if (i == 0)
                {
                    // Called after Move, once the first location has been sent as a target.
                    sim.PerformActionAtLocation(loc, PrintAction, new ArrayList { "action at " + loc.Name });
                }
                if (loc.FlyBy && !bForcedFullArrival)
                {
                    Console.WriteLine("ForceFullArrival: {0}", sim.ForceFullArrival());
                    bForcedFullArrival = true;
                }
                // Hands on the reach events raised by Move's StartMotion; before the last location
                // it returns as soon as none is due.
                sim.ProcessRcsEvents();
                Console.WriteLine("RCS: motion {0}, joint {1}%, cartesian {2}mm/s, orientation {3:f3}rad/s, time {4}s, override {5}%, accuracy {6}, advance {7}, tool {8}, object {9}",
                    rrsEngineServices.MotionType, rrsEngineServices.JointSpeed, rrsEngineServices.CartesianPositionSpeed,
                    rrsEngineServices.CartesianOrientationSpeed, rrsEngineServices.MotionTime, rrsEngineServices.OverrideSpeed,
                    rrsEngineServices.PointAccuracy, rrsEngineServices.AdvanceMotion, rrsHandler.SelectedToolId, rrsHandler.SelectedObjectId);
            }
        }

        //=========================
        //! A program line: name, motion type, speed, speed type, FINE or CNT, advance (0, 1 or -),
        //! user frame, tool; "world" and "toolframe" name the robot's own frames
        public static CExampleLocation ParseLocation(string sLine, COlpUtilRobotSystem robotSystem)
        {
            // A null separator array splits on whitespace, and empty entries are dropped, so runs
            // of spaces or tabs count as one separator.
            string[] asFields = sLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            CExampleLocation loc = new CExampleLocation(asFields[0]);
            // Case-insensitive: "linear" gives Linear.
            loc.MotionType = (TxRRSMotionType)Enum.Parse(typeof(TxRRSMotionType), asFields[1], true);
            // Invariant culture, so "12.5" reads the same in every locale.
            loc.Speed = Double.Parse(asFields[2], CultureInfo.InvariantCulture);
            loc.SpeedType = (EnumFanucUtilCartSpeedType)Enum.Parse(typeof(EnumFanucUtilCartSpeedType), asFields[3], true);
            // Any value but CNT, in any case, gives a fine location.
            loc.FlyBy = asFields[4].ToUpperInvariant() == "CNT";
            // "0" and "1" pick the explicit advances; "-" or any other text gives the default
            // advance.
            loc.Advance = asFields[5] == "0" ? EnumFanucUtilAdvanceMotion.NO_ADVANCE
                : asFields[5] == "1" ? EnumFanucUtilAdvanceMotion.ADVANCE_ONE : EnumFanucUtilAdvanceMotion.DEFAULT_ADVANCE;
            // Any other name makes a new frame that carries just that name.
            loc.UFrame = asFields[6] == "world" ? robotSystem.RrsWorldFrame : new TxFrame(asFields[6]);
            loc.Tool = new COlpUtilWorkToolOrFrame(asFields[7] == "toolframe" ? robotSystem.Toolframe : new TxFrame(asFields[7]));
            return loc;
        }

        private static EnumOlpUtilSimulationStatus PrintAction(COlpUtilLocation loc, ArrayList actionParams)
        {
            Console.WriteLine("{0} run", actionParams[0]);
            // FINISHED lets OnLocationReached go on to the next pending callback; WAITING would
            // stop it there.
            return EnumOlpUtilSimulationStatus.FINISHED;
        }
    }
}
