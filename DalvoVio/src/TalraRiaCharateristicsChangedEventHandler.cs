/*
 * Declares the handler signature that takes a sender and TalraRiaCharateristicsChangedEventArgs.
 */
using System;

namespace DalvoVio
{
    public delegate void TalraRiaCharateristicsChangedEventHandler(Object sender,  TalraRiaCharateristicsChangedEventArgs talraRiaCharateristicsChangedEventArgs);
}
