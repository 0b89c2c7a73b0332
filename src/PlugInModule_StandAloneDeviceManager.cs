/*
 * Acts as the host for a stand-alone device manager plug-in, answering host queries with fixed
 * values: paths come from the running assembly's folder, and there is no archive, help, settings
 * tab page or temp folder. It owns one MultiSequenz built with this object as its host, and
 * ActiveDeviceManager reads through it. The constructor loads an optional translation table and
 * then picks a language from the .lng files beside the assembly. The table must exist before
 * Language is set, because the setter calls into the table. Settings are kept as upper-cased named
 * values under a single registry subkey.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Help;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Translation;

using Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces.V0102;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager
{
	/// <summary>
	/// Summary description for PlugInModule_StandAloneDeviceManager.
	/// </summary>
	public class PlugInModule_StandAloneDeviceManager : 
		IDevicePlugInModule_SBOX_M_V0102,
		ITranslation_Host,						// V0.1.0.1
		IHelp_Host_V0102						// V0.1.0.1
	{
		#region - Data members -

        /// <summary>
        /// Created once and never replaced, so every caller of the Preferences property shares this
        /// same instance.
        /// </summary>
        private Preferences m_oPreferences = new Preferences();
		/// <summary>
		/// Assigned only in the constructor; ActiveDeviceManager and ActiveMultiSequenz both read
		/// it.
		/// </summary>
		private MultiSequenz m_oMultiSequenz;
        /// <summary>
        /// Changes only after the translation table has accepted a new value, and
        /// CreateTranslationSupport applies this initial value during construction.
        /// </summary>
        private String m_strLanguage = "EN";
		/// <summary>
		/// Together with m_oRegistryBaseKey this gives the location that every Registry* method
		/// opens on each call, so changing either property redirects later reads and writes.
		/// </summary>
		private String m_strRegistrySubKey = "Software\\Zallevia\\SBO-DeviceManager";
		private RegistryKey m_oRegistryBaseKey = Registry.CurrentUser;
		/// <summary>
		/// Stays null if no TranslationTable.xml is found or loading fails; both Translate
		/// overloads check for null before using it.
		/// </summary>
		private TranslationTable m_oTranslationTable = null;




		#endregion //Data members

		public PlugInModule_StandAloneDeviceManager()
		{
			// FamilyPath already ends in a backslash, so the file name is appended directly.
			String strTranslationFileName = FamilyPath + "TranslationTable.xml";

			FileInfo oTranslationFileInfo = new FileInfo (strTranslationFileName);

			// If the file is missing, no table is created and translation calls fall back to empty
			// or default strings.
			if (oTranslationFileInfo.Exists == true)
			{
				CreateTranslationSupport (strTranslationFileName);
			}

			// The MultiSequenz receives this object as its host.
			m_oMultiSequenz= new MultiSequenz(this);

			// German is chosen only when german.lng is present; every other case, including both
			// files missing, ends with "EN". Without a translation table, the Language setter's
			// call on the null table lands in its catch, so the language stays at its initial
			// "EN".
			if (File.Exists(FamilyPath + "german.lng") == true)
			{
				Language = "DE";
			}
			else
			{
				if (File.Exists(FamilyPath + "english.lng") == true)
				{
					Language = "EN";
				}
				else
				{
					//Language text files are missing somehow
					// --> use English
					Language = "EN";
				}
			}

		}

        #region - IHost - Implementation - 
        //************************************************************
        // Summary:
        //      Event: EnvironmentChanged
        //
		[field:NonSerialized]
		public event EventHandler EnvironmentChanged;
		
        //------------------------------------------------------------
        // Summary:
        //      MIP: EnvironmentChanged_Raise
        //
		public virtual void EnvironmentChanged_Raise(EventArgs oEventArgs)
		{
			// The null check lets the event be raised safely when it has no subscribers.
			if (EnvironmentChanged != null)		// V01.13.06.3
			{
				EnvironmentChanged (this, oEventArgs);
			}	
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: ActiveDeviceManager
        //
		public DeviceManager ActiveDeviceManager
		{
			// The device manager is read through the MultiSequenz each time and is not cached
			// here.
			get {return m_oMultiSequenz.DeviceManager;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: FamilyPath
        //
		public String FamilyPath
		{
			get 
			{
				// Gives the directory of the loaded assembly file plus a trailing backslash, so
				// callers can append file names directly.
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)+@"\";
			}
		}


        //------------------------------------------------------------
        // Summary:
        //      MIP: Preferences
        //
		public Preferences Preferences
		{
			get {return m_oPreferences;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: ProjectPath
        //
		public String ProjectPath
		{
			get 
			{
				// Computed the same way as FamilyPath, so project files and family files resolve
				// to the same folder.
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)+@"\";
			}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: ActiveMultiSequenz
        //
        public MultiSequenz ActiveMultiSequenz
		{
			get {return m_oMultiSequenz;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: ExecutingAssembly
        //
        public Assembly ExecutingAssembly
		{
			get 
			{ 
				return Assembly.GetExecutingAssembly();
			}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: RemoveArchiveRecordControls
        //
        public void RemoveArchiveRecordControls(MultiSequenz oMultiSequenz)
		{

		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: MultiSequenzArchive
        //
		public MultiSequenzList MultiSequenzArchive
		{
			// The stand-alone host has no archive, so callers receive null.
			get {return null;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: NetworkName
        //
		public String NetworkName
		{
			// The network identity is fixed, together with NetworkID.
			get {return "unknown";}
		}




        //------------------------------------------------------------
        // Summary:
        //      MIP: AddDeviceSettingsControls
        //
        public Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces.ITabPage_DeviceSettings AddDeviceSettingsControls(Zallevia.FCT.PlugInImplementation.SBOX_M.Base.SingleSequenz oSingleSequenz)
		{
			// Returning null means no device-settings tab page is supplied for any sequence.
			return null;
		}
		//------------------------------------------------------------
        // Summary:
        //      MIP: RemoveDeviceSettingsControls
        //
        public void RemoveDeviceSettingsControls(Zallevia.FCT.PlugInImplementation.SBOX_M.Base.SingleSequenz oSingleSequenz)
		{

		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: UseTempFileFolder
        //
		public bool UseTempFileFolder
		{
			get {return false;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: TempFileFolderPath
        //
		public String TempFileFolderPath
		{
			// This path is returned even though UseTempFileFolder reports false.
			get {return @"c:\temp";}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: UseSequenzDataListFile
        //
        public bool UseSequenzDataListFile
		{
			get {return false;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: AddArchiveRecordControls
        //
        public Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces.ITabPage_ArchiveRecord AddArchiveRecordControls(MultiSequenz oMultiSequenz)
		{
			// Returning null means no archive-record tab page is supplied.
			return null;
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: NetworkID
        //
        public ulong NetworkID
		{
			// Fixed value paired with the "unknown" NetworkName.
			get {return 0;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: ExecutingAssemblyVersion
        //
        public System.Version ExecutingAssemblyVersion
		{
			get 
			{ 
				return Assembly.GetExecutingAssembly().GetName().Version;
			}
		}



		#endregion	// IHost - Implementation - 

        #region - IDevicePlugInModule_SBOX_M - Implementation -
        //************************************************************
        // Summary:
        //      Event: DisplayUpdate
        //
		[field:NonSerialized]
		public event EventHandler DisplayUpdate;

        //------------------------------------------------------------
        // Summary:
        //      MIP: DisplayUpdate_Raise
        //
		public virtual void DisplayUpdate_Raise()
		{
			if (DisplayUpdate != null)		// V01.13.06.3
			{
				// Raised with null EventArgs, so handlers must not dereference their second
				// argument.
				DisplayUpdate (this, null);
			}	
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: UpdateControls
        //
        public void UpdateControls()
		{
			// Forwards directly to DisplayUpdate_Raise; no other work happens here.
			DisplayUpdate_Raise();
		}

#region HELP SUPPORT

        //************************************************************
        // Summary:
        //      Property: HelpDelegate
		// Description:
		//		No HelpDelegate
		//		No context based in the help because this is the standalone version
        //
		public Object HelpDelegate
		{
			get {return null;}
		}
		
		//------------------------------------------------------------
		// Summary:
		//      MIP: CreateHelpSupport
		//
		public bool CreateHelpSupport (String strHelpLinkPath, String strHelpFilesPath)
		{
			// Help support is never created in this host, whatever paths are given.
			return false;
		}

		//------------------------------------------------------------
        // Summary:
        //      MIP: HelpHost
		//
        public IHelp_Host HelpHost
		{
			// No help host is provided, matching the null HelpDelegate.
			get {return null;}
		}

		//------------------------------------------------------------
        // Summary:
        //      MIP: AddHelpSupport
        //
        public void AddHelpSupport (Object oObject)
		{

		}

		//------------------------------------------------------------
        // Summary:
        //      MIP: RemoveHelpSupport
        //
        public void RemoveHelpSupport (Object oObject)
		{

		}


#endregion HELP SUPPORT
		
#region TRANSLATION SUPPORT

        //************************************************************
        // Summary:
        //      EVENT: LanguageChanged
        //
		public event EventHandler LanguageChanged;

		//------------------------------------------------------------
		// Summary:
		//      MIP: OnLanguageChanged
		//
		protected virtual void OnLanguageChanged(EventArgs e)
		{
			// Called only from the Language setter, after the new language has been stored.
			if (LanguageChanged != null)
				LanguageChanged (this, e);
		}

		//------------------------------------------------------------
		// Summary:
		//      MIP: CreateTranslationSupport
		//
		public bool CreateTranslationSupport (String strTranslationPath)
		{
			try
			{
				// Any previous table is disposed before a new one is loaded, so repeated calls
				// keep at most one live table.
				if (m_oTranslationTable != null)
				{
					m_oTranslationTable.Dispose();
					m_oTranslationTable = null;
				}

				// If this constructor throws, the field stays null, because the old table was
				// already cleared above.
				m_oTranslationTable = new TranslationTable (strTranslationPath);

				// An empty language skips SetLanguage, and the table keeps whatever language it
				// starts with.
				if (Language.Length > 0)
				{
					m_oTranslationTable.SetLanguage (Language);
				}
			}
			catch 
			{
				// Any failure, in loading or in SetLanguage, shows a message box and returns
				// false. If SetLanguage threw, the newly loaded table stays assigned.
				MessageBox.Show ("Couldn't load Translation Table.", "Error");
				return false;
			}
			return true;
		}

        //------------------------------------------------------------
        // Summary:
        //      IDevicePlugInModule_SBOX_M_V02xx.Language Property 
		// Description:
		//		String definition of the actuable language
        //
        public String Language
        {
			set
			{
				try
				{
					// SetLanguage runs first; if it throws, m_strLanguage and the LanguageChanged
					// event are left untouched.
					m_oTranslationTable.SetLanguage (value);

					m_strLanguage = value;
					// The event is raised with null arguments, so handlers must not rely on e.
					OnLanguageChanged (null);
				}
				catch (Exception Exception_In)
				{
					Trace.WriteLine( "set_Languag " + Exception_In.Message);
				}
			}
			get {return m_strLanguage;}
        }

		//------------------------------------------------------------
		// Summary:
		//      IDevicePlugInModule_SBOX_M_V02xx.Translation_Host Property
		//
		public ITranslation_Host Translation_Host
		{
			// This object serves as its own translation host.
			get {  return this;}
		}



		public string Translate(String strID)
		{
			if (m_oTranslationTable != null)
			{
				// Whatever the table returns is passed through unchanged, including null, which
				// the two-argument overload checks for.
				return m_oTranslationTable.Translate (strID);
			}
			// With no table an empty string is returned, not null.
			return "";
		}
        //------------------------------------------------------------
        // Summary:
        //      MIP: Translate
        // Description:
        //		Translates the given ID to the actual string if found,
        //		if not use the default string.
        //		If the string of strID is not found an output 
        //		"String not found" is setted in  the trace.
        //------------------------------------------------------------
        public string Translate(String strID, String strDefault)
        {
            // A null ID returns the default without consulting the table.
            if (strID == null)
            {
                return strDefault;
            }
            // This check comes before the call below because the one-argument overload returns ""
            // rather than null when there is no table, which would skip the default.
            if (m_oTranslationTable == null)
            {
                return strDefault;
            }
            String strTranslated = this.Translate(strID);
            // Only a null result from the table counts as not found; an empty string is returned
            // as a translation.
            if (strTranslated == null)
            {
                Trace.Write("Translate: String not found " + strID + "\r\n");
                return strDefault;
            }

            return strTranslated;
        }
        #endregion TRANSLATION SUPPORT

		#endregion	// IDevicePlugInModule_SBOX_M_V02xx - Implementation -

        #region - Registry - Implementation 
        //------------------------------------------------------------
        // Summary:
        //      Property: RegistrySubKey
        //
		public String RegistrySubKey
		{
			get	{return m_strRegistrySubKey;}
			// The new subkey path takes effect for the next registry call; no key is created or
			// moved.
			set	{m_strRegistrySubKey = value;}
		}
        //------------------------------------------------------------
        // Summary:
        //      Property: RegistryBaseKey
        //
        public RegistryKey RegistryBaseKey
		{
			get	{return m_oRegistryBaseKey;}
			set	{m_oRegistryBaseKey = value;}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: RegistryRead
        //
        public String RegistryRead(String KeyName)
		{
			RegistryKey rk = m_oRegistryBaseKey;
			// OpenSubKey opens the key read-only and returns null if it is missing, so a missing
			// subkey reads as null for every name.
			RegistryKey sk1 = rk.OpenSubKey(m_strRegistrySubKey);

			if (sk1 == null)		//the sub key doesn't exist
			{
				return null;
			}
			else
			{
				try
				{
					// Names are upper-cased with the invariant culture, so "WindowPos" and
					// "WINDOWPOS" address the same value. A value that is missing gives null. A
					// value that is not a string makes the cast throw, and that case is traced and
					// returns null.
					return (String)sk1.GetValue(KeyName.ToUpper(CultureInfo.InvariantCulture));
				}
				catch (Exception e)
				{
					Trace.WriteLine(e.ToString());
					return null;
				}
				finally
				{
					// Runs on every path, including the returns inside try and catch, so the key
					// handle is always closed.
					sk1.Close();
				}
			}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: RegistryWrite
        //
        public bool RegistryWrite( String KeyName, Object Value )
		{
			// Any exception, such as missing access rights, is traced and reported as false.
			try
			{
				// Setting
				RegistryKey rk = m_oRegistryBaseKey;
				// I have to use CreateSubKey 
				// (create or open it if already exits), 
				// 'cause OpenSubKey open a subKey as read-only
				using (RegistryKey sk1 = rk.CreateSubKey(m_strRegistrySubKey))
				{
					// Save the value
					sk1.SetValue(KeyName.ToUpper(CultureInfo.InvariantCulture), Value);
				}
				
				// Reached only after SetValue has succeeded and the key has been disposed.
				return true;
			}
			catch (Exception e)
			{
			    Trace.WriteLine(e.ToString());
				return false;
			}
		}
        //------------------------------------------------------------
        // Summary:
        //      MIP: RegistryDeleteKey
        //
        public bool RegistryDeleteKey(String KeyName)
		{
			// Errors from CreateSubKey or DeleteValue are traced and the method returns false.
			try
			{
				// Setting
				RegistryKey rk = m_oRegistryBaseKey;
				// I have to use CreateSubKey 
				// 'cause OpenSubKey open a subKey as read-only
				// (create or open it if already exits), 
				using (RegistryKey sk1 = rk.CreateSubKey(m_strRegistrySubKey))
				{
					if (sk1 == null)
					{
						// A null key is treated as nothing to delete, which counts as success.
						return true;
					}
					else
					{
						// The name is upper-cased as RegistryWrite stores it. If the value does
						// not exist, DeleteValue throws and the method returns false.
						sk1.DeleteValue(KeyName.ToUpper(CultureInfo.InvariantCulture));
						return true;
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				return false;
			}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: RegistryDeleteSubKeyTree
        //
		public bool RegistryDeleteSubKeyTree()
		{
			try
			{
				// Setting
				RegistryKey rk = m_oRegistryBaseKey;
				// Subkey
				RegistryKey sk1 = rk.OpenSubKey(m_strRegistrySubKey);

				// If the RegistryKey exists then I delete it
				if (sk1 != null)
				{
					// The handle opened for the existence check is closed before the tree is
					// deleted.
					sk1.Close();
					rk.DeleteSubKeyTree(m_strRegistrySubKey);
				}

				// A subkey that does not exist also counts as success.
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				return false;
			}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: RegistrySubKeyCount
        //
		public int RegistrySubKeyCount()
		{
			try
			{
				RegistryKey rk = m_oRegistryBaseKey;
				using (RegistryKey sk1 = rk.OpenSubKey(m_strRegistrySubKey))
				{
					// Counts the subkeys beneath the configured subkey, not its values. A missing
					// key and an exception both give 0, so 0 alone does not show which happened.
					if (sk1 != null)
						return sk1.SubKeyCount;
					else
						return 0;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				return 0;
			}
		}

        //------------------------------------------------------------
        // Summary:
        //      MIP: RegistryValueCount
        //
		public int RegistryValueCount()
		{
			try
			{
				RegistryKey rk = m_oRegistryBaseKey;
				using (RegistryKey sk1 = rk.OpenSubKey(m_strRegistrySubKey))
				{
					// Counts the named values under the subkey, which are the entries
					// RegistryWrite creates. A missing key or an error gives 0.
					if (sk1 != null)
						return sk1.ValueCount;
					else
						return 0;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				return 0;
			}
		}
		#endregion
	}
}
