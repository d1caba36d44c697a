/*
 * Loads .resx string tables from a per-user application-data folder and resolves translated text
 * for Windows Forms controls, objects and plain keys. GlobalisatorManager is a lazily created
 * single instance that caches one Globalizator per culture, and each Globalizator reads its file
 * once, when it is constructed. A lookup checks the culture's own entries, then the parent
 * culture's Globalizator obtained from the manager, then the invariant-culture one, with an empty
 * string meaning not found. The static facade classes only build dotted keys and call into that
 * chain, and changing Path affects only Globalizators created afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;
using System.Collections;
using System.Data;

using System.Runtime;
using System.Runtime.Remoting;

//Key format : "[Parent Frame/User Control].[Control].[Propertie]"
//             "[ApplicationName].[Langage].ressx"

namespace NorsaFen
{
	public class GlobalisatorManager
	{
		#region Const
		//MainConst
		private const string BaseCulture = "BaseCulture";
		#endregion

		/// <summary>
		/// Keyed by CultureInfo.Name, or by BaseCulture for the invariant fallback; entries are
		/// created on first request and never removed.
		/// </summary>
		private Dictionary<string , Globalizator> dicoGlobalisator;
		private static GlobalisatorManager m_Instence;
		public static GlobalisatorManager Instence
		{ 
			get
			{
				if (m_Instence == null)
				{
					m_Instence = new GlobalisatorManager();
				}
				return m_Instence;
			}
		}
		/// <summary>
		/// Defaults to ApplicationData\CompanyName\ProductName; each Globalizator reads its file
		/// from the value current when it is created.
		/// </summary>
		public String Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
											System.IO.Path.Combine(Application.CompanyName, Application.ProductName));
		private GlobalisatorManager()
		{
			this.dicoGlobalisator = new Dictionary<string, Globalizator>();
		}
		/// <summary>
		/// Creates the Globalizator and reads its file on the first call for a culture, then
		/// returns the cached one; the cache key is the culture name alone, so a later call with
		/// another applicationName gets the same instance.
		/// </summary>
		public Globalizator GetGlobalisator(String applicationName, CultureInfo cultureInfo)
		{
			if (!dicoGlobalisator.ContainsKey(cultureInfo.Name))
			{
				dicoGlobalisator.Add(cultureInfo.Name, new Globalizator(this.Path, applicationName, cultureInfo));
			}
			return dicoGlobalisator[cultureInfo.Name];
		}
		/// <summary>
		/// Serves as the last fallback of every lookup; it is stored under BaseCulture rather than
		/// under the invariant culture's empty Name, so it stays separate from any entry added
		/// through the public overload.
		/// </summary>
		internal Globalizator GetGlobalisator(String applicationName)
		{

			if (!dicoGlobalisator.ContainsKey(BaseCulture))
			{
				dicoGlobalisator.Add(BaseCulture, new Globalizator(this.Path, applicationName, System.Globalization.CultureInfo.InvariantCulture));
			}
			return dicoGlobalisator[BaseCulture];
		}
	}

	public class Globalizator
	{
		#region variable
		/// <summary>
		/// Holds only this culture's own file; it stays empty when the file is missing, so every
		/// lookup then falls through to the parent and base cultures.
		/// </summary>
		private Dictionary<String,String> countryDictionary;
		/// <summary>
		/// Fetched from the manager on the first parent fallback and reused afterwards.
		/// </summary>
		private Globalizator motherCountry;
		/// <summary>
		/// Fetched from the manager on the first base fallback and reused afterwards.
		/// </summary>
		private Globalizator baseGlobalizator;
		private readonly String m_ApplicationName;
		private readonly CultureInfo m_CultureInfo;
		public String ApplicationName
		{ 
			get { return m_ApplicationName; } 
		}
		public CultureInfo CultureInfo
		{ 
			get { return m_CultureInfo; } 
		}
		#endregion
		#region Const
		//MessageConst
		private static String PreFixMessage = "Message."; 
		#endregion
		#region constructor
		/// <summary>
		/// Does file I/O right away through readRessourceAndFillDico; motherCountry is fetched only
		/// when a lookup needs it.
		/// </summary>
		internal Globalizator(string Path, String applicationName, CultureInfo cultureInfo)
		{
			this.m_ApplicationName = applicationName;
			this.m_CultureInfo = cultureInfo;
			this.countryDictionary = new Dictionary<string, string>();
			this.readRessourceAndFillDico(Path);
			this.motherCountry = null;
		}
		#endregion
		#region fill dictionary
		private void readRessourceAndFillDico(String path)
		{
			String l_FileName;
			// Compares by reference with the shared invariant instance, which is what the manager
			// passes for the base culture; e.g. application App gives App.fr-FR.resx for fr-FR and
			// App.resx for the invariant culture.
			if (this.m_CultureInfo == CultureInfo.InvariantCulture)
			{
				l_FileName = System.IO.Path.Combine(path, this.m_ApplicationName + ".resx");
			}
			else
			{
				l_FileName = System.IO.Path.Combine(path, this.m_ApplicationName + "." + this.m_CultureInfo.Name + ".resx");
			}
			
			
			Console.WriteLine("Info : Globalisator.readRessourceAndFillDico : Load file {0}", l_FileName);
			
			// A missing file is only logged, and lookups still work through the fallbacks.
			if (!File.Exists(l_FileName))
			{
				Console.WriteLine("Error : Globalizator.readRessourceAndFillDico file \"{0}\" not find", l_FileName);
				return;
			}

         ResXResourceReader l_RessourceReader = new ResXResourceReader(l_FileName);
			
			// Closed even when the fill throws, so the file is released.
			try
			{
				this.loadLanguageResXFile(this.countryDictionary, l_RessourceReader); 
			}
			finally
			{
				l_RessourceReader.Close();
			}
		}
		#endregion
		#region get functions
		/// <summary>
		/// For fr-CA the chain is its own entries, then the fr Globalizator (which tries its own
		/// entries and then the base), then the invariant one. A key found here with an empty value
		/// is returned as is, but an empty result from the parent counts as not found.
		/// </summary>
		public String GetString(String key)
		{
			if (this.countryDictionary.ContainsKey(key) )
			{
				return this.countryDictionary[key];
			}
			String l_Result = this.GetStringFromMotherCountry(key);			
			if (l_Result != string.Empty )
			{
				return l_Result;
			}
			return this.GetStringFromBaseCulture(key);
		}
		#endregion
		#region Getter use for message, impose a root
		public String GetMessageString(String messageKey)
		{
			return this.GetString(PreFixMessage + messageKey);
		}
		#endregion
		#region Get String from MotherCountry or BaseCulture
		private String GetStringFromMotherCountry(String key)
		{
			// The invariant culture's Name is empty, so a neutral culture such as fr, whose parent
			// is invariant, stops here and leaves the fallback to GetStringFromBaseCulture.
			if (this.m_CultureInfo.Parent.Name == String.Empty)
			{
				return String.Empty;
			}
			if (this.motherCountry == null)
			{
				this.motherCountry = GlobalisatorManager.Instence.GetGlobalisator(this.ApplicationName, this.m_CultureInfo.Parent);
			}
			
			return this.motherCountry.GetString(key);
		}
		private String GetStringFromBaseCulture(String key)
		{
			// Ends the chain at the invariant Globalizator itself, so a key missing everywhere
			// yields String.Empty.
			if (this.m_CultureInfo == System.Globalization.CultureInfo.InvariantCulture )
			{
				return String.Empty;
			}

			if (this.baseGlobalizator == null)
			{
				this.baseGlobalizator = GlobalisatorManager.Instence.GetGlobalisator(this.ApplicationName);
			}
			return this.baseGlobalizator.GetString(key);
		}
		#endregion
		#region ReadFileAndFill
		private void loadLanguageResXFile(Dictionary<String, String> dicoToFill, ResXResourceReader ressourceToRead)
		{
			foreach (DictionaryEntry entry in ressourceToRead)
			{
				// Values are stored through ToString, so non-string resources become their text
				// form; a repeated key would make Add throw, and the caller's finally still closes
				// the reader.
				dicoToFill.Add(entry.Key.ToString(), entry.Value.ToString());
			}
		}
		#endregion
	}

	public class WinFormGlobalizator
	{


		/// <summary>
		/// Only static members are used; the private constructor prevents instances.
		/// </summary>
		private WinFormGlobalizator() { }
		/// <summary>
		/// Forwards to the manager's shared Path, so setting it here also changes
		/// ObjectGlobalizator.Path.
		/// </summary>
		public static String Path
		{
			get
			{
				return GlobalisatorManager.Instence.Path;
			}
			set
			{
				GlobalisatorManager.Instence.Path = value;
			}
		}

		/// <summary>
		/// The key is FormName.ressourceName.Text, e.g. form MainForm and resource Title give
		/// MainForm.Title.Text.
		/// </summary>
		public static string GetString(String applicationName, CultureInfo culturneinfo,
		                               Form frm, String ressourceName)
		{
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);


			Console.WriteLine("Info : WinFormGlobalisator.GetString : {0}", frm.Name + "." + ressourceName + ".Text");
			return l_Glob.GetString(frm.Name + "." + ressourceName + ".Text");
		}
		public static string GetString(String applicationName, CultureInfo culturneinfo,
		                               Form frm, Control ctrl)
		{
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);


			Console.WriteLine("Info : WinFormGlobalisator.GetString : {0}", frm.Name + "." + ctrl.Name + ".Text");
			return l_Glob.GetString(frm.Name + "." + ctrl.Name + ".Text");
		}
		/// <summary>
		/// Globalizator.GetMessageString adds the Message. prefix, so form MainForm and message
		/// Saved look up Message.MainForm.Saved.
		/// </summary>
		public static string GetMessageString(String applicationName, CultureInfo culturneinfo,
		                                      Form frm, String messageName)
		{
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);


			Console.WriteLine("Info : WinFormGlobalisator.GetString : {0}", frm.Name + "." + messageName);
			return l_Glob.GetMessageString(frm.Name + "." + messageName);
		}

		/// <summary>
		/// Translates only the page titles, and pages without an entry keep their text; result is
		/// never set to false, so this returns true.
		/// </summary>
		public static Boolean TranslateTabControl(String applicationName, CultureInfo culturneinfo, Form frm, TabControl tabCtrl, Globalizator globalizator = null)
		{
			Boolean result = true;

			if (globalizator == null)
			{
				globalizator = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);
			}
			String l_result;
			foreach (TabPage tabPageCtrl in tabCtrl.TabPages)
			{
				l_result = globalizator.GetString(frm.Name + "." + tabPageCtrl.Name + ".Text");
				if (l_result != String.Empty)
				{
					tabPageCtrl.Text = l_result;
				}

			}

			return result;
		}
		/// <summary>
		/// The resolved globalizator is passed to the recursive calls, which avoids a manager
		/// lookup per child. Returns false if this control or any of its descendants has no entry.
		/// </summary>
		public static Boolean TranslateControl(String applicationName, CultureInfo culturneinfo, Form frm, Control control, Globalizator globalizator = null)
		{
			Boolean result = true;

			if (globalizator == null)
			{
				globalizator = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);
			}
			String l_result = globalizator.GetString(frm.Name + "." + control.Name + ".Text");
			if (l_result != String.Empty)
			{
				control.Text = l_result;
			}
			else
			{
				Console.WriteLine("Info : WinFormGlobalisator.GetString : key \"{0}\" not find", frm.Name + "." + control.Name + ".Text");
				result = false;
			}
			if (control.Controls.Count < 1)
			{
				return result;
			}

			foreach (Control control2 in control.Controls)
			{
				// The recursive call sits on the left of && so it still runs after result turns
				// false; with the operands swapped, the remaining children would not be
				// translated.
				result = (TranslateControl(applicationName, culturneinfo, frm, control2, globalizator)) && (result);
			}


			return result;
		}
		/// <summary>
		/// The form's own key has no control part, e.g. MainForm.Text; its direct children are then
		/// walked recursively by TranslateControl, all sharing one Globalizator.
		/// </summary>
		public static Boolean TranslateForm(String applicationName, CultureInfo culturneinfo, Form frm)
		{
			Boolean result = true;
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);

			String l_result = l_Glob.GetString(frm.Name + ".Text");
			if (l_result != String.Empty)
			{
				frm.Text = l_result;
			}
			else
			{
				Console.WriteLine("Info : WinFormGlobalisator.GetString : key \"{0}\" not find", frm.Name + ".Text");
				result = false;
			}

			foreach (Control control2 in frm.Controls)
			{
				result = (WinFormGlobalizator.TranslateControl(applicationName, culturneinfo, frm, control2, l_Glob)) && (result);
			}

			return result;
		}
		/// <summary>
		/// Translates the menu and its direct Items only; items in nested sub-menus are not visited
		/// here.
		/// </summary>
		public static Boolean TranslateMenu(String applicationName, CultureInfo culturneinfo, Form frm, ToolStripDropDownMenu menu, Globalizator globalizator = null)
		{
			Boolean result = true;
			if (globalizator == null)
			{
				globalizator = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);
			}
			String l_result = globalizator.GetString(frm.Name + "." + menu.Name + ".Text");
			if (l_result != String.Empty)
			{
				menu.Text = l_result;
			}
			else
			{
				Console.WriteLine("Info : WinFormGlobalisator.TranslateMenu : key \"{0}\" not find", frm.Name + "." + menu.Name + ".Text");
				result = false;
			}

			for (int i = 0; i < menu.Items.Count; i++)
			{
				l_result = globalizator.GetString(frm.Name + "." + menu.Items[i].Name + ".Text");
				if (l_result != String.Empty)
				{
					menu.Items[i].Text = l_result;
				}
				else
				{
					Console.WriteLine("Info : WinFormGlobalisator.TranslateMenu : key \"{0}\" not find", frm.Name + "." + menu.Items[i].Name + ".Text");
					result = false;
				}
			}
			return result;
		}
	}
	public class ObjectGlobalizator
	{
		private ObjectGlobalizator() { }
		public static String Path
		{
			get
			{
				return GlobalisatorManager.Instence.Path;
			}
			set
			{
				GlobalisatorManager.Instence.Path = value;
			}
		}

		public static string GetString(String applicationName, CultureInfo culturneinfo,
		                               Object objt, String function, String localVariable)
		{
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);

			// GetType().ToString() gives the full type name, so type NorsaFen.Foo, function Load
			// and variable title give Object.NorsaFen.Foo.Load.title; an empty localVariable drops
			// the last segment.
			String l_Key = "Object." + objt.GetType().ToString() + "."  + function;
			if (localVariable != String.Empty)
			{
				l_Key = l_Key + "."  + localVariable;
			}
			Console.WriteLine("Info : ObjectGlobalizator.GetString : {0}", l_Key);
			return l_Glob.GetString(l_Key);
		}

	}
	public class TextGlobalizator
	{
		private TextGlobalizator() { }

		/// <summary>
		/// Uses toTranslate itself as the key, with no form or type prefix.
		/// </summary>
		public static string GetString(String toTranslate, String applicationName, CultureInfo culturneinfo)
		{
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);


			Console.WriteLine("Info : TextGlobalizator.GetString : {0}", toTranslate);
			return l_Glob.GetString(toTranslate);
		}
		public static string GetMessageString(String toTranslate, String applicationName, CultureInfo culturneinfo)
		{
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);


			Console.WriteLine("Info : TextGlobalizator.GetString : {0}", "Message." + toTranslate);
			// Builds the same key that Globalizator.GetMessageString would build.
			return l_Glob.GetString("Message." + toTranslate);
		}
		public static string GetGlobalMessageString(String toTranslate, String applicationName, CultureInfo culturneinfo)
		{
			Globalizator l_Glob = GlobalisatorManager.Instence.GetGlobalisator(applicationName, culturneinfo);


			Console.WriteLine("Info : TextGlobalizator.GetString : {0}", "Message.Global." + toTranslate);
			// Keys under Message.Global. are not tied to a form, e.g. Message.Global.Error.
			return l_Glob.GetString("Message.Global." + toTranslate);
		}
	}
}
