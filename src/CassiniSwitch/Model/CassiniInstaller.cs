/*
 * Detects, installs and removes a replacement development web server in the shared DevServer
 * folder for VS 2008, 2010 and 2012. The constructor, and each install or uninstall that runs to
 * its end, calls UpdateData, which fills the public detection properties by probing the executable
 * under GetInstallDirectory. InstallCassini moves an original install to a sibling "_orig" backup,
 * recreates the folder and extracts embedded resources into it, stopping a running copy first.
 * UninstallCassini deletes the folder and moves the backup back. Failures are shown in a WPF
 * message box and end the operation instead of reaching the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Threading;

namespace CassiniSwitch.Model
{
	class CassiniInstaller
	{
		#region Installation detection properties

		/// <summary>
		/// The five properties per VS version are snapshots taken by UpdateData, so they reflect
		/// the disk only as of construction or the last completed install or uninstall.
		/// </summary>
		public bool IsVS2008Available { get; private set; }
		public bool IsVS2008DevServer { get; private set; }
		public bool IsVS2008Cassini { get; private set; }
		public bool IsVS2008X64 { get; private set; }
		public string VS2008Version { get; private set; }

		public bool IsVS2010Available { get; private set; }
		public bool IsVS2010DevServer { get; private set; }
		public bool IsVS2010Cassini { get; private set; }
		public bool IsVS2010X64 { get; private set; }
		public string VS2010Version { get; private set; }

		public bool IsVS2012Available { get; private set; }
		public bool IsVS2012DevServer { get; private set; }
		public bool IsVS2012Cassini { get; private set; }
		public bool IsVS2012X64 { get; private set; }
		public string VS2012Version { get; private set; }
		
		#endregion

		#region Constructor

		/// <summary>
		/// Construction touches the file system at once, because UpdateData probes every supported
		/// version.
		/// </summary>
		public CassiniInstaller()
		{
			UpdateData();
		}

		#endregion

		#region Installation detection and control

		/// <summary>
		/// Updates detection properties.
		/// </summary>
		private void UpdateData()
		{
			// Every probe uses the default .NET 2.0 executable name, e.g.
			// ...\10.0\WebDev.WebServer20.exe for 2010, so the 4.0 executable never affects these
			// properties.
			IsVS2008Available = IsVSAvailable(2008);
			IsVS2008DevServer = IsDevServerInstalled(2008);
			IsVS2008Cassini = IsCassiniInstalled(2008);
			IsVS2008X64 = IsCassiniX64(2008);
			VS2008Version = GetInstalledVersion(2008);

			IsVS2010Available = IsVSAvailable(2010);
			IsVS2010DevServer = IsDevServerInstalled(2010);
			IsVS2010Cassini = IsCassiniInstalled(2010);
			IsVS2010X64 = IsCassiniX64(2010);
			VS2010Version = GetInstalledVersion(2010);

			IsVS2012Available = IsVSAvailable(2012);
			IsVS2012DevServer = IsDevServerInstalled(2012);
			IsVS2012Cassini = IsCassiniInstalled(2012);
			IsVS2012X64 = IsCassiniX64(2012);
			VS2012Version = GetInstalledVersion(2012);
		}

		/// <summary>
		/// Maps a VS year to its DevServer subfolder; 0 gives an empty segment, which yields the
		/// DevServer parent folder itself, and any other unlisted year throws
		/// NotSupportedException. Example: 2012 gives &lt;common files&gt;\Microsoft
		/// Shared\DevServer\11.0.
		/// </summary>
		public string GetInstallDirectory(int vsVersion)
		{
			string vsYearPath;
			switch (vsVersion)
			{
				case 0:
					vsYearPath = "";
					break;
				case 2008:
					vsYearPath = "9.0";
					break;
				case 2010:
					vsYearPath = "10.0";
					break;
				case 2012:
					vsYearPath = "11.0";
					break;
				default:
					throw new NotSupportedException("Unsupported VS version " + vsVersion);
			}

			string programFilesx86Path = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
			// When the x86 common files path comes back empty, the plain common program files
			// folder is used instead.
			if (String.IsNullOrEmpty(programFilesx86Path))
			{
				programFilesx86Path = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
			}
			return Path.Combine(programFilesx86Path, "Microsoft Shared", "DevServer", vsYearPath);
		}

		// The executable filename is WebDev.WebServer.exe for VS2008; later versions
		// append the .NET version to the name.
		private string GetExecutablePath(int vsVersion, int netVersion)
		{
			// Example: (2010, 40) gives ...\10.0\WebDev.WebServer40.exe, while (2008, 40) gives
			// ...\9.0\WebDev.WebServer.exe because the .NET number is dropped for 2008.
			return Path.Combine(GetInstallDirectory(vsVersion), "WebDev.WebServer" + (vsVersion > 2008 ? netVersion.ToString() : "") + ".exe");
		}

		/// <summary>
		/// Returns true if the specified VS version is installed.
		/// </summary>
		/// <param name="vsVersion">The VS version (2008, 2010, etc.).</param>
		public bool IsVSAvailable(int vsVersion)
		{
			// Only the folder's existence is checked, so a folder holding the replacement, or an
			// empty one, also counts as available.
			string installDir = GetInstallDirectory(vsVersion);
			return Directory.Exists(installDir);
		}

		/// <summary>
		/// Returns true when current installation is Development server for the specified VS version.
		/// </summary>
		/// <param name="vsVersion">The VS version (2008, 2010, etc.).</param>
		/// <param name="netVersion">The .NET version (20 or 40).</param>
		public bool IsDevServerInstalled(int vsVersion, int netVersion = 20)
		{
			string exePath = GetExecutablePath(vsVersion, netVersion);
			if (!File.Exists(exePath))
			{
				return false;
			}
			FileVersionInfo vi = FileVersionInfo.GetVersionInfo(exePath);
			// Original and replacement are told apart only by whether ProductName contains
			// "cassini", ignoring case; a missing file makes both this and IsCassiniInstalled
			// return false.
			return
				!vi.ProductName.ToLowerInvariant().Contains("cassini");
		}

		/// <summary>
		/// Returns true when current installation is Cassini for the specified VS version.
		/// </summary>
		/// <param name="vsVersion">The VS version (2008, 2010, etc.).</param>
		/// <param name="netVersion">The .NET version (20 or 40).</param>
		public bool IsCassiniInstalled(int vsVersion, int netVersion = 20)
		{
			string exePath = GetExecutablePath(vsVersion, netVersion);
			if (!File.Exists(exePath))
			{
				return false;
			}
			FileVersionInfo vi = FileVersionInfo.GetVersionInfo(exePath);
			return
				vi.ProductName.ToLowerInvariant().Contains("cassini");
		}

		/// <summary>
		/// Returns true when current Cassini installation for the specified VS version is x64.
		/// Should only be called when IsCassiniInstalled() returned true.
		/// </summary>
		/// <param name="vsVersion">The VS version (2008, 2010, etc.).</param>
		/// <param name="netVersion">The .NET version (20 or 40).</param>
		public bool IsCassiniX64(int vsVersion, int netVersion = 20)
		{
			string exePath = GetExecutablePath(vsVersion, netVersion);
			if (!File.Exists(exePath))
			{
				return false;
			}
			// Reads the assembly header from the file; only an Amd64 build returns true, so x86
			// and MSIL builds both give false.
			AssemblyName aname = AssemblyName.GetAssemblyName(exePath);
			return aname.ProcessorArchitecture == ProcessorArchitecture.Amd64;
		}

		/// <summary>
		/// Returns the product version from the installed Cassini file for the specified VS version.
		/// </summary>
		/// <param name="vsVersion">The VS version (2008, 2010, etc.).</param>
		public string GetInstalledVersion(int vsVersion)
		{
			// Null means either no executable or one that is not the replacement, so callers
			// cannot tell those two cases apart from the result.
			string exePath = GetExecutablePath(vsVersion, 20);
			if (!File.Exists(exePath))
			{
				return null;
			}
			FileVersionInfo vi = FileVersionInfo.GetVersionInfo(exePath);
			if (!vi.ProductName.ToLowerInvariant().Contains("cassini"))
			{
				return null;
			}
			return vi.ProductVersion;
		}

		/// <summary>
		/// Restores the original DevServer installation by copying the backup.
		/// </summary>
		public void UninstallCassini(int vsVersion)
		{
			// The backup sits beside the install folder, e.g. ...\DevServer\10.0_orig.
			string installDir = GetInstallDirectory(vsVersion);
			string backupDir = installDir + "_orig";
			// The restore runs only when the original server is not in place; otherwise nothing
			// moves and only the properties are refreshed.
			if (!IsDevServerInstalled(vsVersion, 20))
			{
				if (!Directory.Exists(backupDir))
				{
					ReportError("The DevServer backup directory does not exist.", null);
					return;
				}

				if (Directory.Exists(installDir))
				{
					try
					{
						// The replacement folder is deleted recursively first because
						// Directory.Move fails when the target already exists.
						Directory.Delete(installDir,true);
					}
					catch (Exception ex)
					{
						ReportError("The Cassini installation directory could not be deleted.", ex);
						return;
					}
				}
				try
				{
					Directory.Move(backupDir, installDir);
				}
				catch (Exception ex)
				{
					ReportError("The DevServer backup directory could not be restored.", ex);
					return;
				}
			}

			UpdateData();
		}

		/// <summary>
		/// Installs the Cassini replacement.
		/// </summary>
		public void InstallCassini(int vsVersion, bool x64)
		{
			// Selects the embedded resource folder, appfiles.x86 or appfiles.x64.
			string bitness = x64 ? "x64" : "x86";
			string installDir = GetInstallDirectory(vsVersion);
			string backupDir = installDir + "_orig";

			// A backup is made only when the original server is present; if the folder is missing
			// or already holds the replacement, files are written over it directly, which is how a
			// reinstall or bitness change proceeds.
			if (Directory.Exists(installDir) && IsDevServerInstalled(vsVersion, 20))
			{
				if (!Directory.Exists(backupDir))
				{
					try
					{
						Directory.Move(installDir, backupDir);
					}
					catch (Exception ex)
					{
						ReportError("The DevServer installation directory could not be moved to a backup name.", ex);
						return;
					}
				}
				else
				{
					// Stops rather than overwrite an existing backup, which may be the only copy
					// of the original server.
					ReportError("The DevServer backup directory already exists but was not expected to.\n" +
						"Please check the directories and delete the backup directory \"" + backupDir + "\".", null);
					return;
				}
			}

			try
			{
				// CreateDirectory does nothing when the folder already exists, as on a reinstall.
				Directory.CreateDirectory(installDir);
			}
			catch (Exception ex)
			{
				ReportError("The installation directory could not be created.", ex);
				return;
			}

			try
			{
				// 2010 and 2012 get both the 2.0 and 4.0 executables and configs; 2008 gets the
				// 2.0 build saved under the unsuffixed name that GetExecutablePath expects.
				if (vsVersion > 2008)
				{
					WriteResourceFile("appfiles." + bitness, "WebDev.WebServer20.exe", installDir);
					WriteResourceFile("appfiles." + bitness, "WebDev.WebServer20.exe.config", installDir);
					WriteResourceFile("appfiles." + bitness, "WebDev.WebServer40.exe", installDir);
					WriteResourceFile("appfiles." + bitness, "WebDev.WebServer40.exe.config", installDir);
				}
				else
				{
					WriteResourceFile("appfiles." + bitness, "WebDev.WebServer20.exe", installDir, "WebDev.WebServer.exe");
					WriteResourceFile("appfiles." + bitness, "WebDev.WebServer20.exe.config", installDir, "WebDev.WebServer.exe.config");
				}
			}
			catch (Exception ex)
			{
				// This also catches the OperationCanceledException thrown when the user declines
				// to stop a running copy; files written before the failure remain and UpdateData
				// is skipped.
				ReportError("The Cassini application files could not be saved in the installation directory.", ex);
				return;
			}

			UpdateData();
		}

		public void ReportError(string msg, Exception ex)
		{
			// The exception message, when given, is appended on its own line.
			MessageBox.Show(msg + (ex != null ? "\n" + ex.Message : ""), "Installation error",
				MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// The manifest name is "CassiniSwitch." + resourcePath + "." + resourceName, e.g.
		/// CassiniSwitch.appfiles.x64.WebDev.WebServer40.exe; targetName lets the file be saved
		/// under another name.
		/// </summary>
		private void WriteResourceFile(string resourcePath, string resourceName, string targetDir, string targetName = null)
		{
			if (targetName == null)
			{
				targetName = resourceName;
			}
			string targetPath = Path.Combine(targetDir, targetName);

			// Check if Cassini is running, stop it eventually
			foreach (Process proc in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(targetName)))
			{
				// Processes found by name are matched against the exact target path, so servers
				// started from other folders are left running; after the first match the loop
				// ends.
				if (PathEquals(proc.MainModule.FileName, targetPath))
				{
					if (MessageBox.Show("The Cassini application to be installed is currently running. Terminate and continue?", "Process running",
						MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
					{
						throw new OperationCanceledException("The running Cassini application was not terminated.");
					}
					try
					{
						// Asks the process to close, then kills it if it has not exited within 500
						// ms; InvalidOperationException, thrown when the process is already gone,
						// is swallowed, and a fixed 250 ms pause follows before the file is
						// overwritten.
						proc.CloseMainWindow();
						if (!proc.WaitForExit(500))
						{
							proc.Kill();
						}
					}
					catch (InvalidOperationException)
					{
						// Unclean process shutdown, ignore
					}
					Thread.Sleep(250);
					break;
				}
			}

			// Extract resource to file
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("CassiniSwitch." + resourcePath + "." + resourceName))
			{
				// FileMode.Create truncates an existing file, so an older copy is fully replaced.
				using (FileStream fstream = new FileStream(targetPath, FileMode.Create))
				{
					stream.CopyTo(fstream);
				}
			}
		}

		/// <summary>
		/// Empty or whitespace paths never match. Both paths are made absolute and stripped of
		/// trailing backslashes, then compared ordinally, ignoring case except on Unix; e.g.
		/// "C:\Dir\" equals "c:\dir".
		/// </summary>
		private static bool PathEquals(string path1, string path2)
		{
			if (String.IsNullOrWhiteSpace(path1))
			{
				return false;
			}
			if (String.IsNullOrWhiteSpace(path2))
			{
				return false;
			}
			// TrimEnd to ensure volume roots and directory paths don't have a trailing backslash.
			path1 = Path.GetFullPath(path1.Trim()).TrimEnd('\\');
			path2 = Path.GetFullPath(path2.Trim()).TrimEnd('\\');
			return String.Compare(path1, path2, Environment.OSVersion.Platform == PlatformID.Unix
				? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
		}

		#endregion

		#region Misc

		/// <summary>
		/// Reads the attribute from the entry assembly, the launching executable, and returns null
		/// when it is absent.
		/// </summary>
		public static string AssemblyFileVersion
		{
			get
			{
				object[] attribute = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
				if (attribute != null && attribute.Length > 0)
				{
					return ((AssemblyFileVersionAttribute)attribute[0]).Version;
				}
				return null;
			}
		}

		public static string AssemblyCopyright
		{
			get
			{
				object[] attribute = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				if (attribute != null && attribute.Length > 0)
				{
					return ((AssemblyCopyrightAttribute)attribute[0]).Copyright;
				}
				return null;
			}
		}

		#endregion
	}
}
