/*
 * Installs and removes assemblies and runs external programs as setup steps, and reads typed
 * settings from a table. CDotNetInteropAction registers an assembly for COM interop inside a
 * throwaway AppDomain rooted at the folder of the running executable. On uninstall it finds the
 * assembly either by its path or in the GAC by an opaque install reference named
 * "<project>_<module>". CGacInstallAction adds and removes GAC entries under that same reference,
 * using the managed GAC API on NT and gacutil.exe otherwise. CExecuteAction runs a program with
 * install or uninstall arguments. setInstallPath or setUninstallPath must run before install or
 * uninstall so that the path tokens are resolved.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

using System.Security;
using System.Globalization;
using System.Security.Permissions;

using System.Reflection;
using System.Diagnostics.SymbolStore;

using IXRIRIO.ResourceManager;
using IXRIRIO.UserGroup;
using TriStateTreeView;
using IXRIRIO.TurboDataSet;
using System.Security.Cryptography;
using IXRIRIO.IO;
using IXRIRIO.Net;

namespace IXRIRIO.SIT
{
	/// <summary>
	/// Serializable because DoCallBack on an instance method carries this object by value into the
	/// temporary domain, so the callbacks there work on a copy of these fields.
	/// </summary>
	[Serializable]
	public class CDotNetInteropAction : IInstallAction,IUninstallAction
	{
		/// <summary>
		/// True only through the path-taking constructor. It selects SetCodeBase registration and
		/// path-based unregistration; when false, the file is read from SITTemp at install and
		/// looked up in the GAC at uninstall.
		/// </summary>
		private bool m_bCodebase;
		/// <summary>
		/// Folder of the assembly; it can hold %INSTALL_PATH%, %PROGRAM_FILES% or
		/// %COMMON_PROGRAMM_FILES% until a set*Path call replaces them.
		/// </summary>
		private string m_strPath;
		private string m_strFileName;
		/// <summary>
		/// Set only by the first constructor. The module and project names are joined as project +
		/// "_" + module (e.g. "P" and "M" give "P_M") to match the GAC install reference on
		/// uninstall.
		/// </summary>
		private string m_strModuleName;
		private string m_strProjectName;
		private TPlatform m_platform;
		/// <summary>
		/// Not copied into the temporary domain; neither callback reads it, only the text getters
		/// in the calling domain do.
		/// </summary>
		[NonSerialized]
		private CLanguageResourceManager m_rm;

		/// <summary>
		/// GAC-style entry: the file is taken from the fixed Program Files\SITTemp folder and
		/// registered without a codebase.
		/// </summary>
		public CDotNetInteropAction(string a_strFileName,string a_strModuleName, string a_strProjectName, CLanguageResourceManager a_rm, TPlatform a_platform)
		{
			m_rm = a_rm;
			m_strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\SITTemp";
			m_strFileName = a_strFileName;
			m_strModuleName = a_strModuleName;
			m_strProjectName = a_strProjectName;
			m_platform = a_platform;
		}

		/// <summary>
		/// Codebase entry: the caller's path may contain tokens, resolved later by setInstallPath
		/// or setUninstallPath.
		/// </summary>
		public CDotNetInteropAction(string a_strFileName,string a_strPath,CLanguageResourceManager a_rm, TPlatform a_platform)
		{
			m_rm = a_rm;
			m_bCodebase = true;
			m_strPath = a_strPath;
			m_strFileName = a_strFileName;
			m_platform = a_platform;
		}

		/// <summary>
		/// Only codebase paths carry tokens. Example: "C:\App\" is trimmed to "C:\App", so
		/// "%INSTALL_PATH%\bin" becomes "C:\App\bin" and the later path + "\\" + file has no
		/// doubled separator.
		/// </summary>
		public void setInstallPath(string a_strInstallPath)
		{
			if(m_bCodebase)
			{
				if(a_strInstallPath.EndsWith("\\"))
				{
					a_strInstallPath =a_strInstallPath.Substring(0,a_strInstallPath.Length-1);
				}
				m_strPath = m_strPath.Replace("%INSTALL_PATH%",a_strInstallPath);
				// Program Files is resolved through CNative with the stored platform, while the
				// common folder comes straight from Environment; the token must be spelled exactly
				// %COMMON_PROGRAMM_FILES%.
				m_strPath = m_strPath.Replace("%PROGRAM_FILES%",CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles,m_platform));
				m_strPath = m_strPath.Replace("%COMMON_PROGRAMM_FILES%",System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles));
			}
		}
		/// <summary>
		/// Same token replacement as setInstallPath, applied when the action is replayed for
		/// removal.
		/// </summary>
		public virtual void setUninstallPath(string a_strUninstallPath)
		{
			if(m_bCodebase)
			{
				if(a_strUninstallPath.EndsWith("\\"))
				{
					a_strUninstallPath =a_strUninstallPath.Substring(0,a_strUninstallPath.Length-1);
				}
				m_strPath = m_strPath.Replace("%INSTALL_PATH%",a_strUninstallPath);
				m_strPath = m_strPath.Replace("%PROGRAM_FILES%",CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles,m_platform));
				m_strPath = m_strPath.Replace("%COMMON_PROGRAMM_FILES%",System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles));
			}
		}
		/// <summary>
		/// Registration runs in a separate domain that is unloaded afterwards, which also unloads
		/// the assembly loaded during registration.
		/// </summary>
		public void install(CIUninstallActionCollection a_AddUnistallActions)
		{
			
			
			System.Security.Policy.Evidence ev = new System.Security.Policy.Evidence(AppDomain.CurrentDomain.Evidence);
			AppDomainSetup ads = new AppDomainSetup();
			
			string strPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
			if(strPath.StartsWith("file:///"))
			{
				strPath = strPath.Substring(8,strPath.Length -8);
			}
			strPath = strPath.Replace("/","\\");
			strPath = strPath.Substring(0,strPath.LastIndexOf("\\"));
			
			ads.ApplicationBase = strPath;
			ads.ApplicationName = "SITAsmReg";
			CInstallLog.writeLogLine("creating temp domain");
			// The new domain gets a copy of the current domain's evidence and resolves assemblies
			// from the setup folder.
			AppDomain newDomain = AppDomain.CreateDomain("SITAsmReg",ev,ads);

			newDomain.DoCallBack(new CrossAppDomainDelegate(this.installCallback));
			CInstallLog.writeLogLine("unloading temp domain");
			AppDomain.Unload(newDomain);
		}
		/// <summary>
		/// Runs inside the temporary domain. LoadFrom reads the file from m_strPath, and
		/// SetCodeBase writes the file location into the registration so COM can find a file
		/// outside the GAC. Exceptions are not caught here and surface through DoCallBack in
		/// install.
		/// </summary>
		public void installCallback()
		{
			RegistrationServices regService = new RegistrationServices();
			CInstallLog.writeLogLine("loading assembly: " + m_strPath + "\\" + m_strFileName);
			Assembly assembly = Assembly.LoadFrom(m_strPath + "\\" + m_strFileName);
			if(m_bCodebase)
			{
				CInstallLog.writeLogLine("registering for .NET interop with codebase:" + m_strPath + "\\" + m_strFileName);
				regService.RegisterAssembly(assembly,AssemblyRegistrationFlags.SetCodeBase);
			}
			else
			{
				CInstallLog.writeLogLine("registering for .NET interop without codebase:" + m_strPath + "\\" + m_strFileName);
				regService.RegisterAssembly(assembly,AssemblyRegistrationFlags.None);		
			}
			// The log is closed at the end of the callback, inside the temporary domain.
			CSIT.closeLog();

		}

		/// <summary>
		/// Runs inside the temporary domain. Errors are written to the log instead of being thrown,
		/// so uninstall goes on with its remaining steps.
		/// </summary>
		public void uninstallCallbackNT()
		{
			try
			{
				if(m_bCodebase)
				{
					// Lets dependencies of the unloaded file resolve from the same folder, since
					// LoadFile does not probe next to the file.
					AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(this.CurrentDomain_AssemblyResolve);
					RegistrationServices regService = new RegistrationServices();
					CInstallLog.writeLogLine("loading assembly: " + m_strPath + "\\" + m_strFileName);
					Assembly assembly = Assembly.LoadFile(m_strPath + "\\" + m_strFileName);
					CInstallLog.writeLogLine("unregistering .NET interop:" + m_strPath + "\\" + m_strFileName);
					regService.UnregisterAssembly(assembly);
				}
				else
				{                 
					// Reduces the file name to a lowercase simple name for prefix matching, e.g.
					// "MyLib.Dll" -> "mylib". The > 0 test keeps a name that starts with its only
					// dot unchanged.
					string strDll = m_strFileName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if(strDll.LastIndexOf(".") > 0)
					{
						strDll = strDll.Substring(0,strDll.LastIndexOf("."));
					}
					// A null filter enumerates every GAC entry as a display name such as "mylib,
					// Version=..., Culture=..., PublicKeyToken=...".
					System.GACManagedAccess.AssemblyCacheEnum enumassemblys = new System.GACManagedAccess.AssemblyCacheEnum(null);
					string strAssembly = enumassemblys.GetNextAssembly();
					while(strAssembly != null)
					{
						// The prefix test can also match other assemblies whose names start the
						// same way. The reference check below narrows this to the entry this setup
						// installed.
						if(strAssembly.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(strDll))
						{
							System.GACManagedAccess.AssemblyCacheInstallReferenceEnum enumref = new System.GACManagedAccess.AssemblyCacheInstallReferenceEnum(strAssembly);
							System.GACManagedAccess.InstallReference iref = enumref.GetNextReference();
							while(iref != null)
							{
								// Only an opaque reference whose identifier equals
								// "<project>_<module>" counts. The first match is unregistered and
								// the method returns at once.
								if(iref.GuidScheme == System.GACManagedAccess.InstallReferenceGuid.OpaqueGuid && iref.Identifier == m_strProjectName + "_" + m_strModuleName)
								{
									RegistrationServices regService = new RegistrationServices();
									CInstallLog.writeLogLine("loading assembly (from GAC): " + strAssembly);
									Assembly assembly = Assembly.Load(strAssembly);
									CInstallLog.writeLogLine("unregistering .NET interop:" + strAssembly);
									regService.UnregisterAssembly(assembly);
									return;
								}
								iref = enumref.GetNextReference();
							}
						}
						strAssembly = enumassemblys.GetNextAssembly();
					}
				}
			}
			catch (System.Exception eAssemblyLoad)
			{
				CInstallLog.writeLogLine("unregistering .NET interop exception:" + eAssemblyLoad.Message);
			}
			CSIT.closeLog();
		}
		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) 
		{
			try
			{
				string strName = args.Name.Substring(0,args.Name.IndexOf(','));
				return Assembly.LoadFile(m_strPath + "\\" + strName + ".dll");
			}
			catch (System.Exception )
			{
			}	
			return null;
		}
  
		/// <summary>
		/// On NT the callback runs in a temporary domain, as install does. Otherwise SIT.EXE from
		/// the setup folder is started with -dotNetInteropUnreg and waited on. The result is true
		/// in every case.
		/// </summary>
		public bool uninstall()
		{
			if(System.Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				System.Security.Policy.Evidence ev = new System.Security.Policy.Evidence(AppDomain.CurrentDomain.Evidence);
				AppDomainSetup ads = new AppDomainSetup();
			
				string strPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
				if(strPath.StartsWith("file:///"))
				{
					strPath = strPath.Substring(8,strPath.Length -8);
				}
				strPath = strPath.Replace("/","\\");
				strPath = strPath.Substring(0,strPath.LastIndexOf("\\"));
			
				ads.ApplicationBase = strPath;
				ads.ApplicationName = "SITAsmUnreg";
				CInstallLog.writeLogLine("creating temp domain");
				AppDomain newDomain = AppDomain.CreateDomain("SITAsmUnreg",ev,ads);

				// Exceptions crossing the domain boundary are logged so that the domain below is
				// still unloaded.
				try
				{
					newDomain.DoCallBack(new CrossAppDomainDelegate(this.uninstallCallbackNT));
				}
				catch (Exception e)
				{
					CInstallLog.writeLogLine("unregistering .NET interop exception (cross Domains):" + e.Message);
				}
				CInstallLog.writeLogLine("unloading temp domain");
				AppDomain.Unload(newDomain);	
			}
			else
			{
				string strPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
				if(strPath.StartsWith("file:///"))
				{
					strPath = strPath.Substring(8,strPath.Length -8);
				}
				strPath = strPath.Replace("/","\\");
				strPath = strPath.Substring(0,strPath.LastIndexOf("\\"));

				ProcessStartInfo startInfo = new ProcessStartInfo(strPath + "\\SIT.EXE");
				if(m_bCodebase)
				{
					// Four quoted arguments: file, folder, module and project, e.g.
					// -dotNetInteropUnreg "Lib.dll" "C:\App" "M" "P".
					startInfo.Arguments = "-dotNetInteropUnreg \"" + m_strFileName + "\" \"" + m_strPath + "\" \"" + m_strModuleName + "\" \"" + m_strProjectName + "\"";
				}
				else
				{
					// The bare word GAC takes the folder's place when the assembly is located by
					// its GAC reference.
					startInfo.Arguments = "-dotNetInteropUnreg \"" + m_strFileName + "\" GAC \"" + m_strModuleName + "\" \"" + m_strProjectName + "\"";
				}
				// Starts the executable directly rather than through the shell.
				startInfo.UseShellExecute = false;
				CInstallLog.writeLogLine("unregistering .NET interop via external call (9x):" + startInfo.FileName + " " + startInfo.Arguments);
				Process.Start(startInfo).WaitForExit();
			}
			return true;

		}

		public virtual string getInstallText()
		{
			// $fileName$ in the resource text is replaced with the assembly file name.
			return m_rm.getString("strInstallDotNetInterop").Replace("$fileName$",m_strFileName);
		}

		public virtual string getUninstallText()
		{
			return m_rm.getString("strUninstallDotNetInterop").Replace("$fileName$",m_strFileName);
		}

		/// <summary>
		/// Ordering rank among actions; compare 50 for GAC install and 600 for external programs.
		/// </summary>
		public virtual int installSortId
		{
			get 
			{
				return 100;
			}
		}
		public virtual int uninstallSortId
		{
			get 
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// Not serializable; it runs in the caller's domain. A null parameter string means the program
	/// is not run for that phase.
	/// </summary>
	public class CExecuteAction: IInstallAction,IUninstallAction
	{
		private string m_strPath;
		private string m_strInstallParams;
		private string m_strUninstallParams;
		private string m_strFilename;
		private CLanguageResourceManager m_rm;
		private TPlatform m_platform;
		private bool m_bNoGui;
		public CExecuteAction(string a_strPath,string a_strFilename,string a_strInstallParams,string a_strUninstallParams,CLanguageResourceManager a_rm,TPlatform a_platform,bool a_bNoGui)
		{			
			m_rm = a_rm;
			m_strPath = a_strPath;
			m_strInstallParams = a_strInstallParams;
			m_strUninstallParams = a_strUninstallParams;
			m_strFilename = a_strFilename;
			m_platform = a_platform;
			m_bNoGui = a_bNoGui;
		}
		/// <summary>
		/// Null passes through unchanged so a skipped phase stays skipped. %INSTALL_PATH% uses
		/// m_strPath, which the set*Path methods resolve first.
		/// </summary>
		private string replaceTokens(string a_strParams)
		{
			if(a_strParams == null)
			{
				return null;
			}
			return a_strParams.Replace("%INSTALL_PATH%",m_strPath).Replace("%PROGRAM_FILES%",CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles,m_platform)).Replace("%COMMON_PROGRAMM_FILES%",System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles)).Replace("%NET_FRAMEWORK_PATH%",this.getFrameworkPath());
		}
		/// <summary>
		/// Strips the trailing separator of the runtime folder so "%NET_FRAMEWORK_PATH%\tool.exe"
		/// expands without a doubled backslash.
		/// </summary>
		private string getFrameworkPath()
		{
			string strFrameworkPath = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
			if(strFrameworkPath.EndsWith("\\"))
			{
				strFrameworkPath = strFrameworkPath.Substring(0,strFrameworkPath.Length - 1);
			}
			return strFrameworkPath;
		}

		/// <summary>
		/// Polls the process every 100 ms. After more than 3 seconds, unless m_bNoGui is set, a
		/// waiting form is shown, and from then on each poll pumps UI messages so the form stays
		/// responsive.
		/// </summary>
		public void install(CIUninstallActionCollection a_UninstallActions)
		{
			if(m_strInstallParams == null)
			{
				return;
			}
			ProcessStartInfo startInfo = new ProcessStartInfo(m_strPath + "\\" + m_strFilename, m_strInstallParams);
			startInfo.UseShellExecute = true;
			// Batch files get a hidden window; other programs keep their default window style. The
			// comparison ignores case.
			if(m_strFilename.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".bat"))
			{
				startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			}
			startInfo.WorkingDirectory = m_strPath;
			CInstallLog.writeLogLine("Executing external program:" + m_strPath + "\\" + m_strFilename + " " + m_strInstallParams);
			Process process = Process.Start(startInfo);
			DateTime startTime = DateTime.Now;
			CWaitingForm form = null;
			while(!process.HasExited)
			{
				process.WaitForExit(100);
				if(form == null)
				{
					if(!m_bNoGui)
					{
						if((DateTime.Now - startTime).TotalSeconds > 3)
						{
							form = new CWaitingForm(this.getInstallText());
							form.TopLevel = true;
							// Owned by the first open form, so at least one form must be open when
							// the GUI mode reaches this point.
							form.Show(System.Windows.Forms.Application.OpenForms[0]);
						}
					}
				}
				else
				{
					// Messages are pumped only once the form exists; before that the loop just
					// waits.
					Application.DoEvents();
				}
			}
			// Closes and disposes the waiting form after the process exits.
			if(form != null)
			{
				form.Close();
				form.Dispose();
			}
		}
		/// <summary>
		/// The path is resolved before the parameters so a %INSTALL_PATH% in them receives the
		/// final folder. Both parameter sets are rewritten, whichever phase comes next.
		/// </summary>
		public void setInstallPath(string a_strInstallPath)
		{
			if(a_strInstallPath.EndsWith("\\"))
			{
				a_strInstallPath =a_strInstallPath.Substring(0,a_strInstallPath.Length-1);
			}
			m_strPath = m_strPath.Replace("%INSTALL_PATH%",a_strInstallPath);
			m_strPath = m_strPath.Replace("%PROGRAM_FILES%",CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles,m_platform));
			m_strPath = m_strPath.Replace("%COMMON_PROGRAMM_FILES%",System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles));
			m_strInstallParams = replaceTokens(m_strInstallParams);
			m_strUninstallParams = replaceTokens(m_strUninstallParams);            
		}
		public string getInstallText()
		{
			// Install and uninstall show the same resource text.
			return m_rm.getString("strAddModuleSteps");
		}
		public int installSortId
		{
			get
			{
				return 600;
			}
		}
		/// <summary>
		/// Mirrors install with the uninstall parameters. It returns true once the program has
		/// exited.
		/// </summary>
		public bool uninstall()
		{
			if(m_strUninstallParams == null)
			{
				return true;
			}
			ProcessStartInfo startInfo = new ProcessStartInfo(m_strPath + "\\" + m_strFilename, m_strUninstallParams);
			startInfo.UseShellExecute = true;
			if(m_strFilename.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".bat"))
			{
				startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			}
			startInfo.WorkingDirectory = m_strPath;
			CInstallLog.writeLogLine("Executing external program:" + m_strPath + "\\" + m_strFilename + " " + m_strUninstallParams);
			Process process = Process.Start(startInfo);
			DateTime startTime = DateTime.Now;
			CWaitingForm form = null;
			while(!process.HasExited)
			{
				process.WaitForExit(100);
				if(form == null)
				{
					// Same 3-second threshold and no-GUI check as install, written as a single
					// condition.
					if(!m_bNoGui && (DateTime.Now - startTime).TotalSeconds > 3)
					{
						form = new CWaitingForm(this.getUninstallText());
						form.TopLevel = true;
						form.Show(System.Windows.Forms.Application.OpenForms[0]);
					}
				}
				else
				{
					Application.DoEvents();
				}
			}
			if(form != null)
			{
				form.Close();
				form.Dispose();
			}
            return true;
		}
		public int uninstallSortId
		{
			get
			{
				return 50;
			}
		}
		public string getUninstallText()
		{
			return m_rm.getString("strAddModuleSteps");
		}
		/// <summary>
		/// Identical to setInstallPath: it resolves the path, then both parameter sets.
		/// </summary>
		public void setUninstallPath(string a_strInstallPath)
		{
			if(a_strInstallPath.EndsWith("\\"))
			{
				a_strInstallPath =a_strInstallPath.Substring(0,a_strInstallPath.Length-1);
			}
			m_strPath = m_strPath.Replace("%INSTALL_PATH%",a_strInstallPath);
			m_strPath = m_strPath.Replace("%PROGRAM_FILES%",CNative.getFolderPath(System.Environment.SpecialFolder.ProgramFiles,m_platform));
			m_strPath = m_strPath.Replace("%COMMON_PROGRAMM_FILES%",System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles));
			m_strInstallParams = replaceTokens(m_strInstallParams);
			m_strUninstallParams = replaceTokens(m_strUninstallParams);            
		}
	}

	/// <summary>
	/// Serializable like the interop action; the resource manager is left out of the serialized
	/// state.
	/// </summary>
	[Serializable]
	public class CGacInstallAction : IInstallAction,IUninstallAction
	{
		[NonSerialized]
		private CLanguageResourceManager m_rm;
		/// <summary>
		/// No-op: the source file always comes from SITTemp under Program Files.
		/// </summary>
		public void setInstallPath(string a_strInstallPath)
		{

		}
		private string m_strName="";
		private string m_strProjectName="";
		private string m_strModuleName="";
		public CGacInstallAction(string a_strName,string a_strProjectName,string a_strModuleName,CLanguageResourceManager a_rm)
		{
			m_rm = a_rm;
			m_strName = a_strName;
			m_strProjectName = a_strProjectName;
			m_strModuleName = a_strModuleName;
		}
		
		/// <summary>
		/// The NT branch uses the managed GAC API; other platforms call gacutil.exe.
		/// </summary>
		public void install(CIUninstallActionCollection a_addUninstallActions)
		{
			string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\SITTemp";
			if(System.Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				installNT(strPath);
			}
			else
			{
				install9x(strPath);
			}
		}
		/// <summary>
		/// Runs gacutil /i with the file from SITTemp and an OPAQUE reference
		/// "&lt;project&gt;_&lt;module&gt;". It throws if the process cannot be started or exits
		/// with a nonzero code.
		/// </summary>
		private void install9x(string strPath)
		{
			string strFile = "\"" + strPath + "\\" + m_strName + "\"";
			string strParam = "\"" + m_strProjectName + "_" + m_strModuleName + "\"";
			string strDescription = "\"Installed by IXRIRIO\"";
			ProcessStartInfo gacUtilStart = new ProcessStartInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\gacutil.exe", "/i " + strFile + " /r OPAQUE " + strParam + " " + strDescription);
			gacUtilStart.WindowStyle = ProcessWindowStyle.Hidden;
			gacUtilStart.CreateNoWindow = true;
			Process process = Process.Start(gacUtilStart);
			CInstallLog.writeLogLine("installing in GAC (9x) via external call:" + gacUtilStart.FileName + " " + gacUtilStart.Arguments);
			if(process == null)
			{
				throw(new FileNotFoundException("GACUtil not found.","gacutil.exe"));
			}

			process.WaitForExit();
			if(process.ExitCode != 0)
			{
				throw(new Exception("GACUtil was not able to add the file to the gac."));
			}

			process.Close();
		}
		/// <summary>
		/// Installs with the same opaque identifier that uninstallCallbackNT and the interop
		/// unregistration later search for.
		/// </summary>
		private void installNT(string a_strPath)
		{
			CInstallLog.writeLogLine("installing in GAC (NT):" + a_strPath + "\\" + m_strName);
			System.GACManagedAccess.InstallReference reference = new System.GACManagedAccess.InstallReference(System.GACManagedAccess.InstallReferenceGuid.OpaqueGuid,m_strProjectName + "_" + m_strModuleName,"Installed by IXRIRIO");       
			System.GACManagedAccess.AssemblyCache.InstallAssembly(a_strPath + "\\" + m_strName,reference,System.GACManagedAccess.AssemblyCommitFlags.Default);	
		}
		public virtual void setUninstallPath(string a_strUninstallPath)
		{

		}
		/// <summary>
		/// NT searches the GAC directly in this domain. Otherwise gacutil /u receives the name
		/// without ".dll", e.g. "Lib.DLL" -&gt; "Lib", plus the same reference. Its exit code is
		/// not read.
		/// </summary>
		public bool uninstall()
		{
			if(System.Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				uninstallCallbackNT();
			}
			else
			{
				string strAssemblyName = m_strName;
				if(strAssemblyName.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".dll"))
				{
					strAssemblyName = strAssemblyName.Substring(0,strAssemblyName.Length - 4);
				}
				string strFile = "\"" + strAssemblyName + "\"";
				string strParam = "\"" + m_strProjectName + "_" + m_strModuleName + "\"";
				string strDescription = "\"Installed by IXRIRIO\"";
				ProcessStartInfo gacUtilStart = new ProcessStartInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\gacutil.exe", "/u " + strFile + " /r OPAQUE " + strParam + " " + strDescription);
				gacUtilStart.WindowStyle = ProcessWindowStyle.Hidden;
				gacUtilStart.CreateNoWindow = true;
				CInstallLog.writeLogLine("uninstalling from GAC (9x) via external call:" + gacUtilStart.FileName + " " + gacUtilStart.Arguments);
				Process process = Process.Start(gacUtilStart);
				process.WaitForExit();
				process.Close();
			}
            return true;
		}
		/// <summary>
		/// Same search as the interop unregistration: prefix match on the simple name, then an
		/// opaque reference equal to "&lt;project&gt;_&lt;module&gt;". Only that reference is
		/// removed, and errors are shown in a message box rather than thrown.
		/// </summary>
		private void uninstallCallbackNT()
		{
			try
			{
				string strDll = m_strName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if(strDll.LastIndexOf(".") > 0)
				{
					strDll = strDll.Substring(0,strDll.LastIndexOf("."));
				}
				System.GACManagedAccess.AssemblyCacheEnum enumassemblys = new System.GACManagedAccess.AssemblyCacheEnum(null);
				string strAssembly = enumassemblys.GetNextAssembly();
				while(strAssembly != null)
				{
					if(strAssembly.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(strDll))
					{
						System.GACManagedAccess.AssemblyCacheInstallReferenceEnum enumref = new System.GACManagedAccess.AssemblyCacheInstallReferenceEnum(strAssembly);
						System.GACManagedAccess.InstallReference iref = enumref.GetNextReference();
						while(iref != null)
						{
							if(iref.GuidScheme == System.GACManagedAccess.InstallReferenceGuid.OpaqueGuid && iref.Identifier == m_strProjectName + "_" + m_strModuleName)
							{
								CInstallLog.writeLogLine("uninstalling from GAC (NT):" + strAssembly);
								System.GACManagedAccess.AssemblyCacheUninstallDisposition disp = new System.GACManagedAccess.AssemblyCacheUninstallDisposition ();
								System.GACManagedAccess.AssemblyCache.UninstallAssembly(strAssembly,iref,out disp);
								return;
							}
							iref = enumref.GetNextReference();
						}
					}
					strAssembly = enumassemblys.GetNextAssembly();
				}
			}
			catch (System.Exception e)
			{
				MessageBox.Show(e.ToString(),"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
		public virtual string getInstallText()
		{
			return m_rm.getString("strInstallGAC").Replace("$fileName$",m_strName);
		}

		public virtual string getUninstallText()
		{
			return m_rm.getString("strUninstallGAC").Replace("$fileName$",m_strName);
		}

		/// <summary>
		/// Ranks GAC install at 50, ahead of interop registration's 100.
		/// </summary>
		public virtual int installSortId
		{
			get 
			{
				return 50;
			}
		}
		public virtual int uninstallSortId
		{
			get 
			{
				return 200;
			}
		}

	}
	/// <summary>
	/// Reads settings from a table whose "Typ" column holds keys and "Value" column holds raw text.
	/// </summary>
	public class CInfoClass
	{
		private CTurboDataTable m_table;
		public CInfoClass(CTurboDataTable a_Table)
		{
			m_table = a_Table;
		}
		/// <summary>
		/// Returns "" when no row has the given key.
		/// </summary>
		public string getRawString(string a_strTypID)
		{
			int iRowIndex = m_table.findRowIndex(m_table.indexOfColumn("Typ"),a_strTypID);
			if(iRowIndex <0)
			{
				return "";
			}
			string strRet = m_table.getItem("Value",iRowIndex);
			return strRet;
		}
		public string getString(string a_strTypID,CLanguageResourceManager a_rm)
		{
			string strRet = getRawString(a_strTypID);
			return lstring(strRet,a_rm);
		}
		/// <summary>
		/// Replaces each $key$ pair with the resource string for that key and rescans from the
		/// start, e.g. "Press $ok$" -&gt; "Press " + text("ok"). A returned text containing $ is
		/// expanded in turn. An unpaired $ makes Substring throw.
		/// </summary>
		public static string lstring(string a_strRet, CLanguageResourceManager a_rm)
		{
			while(a_strRet.IndexOf("$") >=0)
			{
				int beginIndex = a_strRet.IndexOf("$");
				int endIndex = a_strRet.IndexOf("$",beginIndex + 1);
				string ressourceKey = a_strRet.Substring(beginIndex + 1,endIndex - beginIndex -1);
				a_strRet = a_strRet.Substring(0,beginIndex) + a_rm.getString(ressourceKey) + a_strRet.Substring(endIndex+1);
			}
			return a_strRet;
		}
		/// <summary>
		/// "0x1F" -&gt; 31 and "42" -&gt; 42. The "0x" check is case-sensitive, and a missing key
		/// gives "", which int.Parse rejects with a FormatException.
		/// </summary>
		public int getInt(string a_strTypID)
		{
			string strHex = getRawString(a_strTypID);
			if(strHex.StartsWith("0x"))
			{
				return System.Convert.ToInt32(strHex.Substring(2),16);
			}
			return int.Parse(strHex);
		}
	}

}
