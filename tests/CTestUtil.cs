using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Forms and the console are shared by the whole process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TxEuFanucUtil.Tests
{
    //=========================
    //! Base of the tests that make folders: they are deleted when xunit disposes of the test
    public abstract class CFolderTest : IDisposable
    {
        //=========================
        //! A new empty folder under the temp folder
        protected string NewFolder()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "fanucutil-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            m_asFolders.Add(sFolder);
            return sFolder;
        }

        public void Dispose()
        {
            foreach (string sFolder in m_asFolders)
            {
                Directory.Delete(sFolder, true);
            }
        }

        private readonly List<string> m_asFolders = new List<string>();
    }

    internal static class CTestUtil
    {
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
