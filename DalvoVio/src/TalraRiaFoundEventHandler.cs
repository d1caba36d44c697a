/*
 * Declares the handler signature that takes a sender and TalraRiaFoundEventArgs.
 */
using System;

namespace DalvoVio
{
    public delegate void TalraRiaFoundEventHandler(Object sender,  TalraRiaFoundEventArgs args);

}
