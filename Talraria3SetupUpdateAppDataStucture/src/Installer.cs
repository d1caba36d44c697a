using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Talraria3SetupUpdateAppDataStucture
{
	/// <summary>
	/// Summary description for Installer.
	/// </summary>
	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{
    private System.ComponentModel.IContainer components;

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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
    
		/// <summary>
		/// All cleanup runs here in the constructor, so it happens whenever the install tool
		/// creates this class, before any Install or Commit step. Every failure is caught and shown
		/// as a warning, so setup always goes on.
		/// </summary>
		public Installer()
		{
			// This call is required by the Designer.
			InitializeComponent();
      
			// Update files in User Profiles order to work with new ESYS3 version
			string appDataRoot = Path.Combine( Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ), "Elmevia", "Talraria3", "data" );
			// ApplicationData is the roaming folder of the account running setup, so only that
			// account's data is touched.
			string appDataRootParent = Path.Combine( Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ), "Elmevia", "Talraria3" );
			// prevents : Data Integrity verification Error, corrupted DATA File
			moveExistingFile( appDataRoot, appDataRootParent, "UserProfiles.aml2" );

			// prevents issues in case of downgrade to TALRARIA3GB31202 and previous
			deleteFile( appDataRoot, "DefaultProfileList.aml2" );

			// remove Language for direcctory
			string languageFullPath = Path.Combine( Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ), "Elmevia", "Talraria3", "data", "language" );
			// This runs after the profile file has moved out and before the data folder check, so
			// the data folder can end up empty.
			removeTree( languageFullPath );

			// if directory "appDataRoot" is empty remove it
			removeDirectory( appDataRoot );
		}

		/// <summary>
		/// Update, this can be removed in the next version 
		/// </summary>
		/// <summary>
		/// Prevents :   Data Integrity verification Error
		/// Data Integrity verification Error, corrupted DATA File
		/// Data Integrity verification has reported that the user profiles file is corrupted.
		/// </summary>
		private void moveExistingFile( string source, string destination, string fileName )
		{
			string sourceFile = Path.Combine( source, fileName );
			string destinationFile = Path.Combine( destination, fileName );

			if ( !File.Exists( sourceFile ) )
			{
				// A missing source file is not an error; nothing is moved.
				return; // this is not an update from BETA versions
			}

			// File.Delete does not throw when the file is absent, but File.Move throws if the
			// destination already exists. An existing file at the parent level is therefore
			// replaced.
			try
			{
				// to prevent File.Move error in catch block
				File.Delete( destinationFile );
			}
			catch ( Exception e )
			{
				string error = "Talraria3SetupUpdateAppDataStucture.moveExistingFile File.Delete " + e.Message;
				Console.WriteLine( error ); MessageBox.Show( error, "Talraria3", MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}

			try
			{
				// If the delete above failed, this move is expected to fail as well, and a second
				// warning is shown.
				File.Move( sourceFile, destinationFile );
			}
			catch ( Exception e )
			{
				string error = "Talraria3SetupUpdateAppDataStucture.moveExistingFile File.Move " + e.Message;
				Console.WriteLine( error ); MessageBox.Show( error, "Talraria3", MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}
		}

		private void removeDirectory( string directoryFullPath )
		{
			// Only an empty folder is removed; one that still holds other files is left as it is.
			if ( !Directory.Exists( directoryFullPath ) || Directory.GetFileSystemEntries( directoryFullPath ).Length > 0 )
				return;

			try
			{
				// With false, the delete is not recursive, so the contents are never removed.
				Directory.Delete( directoryFullPath, false );
			}
			catch ( Exception anException )
			{
				string error = "Talraria3SetupUpdateAppDataStucture.removeDirectory Directory.Delete false" + Environment.NewLine + "Message " + anException.Message + Environment.NewLine + "GetType " + anException.GetType() + Environment.NewLine + "directoryFullPath " + directoryFullPath;
				Console.WriteLine( error ); MessageBox.Show( error, "Talraria3", MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}
		}

		/// <summary>
		/// prevents issues in case of downgrade
		/// </summary>
		private void deleteFile( string path, string fileName )
		{

			string fileFullPath = Path.Combine( path, fileName );

			if (! File.Exists( fileFullPath ) )
			{
				// If the file is absent there is nothing to clean up, and no warning is shown.
				return;
			}
			try
			{
				File.Delete( fileFullPath );
			}
			catch ( Exception exc )
			{
				string error = "Talraria3SetupUpdateAppDataStucture.fileFullPath File.Delete" + exc.Message + Environment.NewLine + "fileFullPath " + fileFullPath;
				Console.WriteLine( error ); MessageBox.Show( error, "Talraria3", MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}
		}

		/// <summary>
	/// Update, this will be not needed in the next version.
	/// </summary>
		private void removeTree(string directoryFullPath)
		{
			if ( !Directory.Exists( directoryFullPath ) )
				return;

			try
			{
				// With true, the folder is removed together with all files and subfolders inside
				// it.
				Directory.Delete( directoryFullPath, true );
			}
			catch (Exception anException)
			{
				string error = "Talraria3SetupUpdateAppDataStucture.removeremoveTree Directory.Delete true"
					+ Environment.NewLine + "Message " + anException.Message
					+ Environment.NewLine + "GetType " + anException.GetType()
					+ Environment.NewLine + "directoryFullPath " + directoryFullPath;
				Console.WriteLine(error);
				  MessageBox.Show( error, "Talraria3", MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}
		}

		public override void Commit( IDictionary savedState )
		{
			// This only delegates. No cleanup happens at commit time.
			base.Commit( savedState );
		}
	}
}
