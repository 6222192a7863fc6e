/*
 * Shows, for Visual Studio 2008, 2010 and 2012, whether Cassini or the WebDev server is installed,
 * as bindable properties of the main window. All detection and install work goes to a
 * CassiniInstaller built in the constructor. Each year has the same set: availability, 64-bit
 * availability, three toggles and a status text. The toggle setters compare with the installer's
 * current state, call install or uninstall for that year, then raise notifications for every
 * version property, since the getters read live from the installer. Three lazily built commands
 * open the install folder or websites, and failures go to the installer's ReportError.
 */
namespace CassiniSwitch.ViewModel
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;
    using Unclassified.UI;
    using CassiniSwitch.Model;

    /// <summary>
    /// Implements ISupportsWaitCursor so this instance can be handed to ViewWaitCursor around each
    /// install or uninstall.
    /// </summary>
    internal class MainViewModel : ViewModelBase, ISupportsWaitCursor
    {
        #region Variables

        /// <summary>
        /// The main window.
        /// </summary>
        private Window view;

        /// <summary>
        /// The business logic.
        /// </summary>
        private CassiniInstaller installer;

        private DelegateCommand openInstallDirCommand;
        private DelegateCommand openAppWebsiteCommand;
        private DelegateCommand openCassiniWebsiteCommand;
        private Cursor cursor;

        #endregion

        #region Init

        /// <summary>
        /// The installer is created here, so every property getter can read from it as soon as the
        /// view binds.
        /// </summary>
        public MainViewModel(Window view) : base()
        {
            this.view = view;
            DisplayName = "CassiniSwitch";

            installer = new CassiniInstaller();
        }

        /// <summary>
        /// Raises change notifications for all eighteen version-related properties. Setters call
        /// this after each action because the getters reread the installer, and one action can
        /// change several values; for example, IsVS2010X64Available depends on IsVS2010Cassini.
        /// Cursor, MyVersion and MyCopyright are not included.
        /// </summary>
        private void AllPropertiesChanged()
        {
            OnPropertyChanged("IsVS2008Available");
            OnPropertyChanged("IsVS2008X64Available");
            OnPropertyChanged("IsVS2008DevServer");
            OnPropertyChanged("IsVS2008Cassini");
            OnPropertyChanged("IsVS2008X64");
            OnPropertyChanged("VS2008Version");
            OnPropertyChanged("IsVS2010Available");
            OnPropertyChanged("IsVS2010X64Available");
            OnPropertyChanged("IsVS2010DevServer");
            OnPropertyChanged("IsVS2010Cassini");
            OnPropertyChanged("IsVS2010X64");
            OnPropertyChanged("VS2010Version");
            OnPropertyChanged("IsVS2012Available");
            OnPropertyChanged("IsVS2012X64Available");
            OnPropertyChanged("IsVS2012DevServer");
            OnPropertyChanged("IsVS2012Cassini");
            OnPropertyChanged("IsVS2012X64");
            OnPropertyChanged("VS2012Version");
        }

        #endregion

        #region Properties

        public DelegateCommand OpenInstallDirCommand
        {
            get
            {
                // Created on first access and cached in the field, so the binding gets the same
                // command instance each time.
                if (openInstallDirCommand == null)
                {
                    openInstallDirCommand = new DelegateCommand(() =>
                        {
                            try
                            {
                                // Opens the directory the installer returns for argument 0 through
                                // the shell; any exception is passed to ReportError instead of
                                // leaving the command.
                                Process.Start(installer.GetInstallDirectory(0));
                            }
                            catch (Exception ex)
                            {
                                installer.ReportError("The installation base directory could not be opened.", ex);
                            }
                        });
                }
                return openInstallDirCommand;
            }
        }

        public DelegateCommand OpenAppWebsiteCommand
        {
            get
            {
                if (openAppWebsiteCommand == null)
                {
                    openAppWebsiteCommand = new DelegateCommand(() =>
                        {
                            try
                            {
                                // Starting an address opens it with the shell's default handler;
                                // failures are reported, not thrown.
                                Process.Start("http://dev.apps.example/apps/cassiniswitch");
                            }
                            catch (Exception ex)
                            {
                                installer.ReportError("The website could not be opened.", ex);
                            }
                        });
                }
                return openAppWebsiteCommand;
            }
        }

        public DelegateCommand OpenCassiniWebsiteCommand
        {
            get
            {
                if (openCassiniWebsiteCommand == null)
                {
                    openCassiniWebsiteCommand = new DelegateCommand(() =>
                        {
                            try
                            {
                                // Same pattern as the application website command, for the Cassini
                                // project site.
                                Process.Start("https://cassinidev.codeplex.com/");
                            }
                            catch (Exception ex)
                            {
                                installer.ReportError("The website could not be opened.", ex);
                            }
                        });
                }
                return openCassiniWebsiteCommand;
            }
        }

        #region MyCursor

        /// <summary>
        /// The mouse cursor of the application window.
        /// </summary>
        public Cursor Cursor
        {
            get { return cursor; }
            set
            {
                // Notifies only on a real change, so setting the same cursor twice raises no
                // event.
                if (value != cursor)
                {
                    cursor = value;
                    OnPropertyChanged("Cursor");
                }
            }
        }

        /// <summary>
        /// Set or retrieve whether the mouse cursor shall be wait cursor for the application window.
        /// </summary>
        public bool IsWaitCursor
        {
            // Only Cursors.Wait counts as true; any other cursor, including null, reads as false.
            get { return Cursor == Cursors.Wait; }
            // False sets the cursor to null, not to an arrow, which clears the override.
            set { Cursor = value ? Cursors.Wait : null; }
        }

        #endregion

        public string MyVersion
        {
            // Reads static assembly information from CassiniInstaller, so it does not depend on
            // the installer instance.
            get { return CassiniInstaller.AssemblyFileVersion.ToString(); }
        }

        public string MyCopyright
        {
            get { return CassiniInstaller.AssemblyCopyright.ToString(); }
        }

        public bool IsVS2008Available
        {
            get { return installer.IsVS2008Available; }
        }

        public bool IsVS2008X64Available
        {
            // The 64-bit choice is offered only when VS 2008 is found, Cassini is installed for
            // it, and the operating system is 64-bit. The 2010 and 2012 properties follow the same
            // rule.
            get { return IsVS2008Available && IsVS2008Cassini && Environment.Is64BitOperatingSystem; }
        }

        public bool IsVS2008DevServer
        {
            get { return installer.IsVS2008DevServer; }
            set
            {
                // The incoming value is only compared, not passed on: any change calls
                // UninstallCassini for 2008. The getter then reports whatever state the installer
                // detects.
                if (value != IsVS2008DevServer)
                {
                    // The using block disposes the ViewWaitCursor after the notifications are
                    // raised, also when the installer throws.
                    using (new ViewWaitCursor(this))
                    {
                        installer.UninstallCassini(2008);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public bool IsVS2008Cassini
        {
            get { return installer.IsVS2008Cassini; }
            set
            {
                if (value != IsVS2008Cassini)
                {
                    using (new ViewWaitCursor(this))
                    {
                        // Installs Cassini and keeps the current 64-bit setting; as with the dev
                        // server toggle, the new value only triggers the action.
                        installer.InstallCassini(2008, installer.IsVS2008X64);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public bool IsVS2008X64
        {
            get { return installer.IsVS2008X64; }
            set
            {
                if (value != IsVS2008X64)
                {
                    using (new ViewWaitCursor(this))
                    {
                        // Switching bitness is a fresh InstallCassini call for 2008 with the
                        // requested value.
                        installer.InstallCassini(2008, value);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public string VS2008Version
        {
            get
            {
                // Checks run in priority order: unavailable, then WebDev server, then a known
                // Cassini version, else "Not installed.". For example, a version of 4.0 with the
                // dev server absent gives "Cassini 4.0 installed.".
                if (!installer.IsVS2008Available)
                    return "Not available.";
                if (installer.IsVS2008DevServer)
                    return "WebDev server installed.";
                if (installer.VS2008Version != null)
                    return String.Format("Cassini {0} installed.", installer.VS2008Version);
                return "Not installed.";
            }
        }

        public bool IsVS2010Available
        {
            get { return installer.IsVS2010Available; }
        }

        public bool IsVS2010X64Available
        {
            // Same rule as for 2008: VS 2010 found, Cassini installed, 64-bit operating system.
            get { return IsVS2010Available && IsVS2010Cassini && Environment.Is64BitOperatingSystem; }
        }

        public bool IsVS2010DevServer
        {
            get { return installer.IsVS2010DevServer; }
            set
            {
                // Any change uninstalls Cassini for 2010, whatever the new value is.
                if (value != IsVS2010DevServer)
                {
                    using (new ViewWaitCursor(this))
                    {
                        installer.UninstallCassini(2010);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public bool IsVS2010Cassini
        {
            get { return installer.IsVS2010Cassini; }
            set
            {
                if (value != IsVS2010Cassini)
                {
                    using (new ViewWaitCursor(this))
                    {
                        // Keeps the current 2010 bitness while installing Cassini.
                        installer.InstallCassini(2010, installer.IsVS2010X64);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public bool IsVS2010X64
        {
            get { return installer.IsVS2010X64; }
            set
            {
                if (value != IsVS2010X64)
                {
                    using (new ViewWaitCursor(this))
                    {
                        // Reinstalls for 2010 with the requested bitness.
                        installer.InstallCassini(2010, value);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public string VS2010Version
        {
            get
            {
                // Same check order as VS2008Version, using the 2010 installer state.
                if (!installer.IsVS2010Available)
                    return "Not available.";
                if (installer.IsVS2010DevServer)
                    return "WebDev server installed.";
                if (installer.VS2010Version != null)
                    return String.Format("Cassini {0} installed.", installer.VS2010Version);
                return "Not installed.";
            }
        }

        public bool IsVS2012Available
        {
            get { return installer.IsVS2012Available; }
        }

        public bool IsVS2012X64Available
        {
            // 64-bit is offered only with VS 2012 found, Cassini installed and a 64-bit operating
            // system.
            get { return IsVS2012Available && IsVS2012Cassini && Environment.Is64BitOperatingSystem; }
        }

        public bool IsVS2012DevServer
        {
            get { return installer.IsVS2012DevServer; }
            set
            {
                // Any change uninstalls Cassini for 2012; the value itself is not used.
                if (value != IsVS2012DevServer)
                {
                    using (new ViewWaitCursor(this))
                    {
                        installer.UninstallCassini(2012);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public bool IsVS2012Cassini
        {
            get { return installer.IsVS2012Cassini; }
            set
            {
                if (value != IsVS2012Cassini)
                {
                    using (new ViewWaitCursor(this))
                    {
                        // Keeps the current 2012 bitness while installing Cassini.
                        installer.InstallCassini(2012, installer.IsVS2012X64);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public bool IsVS2012X64
        {
            get { return installer.IsVS2012X64; }
            set
            {
                if (value != IsVS2012X64)
                {
                    using (new ViewWaitCursor(this))
                    {
                        // Reinstalls for 2012 with the requested bitness, then refreshes every
                        // version property.
                        installer.InstallCassini(2012, value);
                        AllPropertiesChanged();
                    }
                }
            }
        }

        public string VS2012Version
        {
            get
            {
                // Same order as the other status texts: unavailable, WebDev server, known Cassini
                // version, then "Not installed.".
                if (!installer.IsVS2012Available)
                    return "Not available.";
                if (installer.IsVS2012DevServer)
                    return "WebDev server installed.";
                if (installer.VS2012Version != null)
                    return String.Format("Cassini {0} installed.", installer.VS2012Version);
                return "Not installed.";
            }
        }

        #endregion
    }
}
