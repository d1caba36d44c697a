using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;


namespace DalvoVio{
    /// <summary>
    /// All state is static, so only one writer thread and one device stream exist per process.
    /// </summary>
    internal class KeySenderTreatment{

        /// <summary>
        /// Starts as IntPtr.Zero, not InvalidHandleValue, so the first Dispose also calls
        /// CloseHandle on it.
        /// </summary>
        public static IntPtr writeHandle = IntPtr.Zero;
        public static FileStream writeStream = null;
        /// <summary>
        /// Set false from another thread to end the send loop; Initialise sets it back to true.
        /// </summary>
        public static bool doRun = true;
        public static  List<TalraRiaOutputReport> reportsTosend = new List<TalraRiaOutputReport>();
        // protection de la liste pour la lecture et l'écriture
        public static object sequencesListLocker = new object();


        // PointerToDelegate
        public delegate void ReceivedKeysList(TalraRiaOutputReport talraRiaOutputReport);
        /// <summary>
        /// Null until the first KeySender or Initialise subscribes keysReceived; reports sent before
        /// that are not queued.
        /// </summary>
        public static  KeySenderTreatment.ReceivedKeysList OnSendKeysList = null;

        public static void ChangeRunValue(Boolean runValue)
        {
            doRun = runValue;
        }

        /// <summary>
        /// on ajoute une copie du rapport a la liste des rapports a envoyer
        /// </summary>
        /// <param name="talraRiaOutputReport"></param>
        public static void keysReceived(TalraRiaOutputReport talraRiaOutputReport)
        {
            // protection multithread
            lock (sequencesListLocker)
            {
                // A copy is queued so the caller can reuse its report while it waits to be sent.
                reportsTosend.Add(new TalraRiaOutputReport(talraRiaOutputReport));
            }
        }

        /// <summary>
        /// peu sembler inutile mais permet de ne pas se
        /// dependre de l'existance de l'instance
        /// au moment de l'arret du programme 
        /// </summary>
        public static void Dispose()
        {
            if (writeStream != null)
            {
                writeStream.Close();
                writeStream = null;
            }

            // Compares only with InvalidHandleValue, so a zero handle is passed to CloseHandle
            // too.
            if (writeHandle != Win32Usb.InvalidHandleValue)
            {
                Win32Usb.CloseHandle(writeHandle);
                writeHandle = Win32Usb.InvalidHandleValue;
            }
        }
        /// <summary>
        /// initialisation de la classe, 
        /// on libere les ressources et on abonne le delegué
        /// </summary>
        private static void Initialise()
        {
            // Releases any stream left by an earlier run before a new one is opened.
            Dispose();
            doRun = true;
            // ajout de la fonction pour le delegué 
            if (OnSendKeysList == null)
            {
                // The null check stops keysReceived being subscribed again on each restart, which
                // would queue every report twice.
                OnSendKeysList += new ReceivedKeysList(keysReceived);
            }
        }

        /// <summary>
        /// methode qui s'execute dans un thread independant a part
        /// envoie les rapports en attente au peripherique
        /// </summary>
        /// <param name="talrariaDeviceObject"></param>
        public static void SendKeyTreatment(Object talrariaDeviceObject)
        {
            // Called first, so even a null device leaves doRun true and earlier handles closed.
            Initialise();
            TalraRiaHandsetDevice talraRiaHandsetDevice = (TalraRiaHandsetDevice)talrariaDeviceObject;
            if (talraRiaHandsetDevice == null)
            {
                return;
            }

            // If no stream is created, the loop still runs but sends nothing until doRun goes
            // false.
            talraRiaHandsetDevice.CraeateFileStreamWrite(string.Empty,
                                                            ref writeHandle,
                                                            ref writeStream);
            TalraRiaOutputReport report;
            // When the queue is empty this loop spins without sleeping.
            while (doRun)
            {
                // protection mutltithread
                lock (sequencesListLocker)
                {
                    if (reportsTosend.Count > 0
                        && writeStream != null)
                    {
                        // Oldest report first, so reports are sent in the order they were queued.
                        report = reportsTosend[0];
                        try
                        {
                            writeStream.Write(report.Buffer, 0, report.BufferLength);
                        }
                        catch (IOException ioException)
                        {
                            DebugHelpper.LoggerFile.WriteLine("SendKeyTreatment :");
                            DebugHelpper.LoggerFile.WriteLine("ioException.Message " + ioException.Message);
                            // A write failure drops the whole queue, not only the failed report.
                            reportsTosend.Clear();
                        }
                        finally
                        {
                            // même en cas de probleme,
                            // on evite de continuer de tenter
                            // d'envoyer un trame probelematique
                            if (reportsTosend.Count > 0)
                            {
                                // Skipped after Clear, so a failed write removes nothing twice.
                                reportsTosend.RemoveAt(0);
                            }
                            // The sleep runs while the lock is still held, so keysReceived blocks
                            // for about 100 ms per report sent.
                            Thread.Sleep(100);
                        }

                    }

                }
            }
            //  libere les ressources
            Dispose();
        }
    }
}
