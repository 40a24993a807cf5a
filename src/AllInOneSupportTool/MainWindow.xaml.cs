/*
 * Backs a WPF window whose buttons start Windows tools, open or download remote-support programs,
 * capture a disk image and write a system report. Each handler builds a path or command line,
 * starts an external process, and then reports through the status bar or a message box. Handlers
 * wrapped in try send failures to LogError, which appends them to a log on the desktop, and then
 * show a message box. The image and report handlers share a folder named after the machine on the
 * desktop, and the log viewer opens the report written there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace AllInOneSupportTool
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This sets a UI element, so it must run on the UI thread. CreateSystemImage runs on a
        /// pool thread and reaches it through Dispatcher.Invoke.
        /// </summary>
        private void UpdateStatus(string message)
        {
            StatusBarText.Text = message;
        }

        // --- Menu Click Event Handlers ---
        private void ExitMenu_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        // --- Button Click Event Handlers ---
        private void btnRemoteDesktop_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("mstsc");
            UpdateStatus("Remote Desktop started.");
        }

        /// <summary>
        /// Awaiting keeps the window responsive while the uninstall and the download run. Errors
        /// are caught inside InstallOrUpdateKaseyaAgentAsync, so none escape this async void
        /// handler.
        /// </summary>
        private async void btnInstallKaseyaAgent_Click(object sender, RoutedEventArgs e)
        {
            UpdateStatus("Installing/Uninstalling Kaseya Agent...");
            await InstallOrUpdateKaseyaAgentAsync();
        }
        
        /// <summary>
        /// The steps run in order. If the uninstaller exists at its fixed path, it runs and is
        /// waited on. The installer is then downloaded to the temp folder and started. A missing
        /// uninstaller only shows a message, and the install continues.
        /// </summary>
        private async Task InstallOrUpdateKaseyaAgentAsync()
        {
            try
            {
                // Path to the old Kaseya Agent uninstaller (adjust if needed)
                string uninstallCommand = @"C:\Program Files (x86)\Kaseya\Agent\uninstall.exe";
                if (File.Exists(uninstallCommand))
                {
                    Process uninstaller = Process.Start(uninstallCommand);
                    UpdateStatus("Uninstalling old Kaseya agent...");
                    // WaitForExit blocks, so it runs on a pool thread. The await returns to the UI
                    // thread, and the old agent is gone before the new installer is fetched.
                    await Task.Run(() => uninstaller.WaitForExit());
                }
                else
                {
                    MessageBox.Show("Old Kaseya Agent not found or no uninstaller available.");
                }

                string installerUrl = "https://vsa.example/mkDefault.asp?id=YOUR_AGENT_PACKAGE_ID";

                // The file name is fixed, so each run overwrites the previous download in the temp
                // folder.
                string installerPath = Path.Combine(Path.GetTempPath(), "KaseyaAgent.exe");

                // Download the installer
                using (WebClient client = new WebClient())
                {
                    // A failed download (network error or bad URI) jumps to the catch block, and
                    // the installer is not started.
                    await client.DownloadFileTaskAsync(new Uri(installerUrl), installerPath);
                    UpdateStatus("Downloaded Kaseya Agent.");
                }

                // Run the installer
                Process.Start(installerPath);
                // The installer is started but not waited on, so this status marks the launch, not
                // a finished install.
                UpdateStatus("Kaseya Agent installation initiated.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to install Kaseya Agent");
                MessageBox.Show("Failed to install Kaseya Agent: " + ex.Message);
            }
        }

        /// <summary>
        /// Each error becomes one line holding the local time, the caller's message and the
        /// exception message, with no stack trace.
        /// </summary>
        private void LogError(Exception ex, string message)
        {
            string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "AllInOneSupportTool.log");
            // AppendAllText creates the file on first use and adds to it afterwards.
            File.AppendAllText(logFile, $"{DateTime.Now}: {message} - {ex.Message}\n");
        }

        // --- Additional Functions Event Handlers ---

        private void OpenTeamViewer_Click(object sender, RoutedEventArgs e)
        {
            // The program is launched only from this fixed path. Any other install location leads
            // to the download branch.
            string teamViewerPath = @"C:\Program Files (x86)\TeamViewer\TeamViewer.exe";  // Example path
            if (File.Exists(teamViewerPath))
            {
                Process.Start(teamViewerPath);
                UpdateStatus("TeamViewer opened.");
            }
            else
            {
                MessageBox.Show("TeamViewer not found. Downloading and installing the latest version...");
                // The call runs until the download's first await and then returns. The click
                // handler ends while the download goes on, and errors are handled inside
                // InstallTeamViewer.
                InstallTeamViewer();
            }
        }

        /// <summary>
        /// This follows the same download-then-start pattern as the agent install, without an
        /// uninstall step.
        /// </summary>
        private async Task InstallTeamViewer()
        {
            try
            {
                string installerUrl = "https://download.teamviewer.com/download/TeamViewer_Setup.exe";  // Example URL
                string installerPath = Path.Combine(Path.GetTempPath(), "TeamViewer_Setup.exe");

                using (WebClient client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(new Uri(installerUrl), installerPath);
                    UpdateStatus("TeamViewer downloaded.");
                }

                Process.Start(installerPath);
                UpdateStatus("TeamViewer installation started.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to install TeamViewer");
                MessageBox.Show("Failed to install TeamViewer: " + ex.Message);
            }
        }

        private void OpenAnyDesk_Click(object sender, RoutedEventArgs e)
        {
            string anyDeskPath = @"C:\Program Files (x86)\AnyDesk\AnyDesk.exe";  // Example path
            if (File.Exists(anyDeskPath))
            {
                Process.Start(anyDeskPath);
                UpdateStatus("AnyDesk opened.");
            }
            else
            {
                MessageBox.Show("AnyDesk not found. Downloading and installing the latest version...");
                // As with the other remote tool, the handler does not wait for this download to
                // finish.
                InstallAnyDesk();
            }
        }

        private async Task InstallAnyDesk()
        {
            try
            {
                string installerUrl = "https://download.anydesk.com/AnyDesk.exe";  // Example URL
                string installerPath = Path.Combine(Path.GetTempPath(), "AnyDesk_Setup.exe");

                using (WebClient client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(new Uri(installerUrl), installerPath);
                    UpdateStatus("AnyDesk downloaded.");
                }

                Process.Start(installerPath);
                UpdateStatus("AnyDesk installation started.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to install AnyDesk");
                MessageBox.Show("Failed to install AnyDesk: " + ex.Message);
            }
        }

        /// <summary>
        /// Task.Run moves the folder and file work, and the process launch, off the UI thread.
        /// </summary>
        private async void btnCreateImage_Click(object sender, RoutedEventArgs e)
        {
            await Task.Run(() => CreateSystemImage());
        }

        /// <summary>
        /// This writes an exclusion config and launches a DISM capture of C:\ into a folder named
        /// after the machine on the desktop. It returns as soon as the console starts, not when the
        /// capture ends.
        /// </summary>
        private void CreateSystemImage()
        {
            try
            {
                string computerName = Environment.MachineName;
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string outputDirectory = Path.Combine(desktopPath, computerName);

                if (!Directory.Exists(outputDirectory))
                {
                    Directory.CreateDirectory(outputDirectory);
                }

                string outputFile = Path.Combine(outputDirectory, "Image.wim");
                string systemDrive = @"C:\"; // System drive to capture

                // Keep the image's own folder out of the capture, beside DISM's default exclusions
                string configFile = Path.Combine(outputDirectory, "WimScript.ini");
                File.WriteAllLines(configFile, new[]
                {
                    "[ExclusionList]",
                    "\"" + outputDirectory.Substring(systemDrive.Length - 1) + "\"",
                    @"\$ntfs.log", @"\hiberfil.sys", @"\pagefile.sys", @"\swapfile.sys",
                    @"""\System Volume Information""", @"\RECYCLER", @"\Windows\CSC"
                });

                // Run DISM command to capture the system image as WIM, and keep its window open to show the result
                string command = "/K dism /Capture-Image /ImageFile:\"" + outputFile + "\" /CaptureDir:" + systemDrive + " /Name:\"" + computerName + "\" /ConfigFile:\"" + configFile + "\"";
                // The image and config paths are quoted for spaces. The capture directory is
                // passed unquoted as C:\. The process is not waited on.
                Process.Start("cmd.exe", command);

                // This code runs on a pool thread, so the status update is marshalled to the UI
                // thread.
                Dispatcher.Invoke(() => UpdateStatus("Image capture initiated. This may take some time."));
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to create image");
                // This catch block also runs on the pool thread started by btnCreateImage_Click.
                MessageBox.Show("Failed to create image: " + ex.Message);
            }
        }

        private void btnNetworkDiagnostics_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string pingTarget = "8.8.8.8"; // Ping Google's DNS
                // /K leaves the console open after ping ends, so the replies stay readable.
                string command = "/K ping " + pingTarget;
                
                Process.Start("cmd.exe", command);
                UpdateStatus("Network diagnostics initiated.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to run network diagnostics");
                MessageBox.Show("Failed to run network diagnostics: " + ex.Message);
            }
        }

        private void btnHardwareDiagnostics_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: Running chkdsk on the C drive
                string command = "/K chkdsk C:";
                // Without repair switches, chkdsk only scans C: and reports. The /K window keeps
                // the results on screen.
                Process.Start("cmd.exe", command);
                UpdateStatus("Hardware diagnostics initiated. This may take some time.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to run hardware diagnostics");
                MessageBox.Show("Failed to run hardware diagnostics: " + ex.Message);
            }
        }

        private void btnInventoryManagement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // systeminfo prints its inventory into a console that stays open, unlike the
                // redirected run in btnGenerateReport_Click.
                string command = "/K systeminfo";
                Process.Start("cmd.exe", command);
                UpdateStatus("Inventory management initiated.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to manage inventory");
                MessageBox.Show("Failed to manage inventory: " + ex.Message);
            }
        }

        private void btnScriptRunner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string command = "Write-Output 'This is where Office 365 removal script would run';";
                // -NoExit keeps the PowerShell window open after the command runs, so its output
                // stays visible.
                Process.Start("powershell.exe", "-NoExit /C " + command);
                UpdateStatus("Script runner initiated.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to run script");
                MessageBox.Show("Failed to run script: " + ex.Message);
            }
        }

        private void btnPatchManagement_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Managing patches...");
            // The ms-settings URI opens the Windows Update page of the Settings app. Nothing is
            // installed by this code.
            Process.Start("ms-settings:windowsupdate-action");
            UpdateStatus("Patch management initiated.");
        }

        private void btnBackupRecovery_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Backing up or recovering data...");
            // sdclt.exe opens the Windows backup and restore control panel.
            Process.Start("sdclt.exe");
            UpdateStatus("Backup/Recovery initiated.");
        }

        /// <summary>
        /// The report goes to the same machine-named desktop folder as the image. systeminfo output
        /// is redirected into a text file, and the user is told only after the command exits.
        /// </summary>
        private async void btnGenerateReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string computerName = Environment.MachineName;
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string outputDirectory = Path.Combine(desktopPath, computerName);
                string outputFile = Path.Combine(outputDirectory, "SystemReport.txt");

                if (!Directory.Exists(outputDirectory))
                {
                    Directory.CreateDirectory(outputDirectory);
                }

                // Get system info and save it to a text file
                string command = "/C systeminfo > \"" + outputFile + "\"";
                // cmd performs the redirection, so each run overwrites SystemReport.txt. /C ends
                // the shell when systeminfo finishes, which lets WaitForExit return.
                Process report = Process.Start("cmd.exe", command);
                // Waiting on a pool thread ensures the file is complete before the message names
                // it, without freezing the window.
                await Task.Run(() => report.WaitForExit());

                MessageBox.Show("Report generated at " + outputFile);
                UpdateStatus("Report generated.");
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to generate report");
                MessageBox.Show("Failed to generate report: " + ex.Message);
            }
        }

        private void btnViewLogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string computerName = Environment.MachineName;
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string outputDirectory = Path.Combine(desktopPath, computerName);
                // The "logs" shown here are the SystemReport.txt written by
                // btnGenerateReport_Click, not the error log that LogError writes.
                string logFile = Path.Combine(outputDirectory, "SystemReport.txt");

                if (File.Exists(logFile))
                {
                    Process.Start("notepad.exe", logFile);
                }
                else
                {
                    // This message appears until a report has been generated on this machine.
                    MessageBox.Show("No logs found.");
                }
            }
            catch (Exception ex)
            {
                LogError(ex, "Failed to view logs");
                MessageBox.Show("Failed to view logs: " + ex.Message);
            }
        }
    }
}
