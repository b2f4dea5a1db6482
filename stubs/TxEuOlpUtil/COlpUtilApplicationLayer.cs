// Stand-in for the off-line-programming framework's application layer and its form base class
// (TxEuOlpUtil). Not the framework's code: written from their callers in src/.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TxEuOlpUtil
{
    //=========================
    //! What the host offers the library: the robot, message texts, reports and the cursor
    public class COlpUtilApplicationLayer
    {
        public COlpUtilApplicationLayer(COlpUtilRobotSystem robotSystem)
        {
            RobotSystem = robotSystem;
        }

        public COlpUtilRobotSystem RobotSystem { get; private set; }

        //=========================
        //! The text of a message id; the id itself when it has none
        public string GetString(string sMessageId)
        {
            string sText;
            return s_texts.TryGetValue(sMessageId, out sText) ? sText : sMessageId;
        }

        //=========================
        //! Shows the message id, its text and the arguments on the console
        public void ReportError(string sMessageId, params object[] args)
        {
            Console.WriteLine("ERROR {0}: {1}: {2}", sMessageId, GetString(sMessageId), String.Join(", ", args));
        }

        public void SetBusyCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void RestoreCursor()
        {
            Cursor.Current = Cursors.Default;
        }

        private static Dictionary<string, string> s_texts = new Dictionary<string, string>
        {
            { "DELETE_CONFIRMATION", "Delete {0}?" },
            { "DIRECTORY_OVERWRITE", "{0} is already there. Overwrite it?" },
            { "DATA_NOT_FOUND", "{0}{1} not found" }
        };
    }

    //=========================
    //! Base of the library's dialogs
    public class CUiOlpUtilTxForm : Form
    {
        public void SetBusyCursor()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void RestoreCursor()
        {
            Cursor = Cursors.Default;
        }
    }
}
