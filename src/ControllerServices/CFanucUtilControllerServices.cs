using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Tecnomatix.Engineering;
using TxEuOlpUtil;

namespace TxEuFanucUtil.ControllerServices
{
	/// <summary>
	/// Lists robot models from the version folders under the module path for the RRS simulation
	/// engine.
	/// </summary>
	public abstract class CFanucUtilControllerServices: TxEuOlpUtil.COlpUtilControllerServices
	{
		//
		// DATA:
		//
        private const string C_STR_STANDARD_CFG = "standard.cfg";
        private const string C_STR_SPECIFIC_CFG = "specific.cfg";
        /// <summary>
        /// Standard types join version and model with a comma, e.g. "V5.20,S400-160".
        /// </summary>
        private const string C_STR_STANDARD_MANIP_FMT = "V{0},{1}";
        /// <summary>
        /// Specific types use '@' like the load dialog's "version@folder" value.
        /// </summary>
        private const string C_STR_SPECIFIC_MANIP_FMT = "V{0}@{1}";

		public CFanucUtilControllerServices(): base(TxEuOlpUtil.EnumOlpUtilSimulationEngine.ENUM_OLP_UTIL_SIMULATION_ENGINE_RRS)
		{
		}

	    /// <summary>
	    /// Return a list of possible manipulator types for this robot.
	    /// </summary>
	    /// <remarks>
	    /// <para>
	    /// Returns a list of possible manipulator types for this robot
	    /// in the format: VX.Y,abcdef or VX.Y@PATH_NAME where X.Y is
	    /// robot version, abcdef are numbers or letters for manipulator type
	    /// and PATH is the name of the virtual robot folder.		
	    /// </para>
	    /// </remarks>
	    /// <example>
	    /// <para>
	    /// Example: "V5.20,S400-160;V5.20,S420F145;V5.20,P3265"
	    /// </para>
	    /// </example>
		/// <returns>List of available robot model</returns>
	    public override string[] GetAvailableManipulatorTypes()
	    {
		    string sModulePath  = RobotSystem.RrsModulePathName;
		    // A missing module path yields an empty list without an error report.
		    if(sModulePath == null || Directory.Exists(sModulePath) == false)
		    {
			    return new string[0];
		    }
		    string sDataPath    = Path.Combine(sModulePath, "VERSION");
            if(Directory.Exists(sDataPath) == false)
            {
                // A missing VERSION folder is reported, unlike a missing module path.
                ReportError("FOLDER_NOT_FOUND", sDataPath);
                return new string[0];
            }

            string[] asVersionFolders   = Directory.GetDirectories(sDataPath);
            StringCollection oColRobots = new StringCollection();
		    foreach(string sFolder in asVersionFolders)
		    {
			    // The folder name is used as the version text, so the result has "V" prepended.
			    string sVersion = Path.GetFileName(sFolder);

			    //
			    // Ge the standard robot types from standard.cfg file (if exists)
			    //
			    StringCollection oColRobotTypes = GetRobotsFromConfigFile(sFolder, C_STR_STANDARD_CFG);
			    foreach(string sRobotType in oColRobotTypes)
			    {
				    oColRobots.Add(String.Format(C_STR_STANDARD_MANIP_FMT, sVersion, sRobotType));
			    }
				
			    //
			    // Ge the specific robot types from specific.cfg file (if exists)
			    //
			    oColRobotTypes = GetRobotsFromConfigFile(sFolder, C_STR_SPECIFIC_CFG);
			    foreach(string sRobotType in oColRobotTypes)
			    {
                    oColRobots.Add(String.Format(C_STR_SPECIFIC_MANIP_FMT, sVersion, sRobotType));
			    }
		    }
            string[] asRobots   = new string[oColRobots.Count];
            oColRobots.CopyTo(asRobots, 0);
            return asRobots;
	    }

        /// <summary>
        /// Returns every clean line of the config file, or an empty collection when the file cannot
        /// be opened.
        /// </summary>
        private StringCollection GetRobotsFromConfigFile(string sVersionFolder, string sConfigFile)
        {
            COlpUtilFileReader oConfigFile  = new COlpUtilFileReader(this);
            StringCollection oColRobots     = new StringCollection();
            if(oConfigFile.OpenFile(Path.Combine(sVersionFolder, sConfigFile)) == false)
            {
                return oColRobots;
            }
            oColRobots  = oConfigFile.AllCleanLines;
            oConfigFile.Close();
            return oColRobots;
        }
	}
}
