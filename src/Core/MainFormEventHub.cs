/*
 * Relays page changes: OnPageChanged wraps the given page in event arguments and raises
 * PageChanged for its subscribers.
 */
using System;
using LANBERALib;
using System.Windows;

namespace EVLAZA.Core
{
    public sealed class MainFormEventHub
    {
        public event EventHandler<PageChangedEventArgs> PageChanged;

        public void OnPageChanged(object sender, MasterExpanderPage page)
        {
            // With no subscribers the event is null, so the call is skipped.
            PageChanged?.Invoke(sender, new PageChangedEventArgs(page));
        }



        public sealed class PageChangedEventArgs : EventArgs
        {
            public MasterExpanderPage CurrentPage { get; }
            public PageChangedEventArgs(MasterExpanderPage page)
            {
                CurrentPage = page;
            }
        }
    }
}
