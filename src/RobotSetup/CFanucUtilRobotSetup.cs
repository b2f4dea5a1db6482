/*
 * Handles the toolbar action that loads machine data by opening the load dialog modally over the
 * application window. Only when the user confirms with OK does it restart RCS under a busy cursor,
 * and it skips the restart if the robot system reports that RCS is turned off for non-simulation
 * actions. If the restart fails, it reports FAILED_TO_RESTART_RCS with the RRS exception text and
 * stops.
 */
using System;

using Tecnomatix.Engineering;
using TxEuOlpUtil;
using System.Windows.Forms;

namespace TxEuFanucUtil.RobotSetup
{
    //=========================
    //! Class robot setup class
    public class CFanucUtilRobotSetup
    {
        //=========================
        //! Constructor
        //! @param app OLP application
        //! @return void
        public CFanucUtilRobotSetup(COlpUtilApplicationLayer app)
        {
            m_app = app;
        }
        //========================================
        //! Called when "Load Machine data" from toolbar is clicked
        //! @param sender TxEuOlpUtil.COlpUtilApplicationLayer
        //! @param e Event args
        //! @return void
        public void LoadMachineDataClickCb(System.Object sender, System.EventArgs e)
        {
            CUiFanucUtilLoadMachineData dlg = new CUiFanucUtilLoadMachineData(m_app);
            if (dlg.ShowDialog(m_app as IWin32Window) == DialogResult.OK)
            {
                m_app.SetBusyCursor();

                if (!m_app.RobotSystem.IsRCSTurnedOffForNonSimulationActions())
                {
                    try
                    {
                        m_app.RobotSystem.RestartRcs();
                    }
                    catch (Exception e1)
                    {
                        // The cursor is restored here because the early return skips the restore
                        // at the end of the OK branch.
                        m_app.RestoreCursor();
                        m_app.ReportError("FAILED_TO_RESTART_RCS", m_app.RobotSystem.GetRrsExceptionMessage(e1));
                        return;
                    }
                }

                m_app.RestoreCursor();
            }
        }

        //=========================
        //! Members
        private COlpUtilApplicationLayer m_app;
    }
}
