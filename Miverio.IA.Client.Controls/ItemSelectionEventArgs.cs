namespace Miverio.IA.Client.Controls
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Arguments of ItemSelectionChangedEventHandler: the selection has changed.
    /// </summary>
    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of ItemSelectionChangingEventHandler: the selection is about to change; Cancel stops it.
    /// </summary>
    public class ItemSelectionChangingEventArgs : CancelEventArgs
    {
    }
}
