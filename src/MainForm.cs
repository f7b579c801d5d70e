/*
 * Uploads a user-chosen .btl file over TFTP to the device at the address in App.config, and polls
 * the local network adapters in the background. timer1 counts ticks down and, when the count
 * reaches zero, walks the IPv4 Ethernet interfaces, logging and showing their addresses until a
 * Stop call ends the polling. Browse or File > Open checks the file and enables Program. Program
 * starts updateFlash on a worker thread, which builds a fresh Tftp component, attaches the three
 * transfer handlers and calls PutFile. The handlers and updateFlash only write shared fields
 * (_xferStart, _uploadPercent, _xferComplete, _Error), and progressTimer_Tick reads them to drive
 * the progress bar, the status label and the error dialogs from validateErr.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using nsoftware.IPWorks;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Threading;
using System.Management;
using System.Diagnostics;
using System.Configuration;

namespace CH_BootLoader
{
    public partial class mainForm : Form
    {
        //  Fields
        #region Fields
        private const string mFileExtension = ".btl";           // File extension for bin to BTL conversions
        private const int idxFile = 13 * 1024;                  // Single bin file
        /// <summary>
        /// Only the field initializer reads this; InitializeContents then sets ipPollTimer to 30
        /// during construction, so the first network scan comes after 30 ticks, not 50.
        /// </summary>
        private const int ipPollTimeConstant = 50;              //create a poll timer for TEL configuration

        // IP configuration tools
        int ipPollTimer = ipPollTimeConstant;                   // Used to delay the initial packet request for TEL configuration
        /// <summary>
        /// ConfigurationManager returns null when the key is missing; the value is both the TFTP
        /// server address and the value ipHost is compared against in timer1_Tick.
        /// </summary>
        string ipServer = ConfigurationManager.AppSettings["ipServer"];    // server static IP address, from App.config
        /// <summary>
        /// Set to empty by InitializeContents; timer1_Tick treats it as the control head address
        /// once it equals ipServer.
        /// </summary>
        string ipHost = "";                                     // default local static IP address

        // Network interface configurations
        string computerName = "";                               // default computer name
        string adapterName = "Local Area Connection";           // default local area connection name
        string adapterDescription = "";                         // network adapter description
        string adapterType = "";                                // network adapter type : ethernet, etc...

        // Control head Programming
        private bool _xferStart = false;                        // Upload start flag check
        /// <summary>
        /// Set only by mTftp_OnEndTransfer; the next progressTimer tick sees it and runs the
        /// completion branch.
        /// </summary>
        private bool _xferComplete = false;                     //Upload complete flag check
        /// <summary>
        /// True only after timer1_Tick finds ipHost equal to ipServer on a DHCP adapter; updateDHCP
        /// does nothing while it is true.
        /// </summary>
        private bool _Success = false;                          // Successful upload
        bool DHCPenabled = false;                               // DHCP Enabled flag check

        /// <summary>
        /// Written from each OnTransfer event.
        /// </summary>
        private long _bytesXfered = 0;                          // Bytes transfered
        /// <summary>
        /// Taken from FileInfo.Length when a file is picked.
        /// </summary>
        private long mFileLength = 0;                           // Length of specified file to be downloaded

        /// <summary>
        /// PercentDone from the TFTP component, 0 to 100; it is copied into pBar only when above 0,
        /// because pBar.Minimum is 1.
        /// </summary>
        private int _uploadPercent = 0;                         //incremental counter - completed bytes transferred
        /// <summary>
        /// IPWorks exception code, 0 meaning no error; written on the worker thread and read by
        /// progressTimer_Tick, which copies it before InitializeContents clears it.
        /// </summary>
        private int _Error = 0;                                 // Error detection status     

        // Dynamic references
        string safefilename;                                    // TFTP safefile name
        /// <summary>
        /// Full path of the picked file; null until the first pick, then becomes Tftp.LocalFile in
        /// updateFlash.
        /// </summary>
        string mFileName = null;                                // Open file Name                

        /// <summary>
        /// Start time set by btnProgram_Click; progressTimer_Tick subtracts it to show the elapsed
        /// time.
        /// </summary>
        DateTime date1;                                         //Start of job.
        #endregion Fields

        //  References
        #region References
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The designer creates the first instance inside components; updateFlash replaces it with
        /// a new one on every attempt.
        /// </summary>
        private Tftp mTftp;

        private Button btnSelect;
        private Button btnProgram;
        private TextBox txtBrowse;
        private Label lblSelect;
        private Label lblFileSize;
        private Label lblType;
        private Label lblTimeSpan;
        private ProgressBar pBar;
        /// <summary>
        /// Polls the shared transfer fields, so the screen is only updated from the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer progressTimer;
        private Label lblVersion;
        private Label lblStatus;
        private TextBox txtInfo;
        /// <summary>
        /// No Interval is set in InitializeComponent, so it runs at the Windows Forms default of
        /// 100 ms per tick.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem FiletoolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem deviceToolStripMenuItem;
        private ToolStripMenuItem resetConnectionToolStripMenuItem;
        private ToolStripMenuItem getIPToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem instructionsToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem1;
        private ToolStripMenuItem aboutToolStripMenuItem1;
        private ToolStripMenuItem instructionsToolStripMenuItem1;
        #endregion References

        #region Form Constructor

        public mainForm()
        {
            // Must come first, because InitializeContents and timer1.Start use controls that
            // InitializeComponent creates.
            InitializeComponent();
            InitializeContents();
            timer1.Start();                                                     // TEL configuration delay
        }

        // Intialize labels, progress bar and buttons
        private void InitializeContents()
        {
            // Also called after errors, so it leaves Program disabled; callers that want it back
            // call enableButtons afterwards.
            btnSelect.Enabled = true;
            btnProgram.Enabled = false;
            btnProgram.Text = "Program";
            lblSelect.Text = "";
            lblFileSize.Text = "";
            lblType.Text = "";
            lblStatus.Text = "";
            lblStatus.ForeColor = Color.Black;
            lblTimeSpan.Text = "";
            // TCP/IP Config
            ipPollTimer = 30;       // TEL delay time
            ipHost = "";
            adapterType = "";

            // Program Control
            _xferStart = false;
            // Clearing both flags and _Error puts progressTimer_Tick in the idle state, where
            // neither of its branches runs.
            _xferComplete = false;
            _Success = false;
            _Error = 0;
            _uploadPercent = 0;
        }
        #endregion Form Constructor

        // Timer event call for TEL configuration request
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Scans run when the count reaches zero and it is then reset to 35, so the first scan
            // comes after about 3 s and later scans about every 3.5 s until a Stop call.
            ipPollTimer--;                                      //decrement every 10th of a second
            if (ipPollTimer == 0)
            {
                // Get all network interface connections
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                // HostName is compared with the stored name so the trace line is written only when
                // it changes.
                IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();

                // Get computername just to, check
                if (computerName != computerProperties.HostName)
                {
                    computerName = computerProperties.HostName;
                    Trace.TraceInformation("Computer Name : " + computerProperties.HostName);
                }

                // Debug information...
                txtInfo.Text += computerProperties.HostName + Environment.NewLine;

                // Iterate through all network connection and display network information
                foreach(NetworkInterface network in nics)
                {
                    // Interfaces without IPv4 are skipped, because only IPv4 properties are read
                    // below.
                    if(network.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        IPInterfaceProperties ipProperties = network.GetIPProperties();
                        // GetIPv4Properties can give null, which the check further down guards
                        // against.
                        IPv4InterfaceProperties ipv4Properties = ipProperties.GetIPv4Properties();

                        // An exception is shown in a message box and the loop goes on with the
                        // next interface in the same tick.
                        try
                        {
                            // The body runs once per unicast address, so an adapter with several
                            // addresses appends text and repeats the checks once for each of them.
                            foreach (UnicastIPAddressInformation entry in network.GetIPProperties().UnicastAddresses)
                            {
                                // Find ethernet interface port
                                if (network.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                {
                                    if (ipv4Properties != null)
                                    {
                                        // Find network adapter with DHCP enabled flag
                                        if (ipv4Properties.IsDhcpEnabled == true)
                                        {
                                            // Set but not read anywhere in the form.
                                            DHCPenabled = true;
                                            txtInfo.Text += entry.Address.ToString() + Environment.NewLine;

                                            // debug information
                                            txtInfo.Text += ipv4Properties.IsDhcpEnabled.ToString();

                                            // Find the control head - TEL configuration
                                            if (ipHost == ipServer)
                                            {
                                                // A match stops the polling; the rest of the current
                                                // scan still runs.
                                                _Success = true;
                                                Trace.TraceInformation("Control Head found : " + ipHost);

                                                // Stop searching, since Control head has been found
                                                timer1.Stop();

                                            }
                                            // Any mismatch clears the flag again, so the last
                                            // address checked decides the final value.
                                            if (ipHost != ipServer)
                                            {
                                                _Success = false;
                                            }
                                        }
                                        // DHCP disabled case
                                        if (ipv4Properties.IsDhcpEnabled == false)
                                        {
                                            // On a static adapter each address is logged with its
                                            // mask, and polling then stops once the current scan
                                            // ends.
                                            Trace.TraceInformation("DHCP Status : " + ipv4Properties.IsDhcpEnabled);
                                            Trace.TraceInformation("Static ipAddress : " + entry.Address.ToString());
                                            Trace.TraceInformation("Subnet Mask : " + entry.IPv4Mask.ToString());

                                            // Still want to collect Static ipAddresses, but this stops the "DHCP" search.
                                            timer1.Stop();
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception f)
                        {
                            // Only the exception text is shown; the scan is not retried any
                            // sooner.
                            MessageBox.Show(f.ToString());
                        }
                    }
                }
                // reset timer
                ipPollTimer = 35;
            }
        }

        // Clear textboxes/label contents for public viewing
        private void ClearLabels()
        {
            // Only visible text is cleared; mFileName, safefilename and mFileLength stay as they
            // were.
            lblType.Text = "";
            lblFileSize.Text = "";
            lblSelect.Text = "";
            lblStatus.Text = "";
            lblTimeSpan.Text = "";
            txtBrowse.Text = "";
        }

        // Methods to update the  DHCP reservation table for the current network adapter
        private void updateDHCP()
        {
            // A new IPConfig is created and release is called on it only while no control head
            // match has been recorded.
            if (_Success == false)
            {
                IPConfig ipConfig = new IPConfig();
                ipConfig.release();
            }
        }

        // Private method to browse specific files for programming
        private void btnSelect_Click(object sender, EventArgs e)
        {
            // openToolStripMenuItem_Click repeats this logic, so a change here must be made there
            // too.
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "BTL Files|*.btl";
            if (open.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Clears any existing labels that may have already been used.
                    ClearLabels();
                    // Disabled before any check, so a rejected pick leaves Program off even if an
                    // earlier file was valid.
                    btnProgram.Enabled = false;

                    FileInfo info = new FileInfo(open.FileName);

                    // Check file extension, returns if if fails...kind of messy
                    if (String.Compare(info.Extension, mFileExtension, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // Returns with no message and with the labels cleared; mFileName still
                        // holds any earlier pick, but Program stays disabled.
                        return;
                    }

                    lblSelect.Text = "File : " + info.Name;
                    lblFileSize.Text = "Size : " + info.Length.ToString() + " Bytes";   //File binary file size
                    txtBrowse.Text = info.FullName;
                    mFileLength = info.Length;
                    // SafeFileName is only the name and extension, used in the trace lines of the
                    // transfer handlers.
                    safefilename = open.SafeFileName;
                    mFileName = open.FileName;
                    // A zero-length file still updates mFileName but leaves Program disabled and
                    // shows a message.
                    if (info.Exists == true && info.Length > 0 )
                    {                        
                        // Matches the designer range 1 to 101, so pBar.Value = 1 means empty.
                        pBar.Minimum = 1;
                        enableButtons();
                    }
                    else
                    {
                        MessageBox.Show("Your file selected in invalid");
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only traced, so the user sees nothing.
                    Trace.TraceError(": {0}", ex.ToString());
                }
            }
        }

        // Program timer procedure for pertentage of binary file remaining available

        private void progressTimer_Tick(object sender, EventArgs e)
        {
            DateTime date2 = DateTime.Now; // progress status
            // Elapsed time since Program was pressed, computed on every tick but only shown on
            // completion.
            TimeSpan ts = date2 - date1;

            // When there is no error and OnStartTransfer has not fired yet, neither branch runs
            // and the timer keeps waiting while the label reads "Connecting.".
            if (_Error == 0 && _xferStart == true)
            {
                this.Refresh();
                pBar.Enabled = true;
                pBar.Visible = true;

                // Started but no data event yet, for example while the first block is
                // acknowledged.
                if (_xferStart == true && _uploadPercent == 0)
                {
                    lblStatus.Text = "Status : Connecting...";
                    lblStatus.ForeColor = Color.Blue;
                }
                if (_xferStart == true && _uploadPercent > 0)
                {
                    pBar.Visible = true;
                    lblStatus.Text = "Status : " + _uploadPercent+" % Completed";
                    // For example PercentDone 40 sets Value 40 within the 1 to 101 range.
                    pBar.Value = _uploadPercent;
                    lblStatus.ForeColor = Color.Green;
                }
                //if transfer is complete, stop timer and stop progress bar
                if (_xferComplete == true)
                {
                    // Stopped first so the message box below does not let further ticks repeat
                    // this branch.
                    progressTimer.Stop();
                    pBar.Visible = false;
                    pBar.Value = 1;
                    lblStatus.ForeColor = Color.Black;
                    // TotalSeconds includes whole minutes, so 75.042 s shows as "75.042 Sec.";
                    // Milliseconds is the 0 to 999 part padded to three digits.
                    lblTimeSpan.Text = "Time Span: " + (int)ts.TotalSeconds + "." + ts.Milliseconds.ToString("000") + " Sec.";
                    lblStatus.Text = "Programmed Complete: " + DateTime.Now.ToShortTimeString();
                    MessageBox.Show("Cycle power to apply changes", "Program Complete.");
                    // The flags stay set, but the stopped timer no longer reads them until the
                    // next Program click.
                    enableButtons();
                }
            }

            else if (_Error != 0)
            {
                // err keeps the code for the status label and validateErr below.
                int err = _Error;
                // _xferStart true means the transfer had begun before the error; otherwise the
                // error came from updateFlash before any transfer event.
                if (_xferStart == true)
                {
                    progressTimer.Stop();
                    pBar.Value = 1;
                    pBar.Enabled = false;
                    pBar.Visible = false;
                    MessageBox.Show("Connection dropped to control head.");
                    // InitializeContents clears _Error and the transfer flags; the code shown below
                    // was read before it.
                    InitializeContents();
                    enableButtons();
                }
                else
                {
                    // Here the flags are not reset, so _Error stays non-zero until the next
                    // updateFlash clears it.
                    progressTimer.Stop();
                }

                pBar.Value = 1;
                pBar.Enabled = false;
                pBar.Visible = false;
                // Shows the raw numeric code, for example "Status : 201".
                lblStatus.Text = "Status : " + err;
                // validateErr may call InitializeContents again, which disables Program; the next
                // line turns both buttons back on.
                validateErr(err);
                enableButtons();
            }
        }

        // Program button function

        private void btnProgram_Click(object sender, EventArgs e)
        {
            // Both buttons stay off until completion or an error branch in progressTimer_Tick
            // turns them on again.
            disableButtons();
            lblStatus.ForeColor = Color.Black;
            lblStatus.Text = "Status : Connecting.";
            // Taken before the thread starts, so connection time counts in the shown time span.
            date1 = DateTime.Now; // start timing

            //Update programming timer
            progressTimer.Enabled = true;
            
            // Thread to start programming
            Thread myThread = new Thread(new ThreadStart(updateFlash));
            // The upload runs on its own thread, so the message loop and progressTimer keep
            // running; a new Thread is a foreground thread, so the process waits for it on exit.
            myThread.Start();
        }

        // UpdateFlash - Main procedure for the update of the ALDEFEN Commander
        private void updateFlash()
        {
            // A new Tftp object is created for each attempt, so handlers added to an earlier one
            // are not carried over; the earlier one is disposed first.
            mTftp.Dispose();
            // This instance is not added to components, so the form's Dispose does not reach it.
            mTftp = new Tftp();
            
            try
            {
                // When Idle is false, nothing is uploaded and no flag is reset.
                if (mTftp.Idle)
                {
                    // Cleared before the upload, so an old code does not send progressTimer_Tick
                    // into its error branch.
                    _Error = 0;
                    mTftp.Interrupt();
                    mTftp.Timeout = 60;
                    mTftp.RetransmitTimeout = 3;
                    mTftp.TFTPServer = ipServer;
                    mTftp.LocalFile = mFileName;                            //Binary file to upload with .BTL extension

                    // Reset before the handlers are attached and before PutFile, so no event of
                    // this attempt is overwritten.
                    _xferComplete = false;
                    _xferStart = false;
                    _uploadPercent = 0;
                    mTftp.OnTransfer += new Tftp.OnTransferHandler(mTftp_OnTransfer);
                    mTftp.OnStartTransfer += new Tftp.OnStartTransferHandler(mTftp_OnStartTransfer);
                    mTftp.OnEndTransfer += new Tftp.OnEndTransferHandler(mTftp_OnEndTransfer);
                    // Sends LocalFile to TFTPServer; errors come back as IPWorksTftpException and
                    // end up in _Error.
                    mTftp.PutFile();                                        //Begin upload
                }
            }
            catch (IPWorksTftpException e)
            {
                // The code is read by the next progressTimer tick, which shows it and calls
                // validateErr.
                _Error = e.Code;
                Trace.TraceError(e.ToString());
            }
        }

        // Upload start method
        void mTftp_OnStartTransfer(object sender, TftpStartTransferEventArgs e)
        {
            //Timer to track programming duration
            _xferStart = true;

            try
            {
                // Starts polling even when the Program click did not enable the timer.
                progressTimer.Start();

            }
            catch (Exception ex) { Trace.TraceError("_OnStartTransfer : " + ex); }
    
            Trace.TraceInformation("File: " + safefilename + " Xfer Started.");

            //recycle the start xfer event since its no longer needed until new TFTP object is initialized.
            mTftp.OnStartTransfer -= new Tftp.OnStartTransferHandler(mTftp_OnStartTransfer);
        }

        // File transfer method to check on completed bytes transfered
        void mTftp_OnTransfer(object sender, TftpTransferEventArgs e)
        {
            // Both values are written on whatever thread raises the event and read later by
            // progressTimer_Tick.
            _bytesXfered = e.BytesTransferred;
            _uploadPercent = e.PercentDone;

            // The non-short-circuit | evaluates both sides, which gives the same result for these
            // two bools; at 100% or on an error the handler detaches, so _uploadPercent stops
            // changing.
            if (e.PercentDone == 100 | _Error != 0)
            {
                mTftp.OnTransfer -= new Tftp.OnTransferHandler(mTftp_OnTransfer);
            }
        }

        // Upload end method - sets permission flag for upload complete
        void mTftp_OnEndTransfer(object sender, TftpEndTransferEventArgs e)
        {
            // The only place the completion flag is set.
            _xferComplete = true;
            Trace.TraceInformation("File: " + safefilename + " Xfer Completed.");
            //recycle the Xfer event.. Not neccessary, but just incase
            mTftp.OnEndTransfer -= new Tftp.OnEndTransferHandler(mTftp_OnEndTransfer);  
        }

        // Enable all buttons
        private void enableButtons()
        {
            // Called after completion, after errors and after a valid file pick.
            btnSelect.Enabled = true;
            btnProgram.Enabled = true;
        }

        // Disable all buttons
        private void disableButtons()
        {
            btnProgram.Enabled = false;
            btnSelect.Enabled = false;
        }

        // All associated TFTP Uploader errors are list here.
        private void validateErr(int err)
        {
            // Maps IPWorks TFTP codes to messages; codes not listed here show nothing.
            string message;
            string caption = "TFTP Error:";

            // Cases 122 to 129 and 305 to 307 show a message and reset the form; 130 only shows a
            // message; 201 and 301 show a message and re-enable the buttons; 302 to 304 do
            // nothing.
            switch (err)
            {
                case 122: //Packet to big                
                    message = "Packet To Large";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 123: //wrong response type                 
                    message = "Wrong Response Type";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 124: //Server error                            
                    message = "Server Error";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 125: //invalid server response
                    message = "Invalid Server Response";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 126: //Invalid local file
                    message = "Invalid Local File";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 127: //Can't open loacl file
                    message = "Can't Open Local File";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 128: // Can't write to local file
                    message = "Can't Write To Local File";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 129: //Can't read local file
                    message = "Can't Read Local File";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                // No reset here, so the current flags and labels stay as they are.
                case 130: //busy
                    message = "Busy Performing Current Transfer";
                    DisplayErr(message, caption);
                    break;
                // enableButtons is also called by progressTimer_Tick right after this method
                // returns.
                case 201: //Timeout
                    message = "Timeout occured";
                    DisplayErr(message, caption);
                    enableButtons();
                    break;
                case 301://missin knowledge -- but takes 1 min to timeout.
                    message = "Timeout occured";
                    DisplayErr(message, caption);
                    enableButtons();
                    break;
                case 305://missin knowledge - maybe ensure size is <8MB?
                    message = "Server Error";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 306:
                    message = "Invalid Response Type";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                case 307: //unknown error
                    message = "Invalid Response From Server";
                    DisplayErr(message, caption);
                    InitializeContents();
                    break;
                // No dialog; the status label already shows the numeric code.
                case 302: //network Erro
                case 303: //Connection reset
                case 304: //Conenction Refused
                    break;
            }
        }

        // Display error message and offer a retry
        private void DisplayErr(string message, string caption)
        {
            // The elapsed time is cleared, since no completed transfer happened.
            lblTimeSpan.Text = "";
            lblStatus.ForeColor = Color.Red;
            MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
            DialogResult result = MessageBox.Show(message, caption, buttons);

            // OK renames Program to "Retry"; when validateErr then calls InitializeContents the
            // text goes back to "Program", so "Retry" stays only for codes 130, 201 and 301.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                btnProgram.Text = "Retry";
            }
        }

        // Open file button
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same steps as btnSelect_Click; keep the two in step.
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "BTL Files|*.btl";
            if (open.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Clears any existing labels that may have already been used.
                    ClearLabels();
                    btnProgram.Enabled = false;

                    FileInfo info = new FileInfo(open.FileName);

                    // Check file extension, returns if if fails...kind of messy
                    if (String.Compare(info.Extension, mFileExtension, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // Returns silently with Program disabled, as in btnSelect_Click.
                        return;
                    }

                    lblSelect.Text = "File : " + info.Name;
                    lblFileSize.Text = "Size : " + info.Length.ToString() + " Bytes";   //File binary file size
                    txtBrowse.Text = info.FullName;
                    mFileLength = info.Length;
                    safefilename = open.SafeFileName;
                    mFileName = open.FileName;
                    // A missing or empty file shows a message and keeps Program disabled.
                    if (info.Exists == true && info.Length > 0)
                    {
                        pBar.Minimum = 1;
                        enableButtons();
                    }
                    else
                    {
                        MessageBox.Show("Your file selected in invalid");
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError(": {0}", ex.ToString());
                }
            }
        }

        // Debug menu item
        private void getIPToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        #region Form Properties

        public string Version
        {
            // Program.Main sets this with the assembly version before the form is shown.
            set { lblVersion.Text = String.Format("Version {0}", value); }
        }

        #endregion Form Properties

        // Help menu comands
        private void aboutToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Software version 1.0.0.1", "Control head bootloader");
        }

        private void instructionsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The presence of this registry key under HKLM\Software is the only check made before
            // the PDF is opened.
            RegistryKey keyPath = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Adobe");

            if (keyPath != null)
            {
                // instructions.pdf is looked for in the folder the executable starts from.
                string QualifiedFileName = Path.Combine(Application.StartupPath, "instructions.pdf");
                Process proc = new Process();
                proc.StartInfo.FileName = QualifiedFileName;

                proc.Start();
            }
            else
            {
                MessageBox.Show("Adobe Reader is not installed!");
            }
        }

        #region Dispose
        /// <summary>
        /// components holds the designer's Tftp and both timers; the Tftp created by updateFlash is
        /// not part of it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Windows Designer Components
        /// <summary>
        /// pBar runs from 1 to 101, the window is fixed at 368 by 288, and txtInfo and lblType are
        /// placed below the 250-pixel client height, so they lie outside the visible area.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
            this.mTftp = new nsoftware.IPWorks.Tftp(this.components);
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnProgram = new System.Windows.Forms.Button();
            this.txtBrowse = new System.Windows.Forms.TextBox();
            this.lblSelect = new System.Windows.Forms.Label();
            this.lblFileSize = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.lblTimeSpan = new System.Windows.Forms.Label();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.progressTimer = new System.Windows.Forms.Timer(this.components);
            this.lblVersion = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.FiletoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.getIPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.instructionsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.lblStatus = new System.Windows.Forms.Label();
            this.txtInfo = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.instructionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mTftp
            // 
            this.mTftp.About = "IP*Works! V9 [Build 5414]";
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(15, 66);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(98, 49);
            this.btnSelect.TabIndex = 0;
            this.btnSelect.Text = "Browse";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnProgram
            // 
            this.btnProgram.Location = new System.Drawing.Point(231, 66);
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.Size = new System.Drawing.Size(98, 49);
            this.btnProgram.TabIndex = 1;
            this.btnProgram.Text = "Program";
            this.btnProgram.UseVisualStyleBackColor = true;
            this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
            // 
            // txtBrowse
            // 
            this.txtBrowse.Location = new System.Drawing.Point(15, 27);
            this.txtBrowse.Name = "txtBrowse";
            this.txtBrowse.ReadOnly = true;
            this.txtBrowse.ShortcutsEnabled = false;
            this.txtBrowse.Size = new System.Drawing.Size(314, 20);
            this.txtBrowse.TabIndex = 2;
            // 
            // lblSelect
            // 
            this.lblSelect.AutoSize = true;
            this.lblSelect.Location = new System.Drawing.Point(36, 130);
            this.lblSelect.Name = "lblSelect";
            this.lblSelect.Size = new System.Drawing.Size(37, 13);
            this.lblSelect.TabIndex = 3;
            this.lblSelect.Text = "Select";
            // 
            // lblFileSize
            // 
            this.lblFileSize.AutoSize = true;
            this.lblFileSize.Location = new System.Drawing.Point(36, 150);
            this.lblFileSize.Name = "lblFileSize";
            this.lblFileSize.Size = new System.Drawing.Size(55, 13);
            this.lblFileSize.TabIndex = 4;
            this.lblFileSize.Text = "File Size : ";
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(12, 295);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(34, 13);
            this.lblType.TabIndex = 5;
            this.lblType.Text = "Type:";
            // 
            // lblTimeSpan
            // 
            this.lblTimeSpan.AutoSize = true;
            this.lblTimeSpan.Location = new System.Drawing.Point(36, 174);
            this.lblTimeSpan.Name = "lblTimeSpan";
            this.lblTimeSpan.Size = new System.Drawing.Size(67, 13);
            this.lblTimeSpan.TabIndex = 6;
            this.lblTimeSpan.Text = "Time Span : ";
            // 
            // pBar
            // 
            this.pBar.Location = new System.Drawing.Point(39, 201);
            this.pBar.Maximum = 101;
            this.pBar.Minimum = 1;
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(273, 23);
            this.pBar.Step = 1;
            this.pBar.TabIndex = 7;
            this.pBar.Value = 1;
            this.pBar.Visible = false;
            // 
            // progressTimer
            // 
            this.progressTimer.Tick += new System.EventHandler(this.progressTimer_Tick);
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(222, 227);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(13, 13);
            this.lblVersion.TabIndex = 8;
            this.lblVersion.Text = "_";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FiletoolStripMenuItem,
            this.deviceToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.helpToolStripMenuItem1});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(352, 24);
            this.menuStrip1.TabIndex = 9;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // FiletoolStripMenuItem
            // 
            this.FiletoolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem});
            this.FiletoolStripMenuItem.Name = "FiletoolStripMenuItem";
            this.FiletoolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.FiletoolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // deviceToolStripMenuItem
            // 
            this.deviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.resetConnectionToolStripMenuItem,
            this.getIPToolStripMenuItem});
            this.deviceToolStripMenuItem.Enabled = false;
            this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
            this.deviceToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.deviceToolStripMenuItem.Text = "Device";
            // 
            // resetConnectionToolStripMenuItem
            // 
            this.resetConnectionToolStripMenuItem.Name = "resetConnectionToolStripMenuItem";
            this.resetConnectionToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.resetConnectionToolStripMenuItem.Text = "Reset Connection";
            // 
            // getIPToolStripMenuItem
            // 
            this.getIPToolStripMenuItem.Name = "getIPToolStripMenuItem";
            this.getIPToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.getIPToolStripMenuItem.Text = "Get IP Address";
            this.getIPToolStripMenuItem.Click += new System.EventHandler(this.getIPToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(12, 20);
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem1,
            this.instructionsToolStripMenuItem1});
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            this.helpToolStripMenuItem1.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem1.Text = "Help";
            // 
            // aboutToolStripMenuItem1
            // 
            this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
            this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.aboutToolStripMenuItem1.Text = "About";
            this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.aboutToolStripMenuItem1_Click);
            // 
            // instructionsToolStripMenuItem1
            // 
            this.instructionsToolStripMenuItem1.Name = "instructionsToolStripMenuItem1";
            this.instructionsToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.instructionsToolStripMenuItem1.Text = "Instructions";
            this.instructionsToolStripMenuItem1.Click += new System.EventHandler(this.instructionsToolStripMenuItem1_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(36, 227);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(46, 13);
            this.lblStatus.TabIndex = 11;
            this.lblStatus.Text = "Status : ";
            // 
            // txtInfo
            // 
            this.txtInfo.Location = new System.Drawing.Point(15, 312);
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.Size = new System.Drawing.Size(297, 164);
            this.txtInfo.TabIndex = 12;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // instructionsToolStripMenuItem
            // 
            this.instructionsToolStripMenuItem.Name = "instructionsToolStripMenuItem";
            this.instructionsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.instructionsToolStripMenuItem.Text = "Instructions";
            // 
            // mainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 250);
            this.Controls.Add(this.txtInfo);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.lblTimeSpan);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.lblFileSize);
            this.Controls.Add(this.lblSelect);
            this.Controls.Add(this.txtBrowse);
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(368, 288);
            this.MinimumSize = new System.Drawing.Size(368, 288);
            this.Name = "mainForm";
            this.Text = "Control Head bootloader";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Windows Designer Components
    }
}
