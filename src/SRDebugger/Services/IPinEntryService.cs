/*
 * Contract for showing a keypad that checks a PIN against a required int list and reports through
 * PinEntryCompleteCallback whether it was valid.
 */
using System.Collections.Generic;

namespace SRDebugger.Services
{
    public delegate void PinEntryCompleteCallback(bool validPinEntered);

    public interface IPinEntryService
    {
        bool IsShowingKeypad { get; }

        /// <summary>
        /// allowCancel defaults to true when omitted.
        /// </summary>
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool allowCancel = true);

        [System.Obsolete("blockInput param is deprecated (and ignored), please use overload without it.")]
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool blockInput, bool allowCancel);
    }
}
