using System;
using System.Collections.Generic;

using System.IO.Ports;


using System.Threading;
using DalvoVio.CompleteSequence;
using DalvoVio;


namespace DalvoVio.Hook
{
    /// <summary>
    /// Bridges the keypad device manager to the application: each raw key change is fed to the
    /// sequence detector and re-raised, and each completed sequence is re-raised. Handlers run on
    /// the thread that raised the source event, so the application must marshal to the UI itself.
    /// </summary>
    public class WinTalraRiaHook
    {

        #region OnKeyChange
        /// <summary>
        /// on recois un etat des touches appuyée sur devicesTalraria
        /// a chaque changement de l'etat des touches
        /// </summary>
        public event DelegateCompleteTalraRiaKeySequence OnTalraRiaKeyChange
        {
            add
            {
                // Lock-free subscription: the combined delegate is published only if no other
                // thread changed the field since it was read; otherwise the loop retries with the
                // newer value, so concurrent adds are never lost.
                DelegateCompleteTalraRiaKeySequence current = onTalraRiaKeyChangeHandlers;
                DelegateCompleteTalraRiaKeySequence expected;
                do
                {
                    expected = current;
                    DelegateCompleteTalraRiaKeySequence updated = (DelegateCompleteTalraRiaKeySequence)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DelegateCompleteTalraRiaKeySequence>(ref onTalraRiaKeyChangeHandlers, updated, expected);
                } while (current != expected);
            }
            remove
            {
                // Same retry loop as add; removing a handler that is not subscribed leaves the
                // list unchanged.
                DelegateCompleteTalraRiaKeySequence current = onTalraRiaKeyChangeHandlers;
                DelegateCompleteTalraRiaKeySequence expected;
                do
                {
                    expected = current;
                    DelegateCompleteTalraRiaKeySequence updated = (DelegateCompleteTalraRiaKeySequence)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DelegateCompleteTalraRiaKeySequence>(ref onTalraRiaKeyChangeHandlers, updated, expected);
                } while (current != expected);
            }
        }
        private DelegateCompleteTalraRiaKeySequence onTalraRiaKeyChangeHandlers;
        #endregion

        #region OnCompleteKeyChange
        /// <summary>
        /// on recois un etat des touches appuyée sur devicesTalraria
        /// sous forme d' e succession de touches
        /// </summary>
        public event DelegateCompleteTalraRiaKeySequence OnCompleteTalraRiaKeyChange
        {
            add
            {
                // Same lock-free add as OnTalraRiaKeyChange, on the completed-sequence handler
                // field.
                DelegateCompleteTalraRiaKeySequence current = onCompleteTalraRiaKeyChangeHandlers;
                DelegateCompleteTalraRiaKeySequence expected;
                do
                {
                    expected = current;
                    DelegateCompleteTalraRiaKeySequence updated = (DelegateCompleteTalraRiaKeySequence)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DelegateCompleteTalraRiaKeySequence>(ref onCompleteTalraRiaKeyChangeHandlers, updated, expected);
                } while (current != expected);
            }
            remove
            {
                // Same lock-free remove loop, on the completed-sequence handler field.
                DelegateCompleteTalraRiaKeySequence current = onCompleteTalraRiaKeyChangeHandlers;
                DelegateCompleteTalraRiaKeySequence expected;
                do
                {
                    expected = current;
                    DelegateCompleteTalraRiaKeySequence updated = (DelegateCompleteTalraRiaKeySequence)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<DelegateCompleteTalraRiaKeySequence>(ref onCompleteTalraRiaKeyChangeHandlers, updated, expected);
                } while (current != expected);
            }
        }
        private DelegateCompleteTalraRiaKeySequence onCompleteTalraRiaKeyChangeHandlers;
        #endregion


        private HaveCompleteSequence compliteSequence;

        private TalraRiaHandsetDeviceManager talraRiaAccess;


