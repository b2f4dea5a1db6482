/*
 * A dialog that loads a virtual robot folder as machine data. The user picks a folder,
 * CheckVersion reads an RCS version from its frvirt.dat file, and OK copies the folder under the
 * RRS robot path. OK then stores "version@foldername" as the controller's manipulator type. Delete
 * terminates the RCS and removes that copy. The flag m_bInit decides what UpdateUi shows: while
 * true, the controller's stored type; once a version is read or a delete runs, the state of the
 * folder box. Each change of the folder text runs CheckVersion through the TextChanged handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Tecnomatix.Engineering;
using TxEuOlpUtil;

namespace TxEuFanucUtil.RobotSetup
{
    public class CUiFanucUtilLoadMachineData : CUiOlpUtilTxForm
    {
        //
        // DATA:
        //
        COlpUtilApplicationLayer m_app;
        /// <summary>
        /// The cast throws InvalidCastException if the robot's controller is not an RRS controller.
        /// </summary>
        ITxRobotRRSController    m_oController;
        /// <summary>
        /// While true, UpdateUi fills both boxes from the stored manipulator type. CheckVersion and
        /// a delete set it to false, so that UpdateUi follows the folder box instead.
        /// </summary>
        private bool m_bInit;
        /// <summary>
        /// Set when UpdateUi has shown a stored type. A later delete then empties the folder box,
        /// which still names the removed copy.
        /// </summary>
        private bool m_bInitDisplay;
        private Button m_btnVirtualRobot;
        private TextBox m_tbxVirtualRobot;
        private Button m_btnOk;
        private Button m_btnCancel;
        private Button m_btnDeleteMachineData;
        private Label m_lblRcsVersion;
        private TextBox m_tbxRcsVersion;
        private Container components = null;

        public CUiFanucUtilLoadMachineData(COlpUtilApplicationLayer app)
        {
            InitializeComponent();
            m_app = app;
            m_oController = (ITxRobotRRSController)(m_app.RobotSystem.Controller);
            m_bInit = true;
            m_bInitDisplay = false;
            // Runs last because UpdateUi reads m_app and m_oController.
            UpdateUi();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CUiFanucUtilLoadMachineData));
            this.m_btnVirtualRobot = new System.Windows.Forms.Button();
            this.m_tbxVirtualRobot = new System.Windows.Forms.TextBox();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnDeleteMachineData = new System.Windows.Forms.Button();
            this.m_lblRcsVersion = new System.Windows.Forms.Label();
            this.m_tbxRcsVersion = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_btnVirtualRobot
            // 
            resources.ApplyResources(this.m_btnVirtualRobot, "m_btnVirtualRobot");
            this.m_btnVirtualRobot.Name = "m_btnVirtualRobot";
            this.m_btnVirtualRobot.Click += new System.EventHandler(this.OnVirtualClickCb);
            // 
            // m_tbxVirtualRobot
            // 
            resources.ApplyResources(this.m_tbxVirtualRobot, "m_tbxVirtualRobot");
            this.m_tbxVirtualRobot.Name = "m_tbxVirtualRobot";
            this.m_tbxVirtualRobot.TextChanged += new System.EventHandler(this.VirtualRobotTextChangedCb);
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Click += new System.EventHandler(this.OnOkClickCb);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Click += new System.EventHandler(this.OnCancelClickCb);
            // 
            // m_btnDeleteMachineData
            // 
            resources.ApplyResources(this.m_btnDeleteMachineData, "m_btnDeleteMachineData");
            this.m_btnDeleteMachineData.Name = "m_btnDeleteMachineData";
            this.m_btnDeleteMachineData.Click += new System.EventHandler(this.OnDeleteMachineDataClickCb);
            // 
            // m_lblRcsVersion
            // 
            resources.ApplyResources(this.m_lblRcsVersion, "m_lblRcsVersion");
            this.m_lblRcsVersion.Name = "m_lblRcsVersion";
            // 
            // m_tbxRcsVersion
            // 
            resources.ApplyResources(this.m_tbxRcsVersion, "m_tbxRcsVersion");
            this.m_tbxRcsVersion.Name = "m_tbxRcsVersion";
            this.m_tbxRcsVersion.ReadOnly = true;
            // 
            // CUiFanucUtilLoadMachineData
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_lblRcsVersion);
            this.Controls.Add(this.m_tbxRcsVersion);
            this.Controls.Add(this.m_btnDeleteMachineData);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_tbxVirtualRobot);
            this.Controls.Add(this.m_btnVirtualRobot);
            this.Name = "CUiFanucUtilLoadMachineData";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        //
        // HANDLERS:
        //
        private void OnVirtualClickCb(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                InitFolderBrowser(dlg);

                DialogResult result = dlg.ShowDialog(this);
                if (result != DialogResult.OK)
                {
                    return;
                }
                // Assigning the text raises TextChanged, so CheckVersion reads the version of the
                // new folder.
                m_tbxVirtualRobot.Text = dlg.SelectedPath;
            }
        }

        private void OnDeleteMachineDataClickCb(object sender, EventArgs e)
        {
            DialogResult dlg = MessageBox.Show(String.Format(m_app.GetString("DELETE_CONFIRMATION"), "Machine Data"), "Machine Data", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if(dlg == DialogResult.OK)
            {
                SetBusyCursor();
                try
                {
                    string sVirtualRobotFolder = m_tbxVirtualRobot.Text;
                    // The copy sits under RrsRobotPathName with the folder's last name, so
                    // "D:\data\R2000" and the bare "R2000" shown from a stored type both resolve
                    // to the same copy.
                    string sDirVirtualRobot = Path.Combine(m_app.RobotSystem.RrsRobotPathName, Path.GetFileName(sVirtualRobotFolder));

                    StopRcsAndDeleteDirectory(sDirVirtualRobot);
                    // Clearing the manipulator type drops the link to the deleted copy, so reopening
                    // starts empty; a copy that could not be deleted keeps its link.
                    m_oController.ManipulatorType = "";

                }
                catch (Exception except)
                {
                    m_app.ReportError("FAILED_TO_DELETE", "Machine Data: " + except.Message);
                }

                // From now on UpdateUi reflects the folder box, not the stored type.
                m_bInit             = false;
                // Only a folder name that came from the stored type is cleared. Clearing it raises
                // TextChanged, which empties the version and disables OK. A folder the user picked
                // stays, so it can be loaded again.
                if (m_bInitDisplay)
                {
                    m_tbxVirtualRobot.Text = "";
                    m_bInitDisplay = false;
                }
                UpdateUi();
                RestoreCursor();
            }
        }

        private void OnOkClickCb(object sender, EventArgs e)
        {
            bool bError         = false;
            string sMsgError    = null;

            SetBusyCursor();
            try
            {
                string sVirtualRobotFolder = m_tbxVirtualRobot.Text;
                string sDirVirtualRobot = Path.Combine(m_app.RobotSystem.RrsRobotPathName, Path.GetFileName(sVirtualRobotFolder));
                
                // Without a version nothing is copied and the dialog stays open.
                if (m_tbxRcsVersion.Text == "")
                {
                    string sMsg = String.Format(m_app.GetString("DATA_NOT_FOUND"), "", "Rcs Version");
                    bError = true;
                    m_app.ReportError("FILES_COPY_FAILED",  sMsg);
                }
                else
                {
                    if (!Directory.Exists(sDirVirtualRobot))
                    {
                        m_app.RobotSystem.CreateDirectory(sDirVirtualRobot);
                    }
                    else
                    {
                        DialogResult dlgResult = MessageBox.Show(String.Format(m_app.GetString("DIRECTORY_OVERWRITE"), Path.GetFileName(sVirtualRobotFolder)), "Machine Data", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        // The existing copy is removed first, so no old files remain mixed with
                        // the copied ones.
                        if (dlgResult == DialogResult.OK)
                        {
                            StopRcsAndDeleteDirectory(sDirVirtualRobot);
                        }
                        else
                        {
                            // Declining the overwrite leaves sMsgError null, so the dialog stays
                            // open with no report.
                            bError = true;
                        }
                    }
                    if (!bError)
                    {
                        m_app.RobotSystem.CopyDirectory(sVirtualRobotFolder, sDirVirtualRobot);
                        // For example, version "V9.10" and folder "R2000" give "V9.10@R2000",
                        // which UpdateUi later splits at '@'.
                        string sManipType = m_tbxRcsVersion.Text + "@" + Path.GetFileName(sVirtualRobotFolder);
                        m_oController.ManipulatorType = sManipType;
                    }
                }
            }
            catch (Exception except)
            {
                // Any exception from the copy, the delete or the directory creation is reported
                // only after the cursor is restored.
                bError = true;
                sMsgError = except.Message;
            }

            RestoreCursor();

            // On failure the dialog stays open and the buttons are refreshed. On success it closes
            // with OK.
            if (bError)
            {
                if (sMsgError != null)
                {
                    m_app.ReportError("FILES_COPY_FAILED", sMsgError);
                }
                UpdateUi();
            }
            else
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void VirtualRobotTextChangedCb(object sender, EventArgs e)
        {
            CheckVersion();
        }

        private void OnCancelClickCb(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        //
        // UTILITIES:
        //

		private void StopRcsAndDeleteDirectory(string sDirVirtualRobot)
		{
			// Terminating the RCS comes first. A failure is reported, but the deletion is still
			// attempted.
			try
			{
				m_app.RobotSystem.TerminateRcs();
			}
			catch (System.Exception e)
			{
				// The busy cursor is lifted while the error is shown and set again afterwards.
				RestoreCursor();
				m_app.ReportError("FAILED_TO_TERMINATE_RCS", m_app.RobotSystem.GetRrsExceptionMessage(e));
				SetBusyCursor();
			}

			//
			// Delete the directory for the robot (ignore errors)
			//
			for(int i = 60; Directory.Exists(sDirVirtualRobot) && i >= 0; --i)
			{
				// The loop makes up to 61 attempts one second apart, as i counts down from 60 to
				// 0. Success sets i to 0, and the decrement then ends the loop.
				try
				{
					m_app.RobotSystem.DeleteDirectory(sDirVirtualRobot, true);
					m_btnDeleteMachineData.Enabled = false;
					i = 0;
				}
				catch(Exception e)
				{
					// While tries remain, the loop waits and retries. The failure at i == 0
					// propagates to the caller's catch block.
					if(i > 0)
					{
						System.Threading.Thread.Sleep(1000);
					}
					else
					{
						throw e;
					}
				}
			}
		}

        private void InitFolderBrowser(FolderBrowserDialog dlg)
        {
            dlg.Description = "Select the virtual robot folder";
            // The browser opens at the current folder only when that path exists.
            if (Directory.Exists(m_tbxVirtualRobot.Text))
            {
                dlg.SelectedPath = m_tbxVirtualRobot.Text;
            }
        }

	    private void UpdateUi()
	    {            
            if (m_bInit)
            {
                // In this mode nothing new has been chosen, so OK stays disabled.
                m_btnOk.Enabled = false;
                string sRcsVersion     = m_oController.ManipulatorType; 
                // A type without '@', such as the standard "V5.20,S400-160", names no virtual
                // robot folder, so both boxes are cleared.
                if (sRcsVersion == null || sRcsVersion.IndexOf('@') < 0)
                {
                    m_tbxVirtualRobot.Text = "";
                    m_tbxRcsVersion.Text = "";
                    m_btnDeleteMachineData.Enabled = false;
                }
                else
                {
                    // For example, "V9.10@R2000" splits into "V9.10" and "R2000".
                    string[] asVersion      = sRcsVersion.Split("@".ToCharArray());
                    // Setting the folder text raises TextChanged, and CheckVersion may clear the
                    // version box. Assigning the version on the next line keeps the stored one.
                    m_tbxVirtualRobot.Text  = asVersion[1];
                    m_tbxRcsVersion.Text    = asVersion[0];
                    string sVersionFolder   = Path.Combine(m_app.RobotSystem.RrsRobotPathName, asVersion[1]);
                    // Delete is enabled only while the copied folder exists.
                    m_btnDeleteMachineData.Enabled  = Directory.Exists(sVersionFolder);
                    m_bInitDisplay          = true;
                }
            }
		    else
		    {
                // Without a folder there is nothing to load or delete.
                if (m_tbxVirtualRobot.Text == "")
                {
                    m_tbxRcsVersion.Text = "";
                    m_btnOk.Enabled = false;
                    m_btnDeleteMachineData.Enabled = false;
                }
                else
                {
                    string sVirtualRobotFolder = m_tbxVirtualRobot.Text;
                    // OK needs a version that CheckVersion has read.
                    m_btnOk.Enabled = m_tbxRcsVersion.Text != "";
                    string sDirVirtualRobot = Path.Combine(m_app.RobotSystem.RrsRobotPathName, Path.GetFileName(sVirtualRobotFolder));
                    m_btnDeleteMachineData.Enabled = Directory.Exists(sDirVirtualRobot);
                }
            }
	    }

	    private void CheckVersion()
        {
            string sVersion = "";
            // Only the first clean line of frvirt.dat in the chosen folder is examined.
            string sFrvirdatFilePath = Path.Combine(m_tbxVirtualRobot.Text, "frvirt.dat");
            COlpUtilFileReader oFrvirdatFile = new COlpUtilFileReader(m_app);
            if (oFrvirdatFile.OpenFile(sFrvirdatFilePath))
            {
                sVersion = oFrvirdatFile.NextCleanLine;
                if (sVersion != "")
                {
                    int iVersionPosition = sVersion.IndexOf('V');
                    if (iVersionPosition >= 0)
                    {
                        // This takes the five characters from the 'V' on, so a line holding
                        // "V9.10P" yields "V9.10". If fewer than five characters follow the 'V',
                        // Substring throws.
                        sVersion = sVersion.Substring(iVersionPosition, 5);
                        m_tbxRcsVersion.Text = sVersion;
                        // Leaving init mode lets UpdateUi enable OK from the new version.
                        m_bInit = false;
                        m_bInitDisplay = false;
                        UpdateUi();
                        oFrvirdatFile.Close();
                        return;
                    }
                }
                oFrvirdatFile.Close();
            }
            // A file without a version clears the previous folder's one, as a missing file does.
            m_tbxRcsVersion.Text = "";
            m_btnOk.Enabled = false;
        }
    }
}
