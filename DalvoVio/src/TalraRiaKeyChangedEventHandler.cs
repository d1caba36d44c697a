/*
 * Handler signature that WinTalraRiaHook.OnkeyChange matches, taking a sender and
 * TalraRiaKeyChangedEventArgs.
 */
using System;

namespace DalvoVio
{
    public delegate void TalraRiaKeyChangedEventHandler(Object sender,  TalraRiaKeyChangedEventArgs args);
    
}
