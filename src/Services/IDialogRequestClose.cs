using System;

namespace PAS_901.Services
{
    /// <summary>
    /// A dialog's view model that asks its window to close with a result.
    /// </summary>
    public interface IDialogRequestClose
    {
        event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;
    }
}
