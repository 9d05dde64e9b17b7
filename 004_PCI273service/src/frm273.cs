/*
 * Shows a PCI-273 card's time next to the PC clock, edits the card settings, and starts or stops
 * the Windows service that reads the card. The constructor loads UnitSettings, fills the combo
 * boxes from them, shows the service state, and opens a ClientPipe if the service is already
 * running. Otherwise a background thread polls the service and opens the pipe once it runs. Pipe
 * events drive the card-time and lock labels, while a 10 ms timer redraws the PC time. Edits only
 * enable Apply, which saves the settings; the service reads them only after a restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PCI273_Lib;
using System.ServiceProcess;
using System.Threading;
using System.IO;

namespace PCI273control
{
	public class frm273 : Form
    {
        /// <summary>
        /// Each value is an index into cmbDisplayFormat's item list: 0 "MM-DD-YYYY", 1
        /// "DD-MM-YYYY", 2 "Month DD, YYYY". Anything else falls to the MM-DD format.
        /// </summary>
        private const int FORMAT_MMDDYYYY = 0;
        private const int FORMAT_DDMMYYYY = 1;
        private const int FORMAT_MONTHDDYYYY = 2;
        /// <summary>
        /// This is the deadline StartService waits for the Running state before giving up.
        /// </summary>
        private const int SERVICE_START_TIMEOUT = 30;  //seconds, as long as Windows waits for a service to start

        private ClientPipe clientPipe;
        /// <summary>
        /// Both the UI thread (StartService) and the polling thread call CreateNewClientPipe, so
        /// creation is serialised on this object.
        /// </summary>
        private object _ClientPipeLock = new object();
        private UnitSettings unitSettings;
        private Thread _DetectServiceStartThread;
        private PC273serviceController pc273Controller;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel llblHelp;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.CheckBox chkEnableUpdate;
		private System.Windows.Forms.ComboBox cmbUpdateFrequency;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.ComboBox cmbDisplayFormat;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ComboBox cmbTimeCode;
		private	System.Windows.Forms.GroupBox groupBox2;
		private	System.Windows.Forms.ComboBox cmbHourOffset;
		private System.Windows.Forms.Timer tmrPCtime;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
		private System.Windows.Forms.Label lblPCtime;
		private System.Windows.Forms.Label lblCardTime;
		private System.Windows.Forms.Label lblLockStatus;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Label lblServiceStatus;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnServiceControll;
		
		/// <summary>
		/// Setting SelectedIndex in code raises SelectedIndexChanged. While this is true, those
		/// handlers skip SettingsChanged so loading does not enable Apply.
		/// </summary>
		private bool _Loading = false;
		/// <summary>
		/// Set by FormClosing to end the polling loop. The form then joins the thread.
		/// </summary>
		private bool _EndDetectServiceStartThread = false;
		
		private System.ComponentModel.IContainer components = null;

		public frm273()
		{
			InitializeComponent();
			
			// The polling thread sets label and button text through UpdateServiceControls. With
			// this set to false, WinForms does not throw for those calls made off the UI thread.
			Control.CheckForIllegalCrossThreadCalls = false;

            pc273Controller = new PC273serviceController();

            
            unitSettings = new UnitSettings();
            // The path depends on the process working directory, not on the executable's folder.
            unitSettings.LoadSettings(Directory.GetCurrentDirectory() + "\\Settings");
          
            PopulateSettings();

            UpdateServiceControls(pc273Controller.Status);
        
            // If the service is not running yet, the polling thread started below opens the pipe
            // later.
            if (pc273Controller.Status == ServiceControllerStatus.Running)
            {
                CreateNewClientPipe();
            }

            _DetectServiceStartThread = new Thread(new ThreadStart(DetectServiceStartProc));
            _DetectServiceStartThread.Start();
		}

        /// <summary>
        /// Refresh is needed because ServiceController caches Status until it is called. The
        /// clientPipe == null test means a pipe is opened once per null state. PipeBroken and
        /// StopService reset the pipe to null, so a later restart is detected again. The loop
        /// sleeps 10 ms per pass.
        /// </summary>
        private void DetectServiceStartProc()
        {
            while (!_EndDetectServiceStartThread)
            {
                pc273Controller.Refresh();

                if (pc273Controller.Status == ServiceControllerStatus.Running && clientPipe == null)
                {
                    CreateNewClientPipe();
                    UpdateServiceControls(pc273Controller.Status);
                }

                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// If a pipe exists but reports not connected, it is replaced by a new one with fresh
        /// handlers. A connected pipe is kept as it is.
        /// </summary>
        private void CreateNewClientPipe()
        {
            lock (_ClientPipeLock)
            {
                if (clientPipe != null && clientPipe.PipeIsConnected) return;  //the other thread has connected already
                clientPipe = new ClientPipe();
                clientPipe.TimeCodeReceived += new ClientPipe.TimeCodeReceivedHandler(clientPipe_TimeCodeReceived);
                clientPipe.PipeBroken += new ClientPipe.PipeBrokenHandler(clientPipe_PipeBroken);
            }
        }

        /// <summary>
        /// The caller must check clientPipe for null first; both callers do.
        /// </summary>
        private void DisposeClientPipe()
        {
            clientPipe.ClosePipe();
            clientPipe = null;
        }

        /// <summary>
        /// Only Stopped and Running change the text. Pending states leave the labels as they were.
        /// </summary>
        private void UpdateServiceControls(ServiceControllerStatus Status)
        {
            switch(Status)
            {
                case ServiceControllerStatus.Stopped:
                    lblServiceStatus.Text = "Service is stopped";
                    btnServiceControll.Text = "Start Service";
                    break;
                case ServiceControllerStatus.Running:
                    lblServiceStatus.Text = "Service is running";
                    btnServiceControll.Text = "Stop Service";
                    break;
            }
        }

        /// <summary>
        /// Resets the display to the stopped look. The pipe is dropped so the polling thread can
        /// open a new one when the service runs again.
        /// </summary>
        private void clientPipe_PipeBroken(object sender)
        {
            UpdateServiceControls(ServiceControllerStatus.Stopped);
            lblCardTime.Text = "----";
            lblLockStatus.Text = "";
            if (clientPipe != null) DisposeClientPipe();
        }

        private void clientPipe_TimeCodeReceived(object sender, TimeCodeEventArgs tea)
        {
            UpdateCardTimeText(tea.TimeCodeInformation);
            UpdateLockStatusLabel(tea.TimeCodeInformation);            
        }

        /// <summary>
        /// The format is taken from the combo box's current selection, not from the saved setting,
        /// so an unapplied choice shows at once.
        /// </summary>
        private void UpdateCardTimeText(TimeCodeInfo tci)
        {
            if (tci.IsDOY)
            {
                // Day-of-year form, for example DOY 45 at 7:05:09 gives "045 07:05:09".
                string cardTimeText =
                    tci.DOY.ToString("D3") + " " +
                    tci.Hour.ToString("D2") + ":" +
                    tci.Minute.ToString("D2") + ":" +
                    tci.Second.ToString("D2");

                lblCardTime.Text = cardTimeText;
            }
            else
            {
                try
                {
                    // Year is stored as an offset from 2000, for example Year 24, Month 3, Day 5
                    // gives 5 March 2024. Fields the DateTime constructor rejects, such as month 0
                    // or 31 April, land in the catch below.
                    DateTime date = new DateTime(2000 + tci.Year, tci.Month, tci.Day, tci.Hour, tci.Minute, tci.Second);

                    switch (cmbDisplayFormat.SelectedIndex)
                    {
                        case FORMAT_DDMMYYYY:
                            lblCardTime.Text = date.ToString("dd-MM-yyyy  HH:mm:ss");
                            break;
                        case FORMAT_MONTHDDYYYY:
                            lblCardTime.Text = date.ToString("MMMM dd, yyyy  HH:mm:ss");
                            break;
                        default:
                            lblCardTime.Text = date.ToString("MM-dd-yyyy  HH:mm:ss");
                            break;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    lblCardTime.Text = "Invalid Time";
                }
            }
        }

        /// <summary>
        /// The timer interval is 10 ms, so the label is rewritten many times per second. It uses
        /// the same three formats as the card time.
        /// </summary>
        private void tmrPCtime_Tick(object sender, EventArgs e)
        {
            DateTime dateTime = DateTime.Now;

            switch (cmbDisplayFormat.SelectedIndex)
            {
                case FORMAT_DDMMYYYY:
                    lblPCtime.Text = dateTime.ToString("dd-MM-yyyy  HH:mm:ss");
                    break;
                case FORMAT_MONTHDDYYYY:
                    lblPCtime.Text = dateTime.ToString("MMMM dd, yyyy  HH:mm:ss");
                    break;
                default:
                    lblPCtime.Text = dateTime.ToString("MM-dd-yyyy  HH:mm:ss");
                    break;
            }
        }

        /// <summary>
        /// Each stored index is checked against its combo's item count. An out-of-range value is
        /// replaced with a default both in the combo and in unitSettings. The replacement is only
        /// saved if Apply is clicked later.
        /// </summary>
        private void PopulateSettings()
        {
            //Load time zone offset
            _Loading = true;

            if (unitSettings.TimeZone >= 0 && unitSettings.TimeZone < cmbHourOffset.Items.Count)
            {
                cmbHourOffset.SelectedIndex = unitSettings.TimeZone;
            }
            else
            {
                // Item 24 of the 49 hour offsets (-12 to 12 in half-hour steps) is "0".
                unitSettings.TimeZone = 24;
                cmbHourOffset.SelectedIndex = 24;
            }

            //Load time code
            if (unitSettings.InputTimecode >= 0 && unitSettings.InputTimecode < cmbTimeCode.Items.Count)
            {
                cmbTimeCode.SelectedIndex = unitSettings.InputTimecode;
            }
            else
            {
                unitSettings.InputTimecode = 0;
                cmbTimeCode.SelectedIndex = 0;
            }

            //Load update frequency
            if (unitSettings.UpdateFrequency >= 0 && unitSettings.UpdateFrequency < cmbUpdateFrequency.Items.Count)
            {
                cmbUpdateFrequency.SelectedIndex = unitSettings.UpdateFrequency;
            }
            else
            {
                unitSettings.UpdateFrequency = 0;
                cmbUpdateFrequency.SelectedIndex = 0;
            }

            //Load display format
            if (unitSettings.DisplayFormat >= 0 && unitSettings.DisplayFormat < cmbDisplayFormat.Items.Count)
            {
                cmbDisplayFormat.SelectedIndex = unitSettings.DisplayFormat;
            }
            else
            {
                unitSettings.DisplayFormat = 0;
                cmbDisplayFormat.SelectedIndex = 0;
            }

            //Load enable pc update
            chkEnableUpdate.Checked = unitSettings.EnablePCupdate;

            _Loading = false;
        }

		/// <summary>
		/// The settings store combo indexes, not item text, so the item order in
		/// InitializeComponent defines what each saved value means.
		/// </summary>
		private void btnApply_Click(object sender, EventArgs e)
		{
			unitSettings.DisplayFormat = cmbDisplayFormat.SelectedIndex;
			unitSettings.InputTimecode = cmbTimeCode.SelectedIndex;
			unitSettings.TimeZone = cmbHourOffset.SelectedIndex;
			unitSettings.UpdateFrequency = cmbUpdateFrequency.SelectedIndex;
			unitSettings.EnablePCupdate = chkEnableUpdate.Checked;
			
			unitSettings.SaveSettings();
			btnApply.Enabled = false;

            // The status message depends on the cached Status, which may be stale since Refresh is
            // not called here.
            if (pc273Controller.Status == ServiceControllerStatus.Running)
            {
                tsslStatus.Text = "Stop and start service for settings to take effect.";
            }
            else
            {
                tsslStatus.Text = "Start service for settings to take effect.";
            }
		}

		private void SettingsChanged()
		{	
			btnApply.Enabled = true;
			tsslStatus.Text = "Click 'Apply' for settings to be saved.";
		}

		private void cmbHourOffset_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(!_Loading) 
			{
				SettingsChanged();
			}			
		}

		private void cmbTimeCode_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(!_Loading)
			{
				SettingsChanged();
			}	
		}
	
		private void cmbUpdateFrequency_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(!_Loading)
			{
				SettingsChanged();
			}	
		}
	
		private void cmbDisplayFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(!_Loading)
			{
				SettingsChanged();
			}	
		}

		private void chkEnableUpdate_CheckedChanged(object sender, EventArgs e)
		{
			if(!_Loading)
			{
				SettingsChanged();
			}	
		}

		private void chkEnableLogging_CheckedChanged(object sender, EventArgs e)
		{
			if(!_Loading)
			{
				SettingsChanged();
			}	
		}
		
		/// <summary>
		/// Unlocked time is split into whole hours and minutes. Under one minute it shows seconds;
		/// from one minute up, seconds are dropped. Examples: 45 gives "45 Seconds", 3725 gives "1
		/// Hour 2 Minutes", and 7260 falls to the last branch giving "2 Hours 1 Minute".
		/// </summary>
		private void UpdateLockStatusLabel(TimeCodeInfo tci)
		{
			string lockTime = "";
			int hour = 0;
			int min = 0;
			
			if(tci.IsLocked)
			{
				lblLockStatus.Text = "Locked";
                lblLockStatus.ForeColor = System.Drawing.Color.Black;
			}
			else
			{
                lblLockStatus.ForeColor = System.Drawing.Color.Red;

				hour = tci.SecondsSinceLoss / 3600;
				min = tci.SecondsSinceLoss % 3600 / 60;

				if(hour == 0 && min == 0)
				{
					if(tci.SecondsSinceLoss == 1) lockTime = tci.SecondsSinceLoss.ToString() + " Second"; else lockTime = tci.SecondsSinceLoss.ToString() + " Seconds";
				}
				else if(hour == 0 && min == 1) lockTime = min.ToString() + " Minute";
				else if(hour == 0 && min > 1) lockTime = min.ToString() + " Minutes";
				else if(hour == 1 && min == 0) lockTime = hour.ToString() + " Hour";
				else if(hour == 1 && min == 1) lockTime = hour.ToString() + " Hour " + min.ToString() + " Minute";
				else if(hour == 1 && min > 1) lockTime = hour.ToString() + " Hour " + min.ToString() + " Minutes";
				else if(hour > 1 && min > 1) lockTime = hour.ToString() + " Hours " + min.ToString() + " Minutes";
				else if(hour > 1 && min == 0) lockTime = hour.ToString() + " Hours ";
				else lockTime = hour.ToString() + " Hours " + min.ToString() + " Minute";

				lblLockStatus.Text = "Unlocked for " + lockTime;
			}
		}

        /// <summary>
        /// Refreshed so the choice uses the current state. Pending states do nothing.
        /// </summary>
        private void btnServiceControll_Click(object sender, EventArgs e)
        {
            pc273Controller.Refresh();

            if (pc273Controller.Status == ServiceControllerStatus.Stopped)
            {
                StartService();
            }
            else if (pc273Controller.Status == ServiceControllerStatus.Running)
            {
                StopService();
            }
        }

        /// <summary>
        /// The button is disabled while the loop polls Refresh without sleeping, for up to
        /// SERVICE_START_TIMEOUT seconds. The polling thread may open the pipe during this wait. In
        /// that case CreateNewClientPipe's lock and connected check keep the existing pipe.
        /// </summary>
        private void StartService()
        {
            tsslStatus.Text = "";

            pc273Controller.Start();

            btnServiceControll.Enabled = false;
            
            pc273Controller.Refresh();

            DateTime startDeadline = DateTime.Now.AddSeconds(SERVICE_START_TIMEOUT);
            while (pc273Controller.Status != ServiceControllerStatus.Running && DateTime.Now < startDeadline)
            {
                pc273Controller.Refresh();
            }
            
            btnServiceControll.Enabled = true;

            // On timeout the labels still show the stopped state.
            if (pc273Controller.Status != ServiceControllerStatus.Running) return;  //it failed or stopped while starting

            UpdateServiceControls(ServiceControllerStatus.Running);

            CreateNewClientPipe();
        }

        /// <summary>
        /// Unlike StartService, this wait has no deadline and loops until the service reports
        /// Stopped.
        /// </summary>
        private void StopService()
        {
            pc273Controller.Stop();

            btnServiceControll.Enabled = false;
            
            pc273Controller.Refresh();
            while (pc273Controller.Status != ServiceControllerStatus.Stopped)
            {
                pc273Controller.Refresh();
            }

            btnServiceControll.Enabled = true;

            UpdateServiceControls(ServiceControllerStatus.Stopped);

            // The pipe is closed only after the service has stopped.
            if (clientPipe != null) DisposeClientPipe();

            lblCardTime.Text = "----";
            lblLockStatus.Text = "";
        }

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

        /// <summary>
        /// Join returns once the loop sees the flag, which takes at most one Refresh and one 10 ms
        /// sleep.
        /// </summary>
        private void frm273_FormClosing(object sender, FormClosingEventArgs e)
        {
            _EndDetectServiceStartThread = true;
            _DetectServiceStartThread.Join();
        }

		private void llblHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The relative file name resolves against the working directory.
			string helpPath = "PC273.htm";
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				System.Diagnostics.Process.Start("xdg-open", helpPath);  // Mono's shell execute opens no document
			else
				System.Diagnostics.Process.Start(helpPath);
		}

		/// <summary>
		/// components owns tmrPCtime, which was created with this container, so disposing it also
		/// disposes the timer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and wires every event handler. tmrPCtime is enabled here, so it ticks
		/// as soon as the message loop runs.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm273));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblLockStatus = new System.Windows.Forms.Label();
            this.lblCardTime = new System.Windows.Forms.Label();
            this.lblPCtime = new System.Windows.Forms.Label();
            this.llblHelp = new System.Windows.Forms.LinkLabel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.lblServiceStatus = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnServiceControll = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.chkEnableUpdate = new System.Windows.Forms.CheckBox();
            this.cmbUpdateFrequency = new System.Windows.Forms.ComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cmbDisplayFormat = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cmbTimeCode = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cmbHourOffset = new System.Windows.Forms.ComboBox();
            this.tmrPCtime = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "PC Time:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Card Time:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblLockStatus);
            this.groupBox1.Controls.Add(this.lblCardTime);
            this.groupBox1.Controls.Add(this.lblPCtime);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(12, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(285, 89);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Time:";
            // 
            // lblLockStatus
            // 
            this.lblLockStatus.Location = new System.Drawing.Point(52, 72);
            this.lblLockStatus.Name = "lblLockStatus";
            this.lblLockStatus.Size = new System.Drawing.Size(226, 15);
            this.lblLockStatus.TabIndex = 6;
            this.lblLockStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCardTime
            // 
            this.lblCardTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCardTime.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCardTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCardTime.Location = new System.Drawing.Point(80, 45);
            this.lblCardTime.Name = "lblCardTime";
            this.lblCardTime.Size = new System.Drawing.Size(193, 22);
            this.lblCardTime.TabIndex = 5;
            this.lblCardTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPCtime
            // 
            this.lblPCtime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblPCtime.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPCtime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPCtime.Location = new System.Drawing.Point(80, 17);
            this.lblPCtime.Name = "lblPCtime";
            this.lblPCtime.Size = new System.Drawing.Size(193, 22);
            this.lblPCtime.TabIndex = 4;
            this.lblPCtime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // llblHelp
            // 
            this.llblHelp.AutoSize = true;
            this.llblHelp.Location = new System.Drawing.Point(267, 0);
            this.llblHelp.Name = "llblHelp";
            this.llblHelp.Size = new System.Drawing.Size(29, 13);
            this.llblHelp.TabIndex = 8;
            this.llblHelp.TabStop = true;
            this.llblHelp.Text = "Help";
            this.llblHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblHelp_LinkClicked);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(11, 109);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(286, 325);
            this.tabControl1.TabIndex = 9;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.Transparent;
            this.tabPage1.Controls.Add(this.groupBox7);
            this.tabPage1.Controls.Add(this.btnApply);
            this.tabPage1.Controls.Add(this.btnClose);
            this.tabPage1.Controls.Add(this.groupBox5);
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(278, 299);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.lblServiceStatus);
            this.groupBox7.Controls.Add(this.label3);
            this.groupBox7.Controls.Add(this.btnServiceControll);
            this.groupBox7.Location = new System.Drawing.Point(9, 212);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(259, 81);
            this.groupBox7.TabIndex = 11;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Service Control:";
            // 
            // lblServiceStatus
            // 
            this.lblServiceStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblServiceStatus.Location = new System.Drawing.Point(68, 21);
            this.lblServiceStatus.Name = "lblServiceStatus";
            this.lblServiceStatus.Size = new System.Drawing.Size(162, 19);
            this.lblServiceStatus.TabIndex = 8;
            this.lblServiceStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(22, 23);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Status:";
            // 
            // btnServiceControll
            // 
            this.btnServiceControll.Location = new System.Drawing.Point(95, 46);
            this.btnServiceControll.Name = "btnServiceControll";
            this.btnServiceControll.Size = new System.Drawing.Size(87, 23);
            this.btnServiceControll.TabIndex = 4;
            this.btnServiceControll.Text = "Stop";
            this.btnServiceControll.UseVisualStyleBackColor = true;
            this.btnServiceControll.Click += new System.EventHandler(this.btnServiceControll_Click);
            // 
            // btnApply
            // 
            this.btnApply.Enabled = false;
            this.btnApply.Location = new System.Drawing.Point(48, 166);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 17;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(153, 166);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 16;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.chkEnableUpdate);
            this.groupBox5.Controls.Add(this.cmbUpdateFrequency);
            this.groupBox5.Location = new System.Drawing.Point(9, 54);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(259, 51);
            this.groupBox5.TabIndex = 14;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Update Frequency:";
            // 
            // chkEnableUpdate
            // 
            this.chkEnableUpdate.AutoSize = true;
            this.chkEnableUpdate.Location = new System.Drawing.Point(139, 21);
            this.chkEnableUpdate.Name = "chkEnableUpdate";
            this.chkEnableUpdate.Size = new System.Drawing.Size(114, 17);
            this.chkEnableUpdate.TabIndex = 1;
            this.chkEnableUpdate.Text = "Enable PC Update";
            this.chkEnableUpdate.UseVisualStyleBackColor = true;
            this.chkEnableUpdate.CheckedChanged += new System.EventHandler(this.chkEnableUpdate_CheckedChanged);
            // 
            // cmbUpdateFrequency
            // 
            this.cmbUpdateFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUpdateFrequency.FormattingEnabled = true;
            this.cmbUpdateFrequency.Items.AddRange(new object[] {
            "10 Sec.",
            "1 Min.",
            "10 Min.",
            "1 Hr.",
            "24 Hr."});
            this.cmbUpdateFrequency.Location = new System.Drawing.Point(14, 19);
            this.cmbUpdateFrequency.Name = "cmbUpdateFrequency";
            this.cmbUpdateFrequency.Size = new System.Drawing.Size(108, 21);
            this.cmbUpdateFrequency.TabIndex = 0;
            this.cmbUpdateFrequency.SelectedIndexChanged += new System.EventHandler(this.cmbUpdateFrequency_SelectedIndexChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cmbDisplayFormat);
            this.groupBox4.Location = new System.Drawing.Point(9, 106);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(259, 51);
            this.groupBox4.TabIndex = 13;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Display Format:";
            // 
            // cmbDisplayFormat
            // 
            this.cmbDisplayFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDisplayFormat.FormattingEnabled = true;
            this.cmbDisplayFormat.Items.AddRange(new object[] {
            "MM-DD-YYYY",
            "DD-MM-YYYY",
            "Month DD, YYYY"});
            this.cmbDisplayFormat.Location = new System.Drawing.Point(14, 19);
            this.cmbDisplayFormat.Name = "cmbDisplayFormat";
            this.cmbDisplayFormat.Size = new System.Drawing.Size(232, 21);
            this.cmbDisplayFormat.TabIndex = 0;
            this.cmbDisplayFormat.SelectedIndexChanged += new System.EventHandler(this.cmbDisplayFormat_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cmbTimeCode);
            this.groupBox3.Location = new System.Drawing.Point(103, 4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(165, 49);
            this.groupBox3.TabIndex = 12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Time Code:";
            // 
            // cmbTimeCode
            // 
            this.cmbTimeCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTimeCode.FormattingEnabled = true;
            this.cmbTimeCode.Items.AddRange(new object[] {
            "IRIG-A (10000 Hz)",
            "IRIB-B (1000 Hz)",
            "IRIG-E (100/1000 Hz)",
            "IRIG-G (100000 Hz)",
            "NASA-36 (1000 Hz)",
            "XR3/2137 (250/1000 Hz)",
            "IRIG-A (TTL)",
            "IRIG-B (TTL)",
            "IRIG-E (TTL)",
            "IRIG-G (TTL)",
            "NASA-36 (TTL)",
            "XR3/2137 (TTL)",
            "ASCII (1200 BAUD)",
            "ASCII (2400 BAUD)",
            "ASCII (4800 BAUD)",
            "ASCII (9600 BAUD)"});
            this.cmbTimeCode.Location = new System.Drawing.Point(11, 18);
            this.cmbTimeCode.Name = "cmbTimeCode";
            this.cmbTimeCode.Size = new System.Drawing.Size(143, 21);
            this.cmbTimeCode.TabIndex = 1;
            this.cmbTimeCode.SelectedIndexChanged += new System.EventHandler(this.cmbTimeCode_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cmbHourOffset);
            this.groupBox2.Location = new System.Drawing.Point(9, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(81, 49);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Hour Offset:";
            // 
            // cmbHourOffset
            // 
            this.cmbHourOffset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHourOffset.FormattingEnabled = true;
            this.cmbHourOffset.Items.AddRange(new object[] {
            "-12",
            "-11.5",
            "-11",
            "-10.5",
            "-10",
            "-9.5",
            "-9",
            "-8.5",
            "-8",
            "-7.5",
            "-7",
            "-6.5",
            "-6",
            "-5.5",
            "-5",
            "-4.5",
            "-4",
            "-3.5",
            "-3",
            "-2.5",
            "-2",
            "-1.5",
            "-1",
            "-0.5",
            "0",
            "0.5",
            "1",
            "1.5",
            "2",
            "2.5",
            "3",
            "3.5",
            "4",
            "4.5",
            "5",
            "5.5",
            "6",
            "6.5",
            "7",
            "7.5",
            "8",
            "8.5",
            "9",
            "9.5",
            "10",
            "10.5",
            "11",
            "11.5",
            "12"});
            this.cmbHourOffset.Location = new System.Drawing.Point(6, 19);
            this.cmbHourOffset.Name = "cmbHourOffset";
            this.cmbHourOffset.Size = new System.Drawing.Size(69, 21);
            this.cmbHourOffset.TabIndex = 0;
            this.cmbHourOffset.SelectedIndexChanged += new System.EventHandler(this.cmbHourOffset_SelectedIndexChanged);
            // 
            // tmrPCtime
            // 
            this.tmrPCtime.Enabled = true;
            this.tmrPCtime.Interval = 10;
            this.tmrPCtime.Tick += new System.EventHandler(this.tmrPCtime_Tick);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 459);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(304, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 10;
            this.statusStrip1.Text = "Helloo";
            // 
            // tsslStatus
            // 
            this.tsslStatus.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tsslStatus.ForeColor = System.Drawing.Color.Red;
            this.tsslStatus.Name = "tsslStatus";
            this.tsslStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // frm273
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 481);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.llblHelp);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm273";
            this.Text = "PCI-273 Control Panel";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm273_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

	}
}
