/*
 * Handler signature that WinTalraRiaHook uses for both its per-change and its completed-sequence
 * key events.
 */
using System;
namespace DalvoVio
{
    public delegate void DelegateCompleteTalraRiaKeySequence(Object sender, CompleteTalraRiaKeySequenceEventArgs args);
}
