/*
 * Exposes drive management to script callers through a COM-visible class whose methods return JSON
 * text or an empty string. The query methods (drive list, layout, status) read the drive cache
 * from TDriveCache and build their results with PjsonObj. The action methods (unlock, initialize,
 * uninitialize, password update, settings) open modal forms that work on a drive's RealDrive. Many
 * methods first refresh the cache through refreshDrives, and most public methods trace exceptions
 * instead of passing them to the script. getDriveStatus copies one drive's flags into instance
 * fields, and getDrivesList starts a one-time background refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Security.Principal;

using System.Reflection;
using System.Resources;
using System.ServiceProcess;

using TrustedDriveUI;
using TdmProxy;
using TdmUtil;
using TdmUtilC;


namespace TdmUserInterface {
	[ComVisible(true), Guid("B7E313E5-F2AF-46DB-AEAA-9CE2570846FA"), ProgId("TdmUserInterface.JScriptTunnel")]
	public class JScriptTunnel : IXJST {

		static bool firstGetDrives = true;
		/// <summary>
		/// These flags are overwritten by each getDriveStatus call, so they always describe the
		/// drive most recently queried, not all drives.
		/// </summary>
		private bool isInitialized = false;
		private bool lockonstartup = false;
		public System.Resources.ResourceManager rm;
		private bool isRemoteManagement = false;
		private bool isRemoteRecovery = false;
		/// <summary>
		/// The first getDrivesList call clears this, so each instance starts the background refresh
		/// thread once.
		/// </summary>
		private bool isFirstRun = true;

		[DllImport("shell32.dll", SetLastError = true)]
		public static extern bool IsUserAnAdmin();

		/// <summary>
		/// Visual styles are enabled before any form is created, so the dialogs opened later use
		/// them. rm also serves as the lock object in manageDrive.
		/// </summary>
		public JScriptTunnel() {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::JScriptTunnel")) {
				Application.EnableVisualStyles();
				rm = new ResourceManager("TdmUserInterface.Resource", Assembly.GetExecutingAssembly());
			}
		}

		/// <summary>
		/// Searches the cached drives linearly for an exact serial match and returns null when none
		/// matches. Exceptions from the cache propagate to the caller.
		/// </summary>
		private TDriveCache getDriveCache(string serial) {
			TDriveCache[] drvcache = TDriveCache.GetCacheDrives();
			for (int i = 0; i < drvcache.Length; ++i) {
				if (drvcache[i].Serial == serial) {
					return drvcache[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Does the same lookup as getDriveCache, but any exception is traced and yields null, so
		/// callers only need the null check.
		/// </summary>
		private TDriveCache getDrive(string serial) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::getDrive")) {
				TDriveCache ret = null;
				try {
					TDriveCache[] drv = TDriveCache.GetCacheDrives();
					for (int i = 0; i < drv.Length; ++i) {
						if (drv[i].Serial == serial) {
							ret = drv[i];
							break;
						}
					}
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::getDrive - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::getDrive - ERROR - Exception " + ex.Message);
				}
				__trace.info("TDMUI::JScriptTunnel::getDrive return " + (null != ret ? ret.Serial : "null"));
				return ret;
			}
		}
		
		/// <summary>
		/// Checks whether the current Windows identity is in the built-in Administrators role.
		/// Every admin-only action in this class gates on this check.
		/// </summary>
		public static bool IsCurrentUserAnAdmin() {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::IsCurrentUserAnAdmin")) {
				return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			}
		}

		/// <summary>
		/// Returns an object with a drivelist array of serials; for example, with two drives cached
		/// it holds their two serials.
		/// </summary>
		public string getDrivesList() {
			PjsonObj ret = new PjsonObj();
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::getDrivesList")) {
				try {
					// The loop runs at most twice: an empty cache after the first pass triggers
					// refreshDrives, and the second pass reads the cache again.
					for (int i = 0; i < 2; ++i)
					{
						TDriveCache.refresh();

						TDriveCache[] drvcache = TDriveCache.GetCacheDrives();
						PjsonArray drvlist = ret.createArr("drivelist");
						foreach (TDriveCache drv in drvcache)
						{
							drvlist.Add(drv.Serial);
						}
						if (drvcache.Length > 0)
						{
							break;
						}
						else
						{
							refreshDrives();
						}
					}
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::getDrivesList - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::getDrivesList - ERROR - Exception " + ex.Message);
					// After a general failure, the drivelist key is created again so the returned
					// text still contains it.
					ret.createArr("drivelist");
				}

				// Only the first call starts a thread that runs refreshDrives, so this call
				// returns without waiting for that refresh.
				if (this.isFirstRun) {
					this.isFirstRun = false;
					Thread updateStateThread = new Thread(
						new ThreadStart(refreshDrives));
					updateStateThread.Start();
				}
				__trace.info("TDMUI::JScriptTunnel::getDrivesList return" + ret.ToString());
				return ret.ToString();
			}
		}

		/// <summary>
		/// Forces a full drive refresh before listing, and getDrivesList then refreshes the cache
		/// once more.
		/// </summary>
		public string refreshDrivesList() {
			TDrive.RefreshAll();
			TDrive.GetTrustedDrives(50);
			return this.getDrivesList();
		}

		public string getDriveLayout(string serial) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::getDriveLayout")) {
				PjsonObj ret = new PjsonObj();
				try {
					// The serial key and its logicals array are created before the lookup, so they
					// are already in ret when an unknown serial returns early.
					PjsonArray logicals = ret.createObj(serial).createArr("logicals");
					TDriveCache drive = getDriveCache(serial);
					if (null == drive) {
						return ret.ToString();
					}
					string[] arr = drive.DriveLayout;
					foreach (string t in arr) {
						logicals.Add(t);
					}
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::getDriveLayout - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::getDriveLayout - ERROR - Exception " + ex.Message);
				}
				__trace.info("TDMUI::JScriptTunnel::getDriveLayout return " + ret.ToString());
				return ret.ToString();
			}
		}

		public string getDriveStatus(string serial) {
			PjsonObj ret = new PjsonObj();
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::getDriveStatus " + serial)) {
				try {
					TDriveCache trustedDrv = getDriveCache(serial);
					// An unknown serial returns the empty object.
					if (null == trustedDrv) {
						return ret.ToString();
					}

					PjsonObj statusJObj = new PjsonObj();
					this.isInitialized = trustedDrv.Initialized;
					this.lockonstartup = trustedDrv.SecurityEnabled;
					this.isRemoteManagement = trustedDrv.RemotelyManaged;
					// Remote recovery counts only when the drive is remotely managed and also has
					// a recovery user.
					this.isRemoteRecovery = this.isRemoteManagement && trustedDrv.HasRecoveryUser;
					// This inner catch keeps any keys already put when a later one throws, so a
					// partial status object is still stored under the serial.
					try {

						statusJObj.Put("isinitialize", this.isInitialized);
						statusJObj.Put("islockonstartup", this.lockonstartup);
						statusJObj.Put("islock", trustedDrv.Locked);
						// TrimStart removes every leading backslash and dot, so a path such as
						// \\.\PhysicalDrive1 becomes PhysicalDrive1.
						statusJObj.Put("physicaldisk", trustedDrv.PhysicalDisk.TrimStart(@"\\.".ToCharArray()));
						statusJObj.Put("userenrolled", isCurrentUserEnrolled(trustedDrv.RealDrive));
						statusJObj.Put("iscurrentadmin", IsCurrentUserAnAdmin());
						statusJObj.Put("isremotemanagement", this.isRemoteManagement);

						statusJObj.Put("isremoterecovery", this.isRemoteRecovery);
					} catch (Exception e) {
						__trace.info("TDMUI::JScriptTunnel::getDriveStatus -- error : " + e.Message);
					}

					ret.Put(serial, statusJObj);
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::getDriveStatus - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::getDriveStatus - ERROR - Exception " + ex.Message);
				}
				__trace.info("TDMUI::JScriptTunnel::getDriveStatus return " + ret.ToString());
				return ret.ToString();
			}
		}

		/// <summary>
		/// Reports whether the current user appears among the drive's admin or user accounts.
		/// </summary>
		private bool isCurrentUserEnrolled(TDrive drive) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::isCurrentUserEnrolled")) {
				bool enrolled = false;
				try {
					if (!drive.WMIConnected) {
						drive.refresh();
					}
					// If WMI is still unreachable after one refresh, the method reports the user
					// as enrolled.
					if (!drive.WMIConnected) {
						return true;
					}

					UserAccount currentUser = UserAccount.getCurrent();
					UserAccount[] accounts;

					// as an admin
					drive.GetUsers(AcccountType.Admin, out accounts);
					if (null != accounts) {
						foreach (UserAccount ua in accounts) {
							// An account matches on case-insensitive name plus domain, or on an
							// equal SID when the enrolled entry's SID is non-empty.
							if (((ua.Name.ToLower() == currentUser.Name.ToLower()) && (ua.Domain.ToLower() == currentUser.Domain.ToLower())) ||
								(0 < ua.Sid.Length && ua.Sid == currentUser.Sid)) {
								enrolled = true;
								break;
							}
						}
					}
					// as an user
					drive.GetUsers(AcccountType.User, out accounts);
					if (null != accounts) {
						foreach (UserAccount ua in accounts) {
							if (((ua.Name.ToLower() == currentUser.Name.ToLower()) && (ua.Domain.ToLower() == currentUser.Domain.ToLower())) ||
								(0 < ua.Sid.Length && ua.Sid == currentUser.Sid)) {
								enrolled = true;
								break;
							}
						}
					}

				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::isCurrentUserEnrolled - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::isCurrentUserEnrolled - ERROR - Exception " + ex.Message);
				}
				// After an exception, this returns whatever result was found before the failure.
				return enrolled;
			}
		}

		/// <summary>
		/// The method first collects every locked drive, then calls unlock on each one in turn, so
		/// the user sees one modal password dialog per locked drive.
		/// </summary>
		public string selectUnlock() {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::manageDrive")) {
				try {
					refreshDrives();
					TDriveCache[] drvs = TDriveCache.GetCacheDrives();
					List<TDriveCache> lockedDrives = new List<TDriveCache>();

					foreach (TDriveCache drv in drvs) {
						if (drv.Locked) {
							lockedDrives.Add(drv);
						} 
					}
					foreach(TDriveCache drv in lockedDrives) {
						unlock(drv.Serial);
					}
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::selectUnlock - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::selectUnlock - ERROR - Exception " + ex.Message);
				}
			}
			return "";
		}
		/// <summary>
		/// Only an initialized, locked drive gets the password dialog; any other case is traced,
		/// and the method returns an empty string.
		/// </summary>
		public string unlock(string serial) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::manageDrive")) {
				try {
					TDriveCache trustedDrv = getDriveCache(serial);
					if (null == trustedDrv) {
						__trace.info("TDMUI::JScriptTunnel::unlock not a valid drive");
					} else {
						if (!trustedDrv.Initialized) {
							__trace.info("TDMUI::JScriptTunnel::unlock Drive status is un init");
						} else if (!trustedDrv.Locked) {
							__trace.info("TDMUI::JScriptTunnel::unlock Drive status is not locked");
						} else {
							DriveAuthentication frm = new DriveAuthentication(trustedDrv.RealDrive, Resource.strProvideDrivePassword);
							
							// User accounts are requested; ValidateUser keeps its default, so the
							// dialog checks the credentials before returning OK.
							frm.AuthType = TdmProxy.AcccountType.User;
							if (DialogResult.OK == frm.ShowDialog()) {
								// Pending window messages are processed and a short pause follows
								// before the blocking unlock call.
								Application.DoEvents();
								System.Threading.Thread.Sleep(500);
								UserAccount uact = frm.User;
								if (null == uact) {
									CustomErrorMessage.ShowErr(Resource.strErrorInvalidPwd, Resource.strApplication);
								} else {
									uint retCode = trustedDrv.RealDrive.Unlock(uact, frm.Password);
									// A first-use code means the password must be changed first.
									// The change form receives the entered password, and if the
									// user accepts, unlock is retried with the new one. If the
									// form is cancelled, retCode keeps the first-use code.
									if (retCode == PopupOutputBoard.translateErrorCode(DriveReturnCode.E_FDE_FIRST_USED_MUST_CHANGE)) {
										SimpleUpdateUserForm frmS = null;
										frmS = new SimpleUpdateUserForm(trustedDrv.RealDrive, uact, frm.Password);
										if (DialogResult.OK == frmS.ShowDialog()) {
											retCode = trustedDrv.RealDrive.Unlock(uact, frmS.NewPassword);
										}
										frmS.Dispose();
									}
									// Any non-zero code, from the first attempt or from the retry,
									// goes to the shared output board.
									if (0 != retCode) {
										PopupOutputBoard.getInstance().OutputReturnCode(retCode);
									}
								}
							}
							frm.Dispose();
						}
					}
					
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::unlock - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::unlock - ERROR - Exception " + ex.Message);
				}
				return "";
			}
		}

		public string manageDrive(string serial) {
			// Locking on rm means calls on the same instance open the settings form one at a time.
			// Only admins with an initialized drive reach the form.
			lock (this.rm) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::manageDrive")) {
				try {
					if (!IsCurrentUserAnAdmin()) {
						__trace.info("TDMUI::JScriptTunnel::manageDrive current user is not an admin");
					} else {
						refreshDrives();
						TDriveCache trustedDrv = getDrive(serial);
						if (null == trustedDrv) {
							__trace.info("TDMUI::JScriptTunnel::manageDrive not a valid drive");
						} else if (trustedDrv.Initialized) {
							__trace.info("TDMUI::JScriptTunnel::manageDrive - shows form");
							AdvanceSettingForm frm = new AdvanceSettingForm(trustedDrv);
							frm.ShowDialog();
							frm.Dispose();
						}
					}
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::manageDrive - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::manageDrive - ERROR - Exception " + ex.Message);
				}
				return "";
			}
			}
		}

		public string initializeDrive(string serial) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::initializeDrive")) {
				bool createdNew;
				string mutexName = "Global\\WAVETRUSTEDDRIVEINIT";
				// The named global mutex is requested already owned. If it exists elsewhere,
				// createdNew is false and the call returns at once without waiting, so only one
				// initialization runs at a time.
				using (Mutex mut = new Mutex(true, mutexName, out createdNew)) {
					if (!createdNew) {
						return "";
					}
					try {
						if (!IsCurrentUserAnAdmin()) {
							__trace.info("JScriptTunnel::initializeDrive current user is not an admin");
						} else {
							refreshDrives();
							/*
							 * Check for minimum CSP version 
							 */

							if (!StaticTool.hasEnhancedMSCSP()) {
								TdmErrorFormWithLink frmErr = new TdmErrorFormWithLink(Resource.strApplication, Resource.strErrorCspBelowMinimum, Resource.strUrlCspError);
								frmErr.ShowDialog();
								frmErr.Dispose();
							} else {
								bool canContinue = true;
								try {
									// A set HDD password blocks setup, while a set BIOS system
									// password only warns and continues when the user answers Yes.
									// If either check throws, canContinue stays true.
									if (TdmSetupProvider.isHDDPasswordSet()) {
										MessageBox.Show(Resource.strErrorPBMHDDPwdSet, Resource.strApplication);
										canContinue = false;
									} else if (TdmSetupProvider.isBiosSystemPasswordSet()) {
										if (DialogResult.Yes != MessageBox.Show(Resource.strWarningTorritixPbm, Resource.strApplication, MessageBoxButtons.YesNo)) {
											canContinue = false;
										}
									}
								} catch (Exception) {
								}

								if (canContinue) {
									TDriveCache trustedDrv = getDriveCache(serial);
									if (null == trustedDrv) {
										__trace.info("TDMUI::JScriptTunnel::initializeDrive not a valid drive");
									} else if (trustedDrv.Initialized) {
										__trace.info("TDMUI::JScriptTunnel::initializeDrive drive already initialized");
									} else {
										// The wizard receives the cached drive, which has just
										// been checked as not yet initialized.
										Wizard_Init wiz = new Wizard_Init(trustedDrv);
										wiz.ShowDialog();
										wiz.Dispose();
										Application.DoEvents();
										System.Threading.Thread.Sleep(500);
									}
								}
							}
						}
					} catch (System.Runtime.Remoting.RemotingException rex) {
						__trace.info("TDMUI::JScriptTunnel::initializeDrive - ERROR - RemotingException " + rex.Message);
					} catch (Exception ex) {
						__trace.info("TDMUI::JScriptTunnel::initializeDrive - ERROR - Exception " + ex.Message);
					}
					// The mutex is released explicitly on this path, and the using block then
					// disposes the handle.
					mut.ReleaseMutex();
					return "";
				}
			}
		}

		public string update(string serial) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::update")) {

				try {
					TDriveCache trustedDrv = getDrive(serial);
					if (null == trustedDrv) {
						__trace.info("TDMUI::JScriptTunnel::update ERROR: getDrive failed");
					} else {
						UserAccount[] userList;
						bool isAdmin = false;
						// The current user counts as admin when a SID in the drive's admin list
						// equals the current user's SID. Both SIDs are made valid before
						// comparing.
						trustedDrv.RealDrive.GetUsers(AcccountType.Admin, out userList);
						UserAccount uact = UserAccount.getCurrent();
						uact.makeSidValid();
						if (null != userList) {
							foreach (UserAccount us in userList) {
								us.makeSidValid();
								if (us.Sid.Equals(uact.Sid)) {
									isAdmin = true;
								}
							}
						}
						bool prebootBlocked = false;
						if (isAdmin) {
							uint prebootCode = 0;
							PrebootState preboot = trustedDrv.RealDrive.PrebootPending(ref prebootCode);
							// For admins, a pending preboot update blocks password changes. A
							// non-zero prebootCode means the query failed, and that is not treated
							// as pending.
							if (prebootCode == 0 && preboot == PrebootState.UPDATE_PENDING) {
								CustomErrorMessage.ShowErr(Resource.strMessageCanNotChangePwdWhilePbtPending, Resource.strApplication);
								prebootBlocked = true;
							}
						}

						if (!prebootBlocked) {
							// When Windows password sync is enabled, only admins may change the
							// password here; other users get an error.
							bool needCare = trustedDrv.RealDrive.GetPolicy(StaticTool.PolicyType.WINDOWS_PASSWORD_SYNC);
							if (needCare && !isAdmin) {
								CustomErrorMessage.ShowErr(Resource.strMessageCanNotChangePwdWhenWpsEnabled, Resource.strApplication);
							} else {
								Form frm = null;
								frm = new SimpleUpdateUserForm(trustedDrv.RealDrive, uact);
								frm.ShowDialog();
								frm.Dispose();
							}
						}
					}
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::update - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::update - ERROR - Exception " + ex.Message);
				}

				return "";
			}
		}
		
		public string uninitializeDrive(string serial) {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::uninitializeDrive")) {
				try {
					if (!IsCurrentUserAnAdmin()) {
						__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - user is not an admin");
					} else {
						// The order is: admin check, confirmation, drive lookup, then credential
						// check in DriveAuthentication, and only then Uninitialize.
						DialogResult ret = MessageBox.Show(Resource.strWarningDriveUninit, Resource.strApplication, MessageBoxButtons.YesNo);
						Application.DoEvents();
						System.Threading.Thread.Sleep(500);

						if (ret != DialogResult.Yes) {
							__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - user cancelled warning");
						} else {
							TDriveCache trustedDrv = getDrive(serial);
							if (null == trustedDrv) {
								__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - coudl not get TDrive for drive " + serial);
							} else if (!trustedDrv.Initialized) {
								__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - drive is NOT initialized ");
							} else {
								// ValidateUser keeps its default, so the dialog validates the
								// credentials against the drive before returning OK.
								DriveAuthentication frm = new DriveAuthentication(trustedDrv.RealDrive, false);
								if (DialogResult.OK != frm.ShowDialog()) {
									__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - user cancel admin auth");
								} else {
									Application.DoEvents();
									System.Threading.Thread.Sleep(500);
									// A wait message is shown for the duration of the blocking
									// Uninitialize call.
									CustomErrorMessage.ShowWait(Resource.strPleaseWait);
									uint ret2 = trustedDrv.RealDrive.Uninitialize(frm.User, frm.Password);
									CustomErrorMessage.DoneWait();

									if (ret2 != 0) {
										__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - uninit failed " + ret2.ToString());
										// The generic uninitialize-failure text is appended only
										// when OutputReturnCode returned false for this code.
										if (!PopupOutputBoard.getInstance().OutputReturnCode(ret2)) {
											PopupOutputBoard.getInstance().AppendError(Resource.strErrorDriveUninitFailed);
										}
									}
								}
								frm.Dispose();
							}
						}
					}
				} catch (System.Runtime.Remoting.RemotingException rex) {
					__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - RemotingException " + rex.Message);
				} catch (Exception ex) {
					__trace.info("TDMUI::JScriptTunnel::uninitializeDrive - ERROR - Exception " + ex.Message);
				}
				return "";
			}
		}

		public string currentUser() {
			using (WaveTrace __trace = new WaveTrace("TDMUI::JScriptTunnel::currentUser")) {
				return UserAccount.getCurrent().Name;
			}
		}

		/// <summary>
		/// Refreshes all drives and then enumerates the trusted drives again. Both caller threads
		/// and the background thread from getDrivesList run it.
		/// </summary>
		void refreshDrives() {
			TDrive.RefreshAll();
			TDrive.GetTrustedDrives(50);
		}
	}



}
