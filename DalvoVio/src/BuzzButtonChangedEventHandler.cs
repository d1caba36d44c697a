/*
 * Declares the handler signature for buzz button change notifications, taking a sender and
 * BuzzButtonChangedEventArgs.
 */
using System;

namespace DalvoVio
{
    public delegate void BuzzButtonChangedEventHandler(Object sender,  BuzzButtonChangedEventArgs args);

}