        public WinTalraRiaHook()
        {
            // The detector must exist before its event is subscribed below; it receives every key
            // change through OnkeyChange.
            compliteSequence = new HaveCompleteSequence();
            talraRiaAccess = TalraRiaHandsetDeviceManager.Instance;




            // Completed sequences reach subscribers only through this subscription, made once per
            // instance.
            compliteSequence.OnCompleteTalraRiaKeySequence += new DelegateCompleteTalraRiaKeySequence(OnCompleteTalraRiaKeySequence);
        }
        /// <summary>
        /// deconstructeur
        /// </summary>
        ~WinTalraRiaHook()
        {
            // Runs on the finalizer thread and detaches from the shared manager singleton, which
            // would otherwise keep calling OnkeyChange.
            unInstall();
        }

        /// <summary>
        /// Méthode d'installation des evenemnt radio du clavier talraria
        /// </summary>
        public void install()
        {
            // Removal is hooked first so a device lost after install still triggers unInstall.
            talraRiaAccess.setConnectionToOnDeviceRemoved(OnDeviceRemoved);
            //evenement clavier
            talraRiaAccess.setSingleConnectionToOnKeyChangeEvent(OnkeyChange);

        }
        /// <summary>
        /// Méthode de suppression de l'installation
        /// </summary>
        public void unInstall()
        {
            // Only the key-change subscription is dropped; the device-removed subscription made in
            // install stays in place.
            talraRiaAccess.unSetSingleConnectionToOnKeyChangeEvent(OnkeyChange);
        }
        /// <summary>
        /// Reception d'une notification de pression de touches sur le clavier
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnkeyChange(object sender, TalraRiaKeyChangedEventArgs args)
        {
            // centralise l'état des touches appuyées
            compliteSequence.giveNewPressedKeys(args.talraRiaKeyPress);

            // The detector is updated before subscribers are notified, so a completed sequence it
            // raises fires before the matching key-change event.
            emmitTalraRiaKeyChange(ref args);
        }
        /// <summary>
        ///  delegue a l'appelant de le transmetre au user interface en ayant
        ///  fait invoke;
        ///  L'application est la seule en mesure de connaître l'existance
        ///  d'un invoker pour mettre a jours un formulaire graohique
        /// </summary>
        /// <param name="args"></param>
        private void emmitTalraRiaKeyChange(ref TalraRiaKeyChangedEventArgs args)
        {

            // The field is read once, so an unsubscribe on another thread cannot leave it null
            // between the check and the call.
            DelegateCompleteTalraRiaKeySequence handlers = onTalraRiaKeyChangeHandlers;
            if (handlers == null)
            {
                return;
            }

            // Subscribers receive a new args object built from the pressed keys, not the device
            // args.
            handlers(this, new CompleteTalraRiaKeySequenceEventArgs(args.talraRiaKeyPress));


        }
        /// <summary>
        /// dans ce cas il n'y a rien a renvoyer a l'appelant cette methode et etint le gestionni d'evenements
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnDeviceRemoved(Object sender, EventArgs args)
        {
            // Stops key events after the device goes away; install must be called again to resume.
            unInstall();
        }
        /// <summary>
        /// Reception d'une notification de sequence de touches complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCompleteTalraRiaKeySequence(object sender, CompleteTalraRiaKeySequenceEventArgs args)
        {
            emmitCompleteTalraRiaKeyChange(ref args);
        }
        /// <summary>
        ///  delegue a l'appelant de le transmetre au user interface en ayant
        ///  fait invoke;
        ///  L'application est la seule en mesure de connaître l'existance
        ///  d'un invoker pour mettre a jours un formulaire graohique
        /// </summary>
        /// <param name="args"></param>
        private void emmitCompleteTalraRiaKeyChange(ref CompleteTalraRiaKeySequenceEventArgs args)
        {
            // Same single read of the field as emmitTalraRiaKeyChange.
            DelegateCompleteTalraRiaKeySequence handlers = onCompleteTalraRiaKeyChangeHandlers;
            if (handlers == null)
            {
                return;
            }

            // Subscribers get a copy built from the detector's args, not the instance the detector
            // raised.
            handlers(this, new CompleteTalraRiaKeySequenceEventArgs(args));


        }



    }


}
