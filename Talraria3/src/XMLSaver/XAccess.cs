using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace Talraria3.XMLSaver
{
    /// <summary>
    /// This compenent is a Xml document with complete Path and Save function
    /// </summary>
    public class XAccess : XmlDocument
    {
        // --- val ----
        protected string m_ComplitePath;
        /// <summary>
        /// The path as given to the constructor; Save writes back to this same file.
        /// </summary>
        protected string m_CompliteFileName;

        // ---get and set

        /// <summary>
        /// Return the complete file name
        /// </summary>
        internal string CompliteFileName
        {
            get { return m_CompliteFileName; }
        }

        /// <summary>
        /// Return the directory of the file
        /// </summary>
        public string ComplitePath
        {
            get { return m_ComplitePath; }
        }

        // ---- Constructeur -----
        internal  XAccess(string completeFileName)
        {
            m_ComplitePath = new FileInfo(completeFileName).DirectoryName;
            m_CompliteFileName = completeFileName;

            // With the resolver set to null, external DTDs and entities are not fetched while
            // loading.
            XmlResolver = null;

            try
            {
                // The file must already exist; the constructor does not create a new document.
                Load(m_CompliteFileName);
            }

                /***************/
                /*** Erreur catch  ***/
                /***************/
            #region error catch

            catch (System.IO.DirectoryNotFoundException ex)
            {
                // These rethrows keep only the message, so the original stack trace and inner
                // exception are lost.
                throw new DirectoryNotFoundException(ex.Message);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                throw new FileNotFoundException(ex.Message);
            }
            catch (System.Xml.XmlException ex)
            {
                throw new XmlException(ex.Message);
            }

            #endregion
        }

         /// <summary>
        /// Sauvegarde les changementsdans le flie
        /// </summary>
        public void Save()
        {
            // This overwrites the file it was loaded from.
            this.Save(m_CompliteFileName);
        }

    }
}
