/*
 * Checks how the example controller services turn a robot module's VERSION folder into manipulator
 * type names, and what they report when that folder is missing. Each test gets its own temporary
 * module folder from the base class, builds services on it and compares the returned array or the
 * captured console text.
 */
using System.IO;
using Example;
using TxEuOlpUtil;
using Xunit;

namespace TxEuFanucUtil.Tests
{
    public class CControllerServicesTests : CFolderTest
    {
        /// <summary>
        /// A fresh robot system per call, whose module path is the given folder, so the tests share
        /// no state.
        /// </summary>
        private static CExampleControllerServices Services(string sModulePath)
        {
            CExampleControllerServices services = new CExampleControllerServices();
            services.RobotSystem = new COlpUtilRobotSystem { RrsModulePathName = sModulePath };
            return services;
        }

        [Fact]
        public void ListsTheStandardAndSpecificModelsOfEachVersion()
        {
            string sModule = NewFolder();
            // The blank line and the spaces around P3265 check that empty lines are skipped and
            // names trimmed.
            CTestUtil.WriteFile(Path.Combine(sModule, "VERSION", "5.20", "standard.cfg"), "S400-160\n\n  P3265 \n");
            CTestUtil.WriteFile(Path.Combine(sModule, "VERSION", "5.20", "specific.cfg"), "ROBOT1\n");

            // Expected: standard models as "V<version>,<model>", then specific ones as
            // "V<version>@<name>", each in file order.
            Assert.Equal(new[] { "V5.20,S400-160", "V5.20,P3265", "V5.20@ROBOT1" }, Services(sModule).GetAvailableManipulatorTypes());
        }

        [Fact]
        public void ReportsAModuleWithoutVersionFolder()
        {
            string sModule = NewFolder();
            string[] asTypes = null;

            // The result is assigned inside the lambda so it can be checked after the console
            // output has been captured.
            string sOutput = CTestUtil.ConsoleOf(() => asTypes = Services(sModule).GetAvailableManipulatorTypes());

            Assert.Empty(asTypes);
            // A missing VERSION folder is expected to give an empty array and a FOLDER_NOT_FOUND
            // line with its path, not an exception.
            Assert.Contains("FOLDER_NOT_FOUND: " + Path.Combine(sModule, "VERSION"), sOutput);
        }
    }
}
