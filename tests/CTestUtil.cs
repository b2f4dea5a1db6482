using System;
using System.IO;
using Xunit;

// Forms and the console are shared by the whole process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TxEuFanucUtil.Tests
{
    internal static class CTestUtil
    {
        //=========================
        //! A new empty folder under the temp folder
        public static string NewFolder()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "fanucutil-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        public static void WriteFile(string sPath, string sText)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sText);
        }

        //=========================
        //! What the action writes on the console
        public static string ConsoleOf(Action action)
        {
            TextWriter oldOut = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(oldOut);
            }
            return writer.ToString();
        }
    }
}
