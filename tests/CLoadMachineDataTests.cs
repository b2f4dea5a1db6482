/*
 * Drives the load-machine-data dialog of the robot setup and checks what it does to the robot
 * system. It copies a virtual robot folder into the robot area, stores the manipulator type and
 * restarts the RCS, deletes a stored copy, and refuses or cancels an OK. The constructor builds a
 * virtual robot folder ROBOT1, holding frvirt.dat and a nested file, and a robot system whose
 * robot area is a separate empty folder. Modal dialogs and message boxes block the test thread, so
 * Answer answers them from a background thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TxEuFanucUtil.RobotSetup;
using TxEuOlpUtil;
using Xunit;

namespace TxEuFanucUtil.Tests
{
    public class CLoadMachineDataTests : CFolderTest
    {
        /// <summary>
        /// Robot area the copies go into, the virtual robot folder to copy, and the robot system
        /// and application layer the dialog works on.
        /// </summary>
        private readonly string m_sRobotArea;
        private readonly string m_sVirtualRobot;
        private readonly COlpUtilRobotSystem m_robotSystem;
        private readonly COlpUtilApplicationLayer m_app;

        public CLoadMachineDataTests()
        {
            m_sRobotArea = NewFolder();
            m_sVirtualRobot = Path.Combine(NewFolder(), "ROBOT1");
            // The tests expect the RCS version "V7.70" to be read from this text.
            CTestUtil.WriteFile(Path.Combine(m_sVirtualRobot, "frvirt.dat"), "\n  FANUC virtual robot V7.70P/12\n");
            // A file in a subfolder, so the tests can check that the copy includes subfolders.
            CTestUtil.WriteFile(Path.Combine(m_sVirtualRobot, "sub", "sysvars.dat"), "data");
            m_robotSystem = new COlpUtilRobotSystem { RrsRobotPathName = m_sRobotArea };
            m_app = new COlpUtilApplicationLayer(m_robotSystem);
        }

        //=========================
        //! Answers, from another thread as a user would, the first shown form that matches
        private static void Answer(Func<Form, bool> isForm, Action<Form> answer)
        {
            // Polling from another thread is needed because the call that shows a modal form does
            // not return until that form closes.
            Thread thread = new Thread(() =>
            {
                Form form = null;
                while (form == null)
                {
                    Thread.Sleep(200);
                    try
                    {
                        // Only visible forms count, so a form that was created but not yet shown
                        // is not answered too early.
                        form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && isForm(f));
                    }
                    catch (InvalidOperationException)
                    {
                        // the forms changed while they were read: read them again
                    }
                }
                // BeginInvoke runs the answer on the form's own UI thread, where its controls must
                // be used, without making the polling thread wait.
                form.BeginInvoke(answer, form);
            });
            // A background thread does not keep the test process alive if no matching form ever
            // appears.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The string indexer of Controls looks only at the dialog's direct children.
        /// </summary>
        private static void Click(Form dlg, string sButton)
        {
            ((Button)dlg.Controls[sButton]).PerformClick();
        }

        [Fact]
        public void LoadCopiesTheFolderStoresTheTypeAndRestartsTheRcs()
        {
            // The answer is queued first because LoadMachineDataClickCb shows the dialog modally
            // and returns only after OK closes it.
            Answer(f => f is CUiFanucUtilLoadMachineData, dlg =>
            {
                dlg.Controls["m_tbxVirtualRobot"].Text = m_sVirtualRobot;
                Click(dlg, "m_btnOk");
            });

            new CFanucUtilRobotSetup(m_app).LoadMachineDataClickCb(m_app, EventArgs.Empty);

            Assert.Equal("data", File.ReadAllText(Path.Combine(m_sRobotArea, "ROBOT1", "sub", "sysvars.dat")));
            // The stored type joins the version read from frvirt.dat and the folder name with "@",
            // and the RCS is restarted exactly once.
            Assert.Equal("V7.70@ROBOT1", m_robotSystem.Controller.ManipulatorType);
            Assert.Equal(1, m_robotSystem.RcsRestartCount);
        }

        [Fact]
        public void DeleteRemovesTheStoredCopy()
        {
            // A stored copy and a type are set up first, so the dialog opens with the folder name
            // filled in and delete enabled.
            m_robotSystem.CopyDirectory(m_sVirtualRobot, Path.Combine(m_sRobotArea, "ROBOT1"));
            m_robotSystem.Controller.ManipulatorType = "V7.70@ROBOT1";
            using (CUiFanucUtilLoadMachineData dlg = new CUiFanucUtilLoadMachineData(m_app))
            {
                dlg.Show();
                Assert.Equal("ROBOT1", dlg.Controls["m_tbxVirtualRobot"].Text);
                // The only other form expected here is the delete confirmation, which is answered
                // OK.
                Answer(f => f != dlg, box => box.DialogResult = DialogResult.OK);

                Click(dlg, "m_btnDeleteMachineData");

                Assert.False(Directory.Exists(Path.Combine(m_sRobotArea, "ROBOT1")));
                // Deleting is expected to clear the stored type and to disable the delete button.
                Assert.Equal("", m_robotSystem.Controller.ManipulatorType);
                Assert.False(dlg.Controls["m_btnDeleteMachineData"].Enabled);
            }
        }

        [Fact]
        public void OkNeedsFrvirtDatAndOverwritesOnlyWhenConfirmed()
        {
            string sCopy = Path.Combine(m_sRobotArea, "ROBOT1");
            CTestUtil.WriteFile(Path.Combine(sCopy, "old.dat"), "old");
            using (CUiFanucUtilLoadMachineData dlg = new CUiFanucUtilLoadMachineData(m_app))
            {
                dlg.Show();
                // The subfolder has no frvirt.dat, so OK must stay disabled.
                dlg.Controls["m_tbxVirtualRobot"].Text = Path.Combine(m_sVirtualRobot, "sub");
                Assert.False(dlg.Controls["m_btnOk"].Enabled);

                dlg.Controls["m_tbxVirtualRobot"].Text = m_sVirtualRobot;
                Assert.Equal("V7.70", dlg.Controls["m_tbxRcsVersion"].Text);
                bool bAsked = false;
                // Cancelling the overwrite question must leave the dialog open, the old copy
                // untouched and the RCS not terminated.
                Answer(f => f != dlg, box =>
                {
                    bAsked = true;
                    box.DialogResult = DialogResult.Cancel;
                });
                Click(dlg, "m_btnOk");

                Assert.True(bAsked);
                Assert.True(dlg.Visible);
                // Only old.dat remains, so nothing was copied over the stored folder.
                Assert.Equal(new[] { "old.dat" }, Directory.GetFileSystemEntries(sCopy).Select(Path.GetFileName));
                Assert.Equal(0, m_robotSystem.RcsTerminateCount);
            }
        }
    }
}
