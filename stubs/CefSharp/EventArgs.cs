// A plain stand-in for CefSharp (the Chromium renderer): the event arguments of the browser control.
using System;

namespace CefSharp
{
    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(string address) { Address = address; }
        public string Address { get; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title) { Title = title; }
        public string Title { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool canGoBack, bool canGoForward, bool isLoading)
        {
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }
        public bool CanGoBack { get; }
        public bool CanGoForward { get; }
        public bool IsLoading { get; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IFrame frame) { Frame = frame; }
        public IFrame Frame { get; }
        public string Url => Frame.Url;
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IFrame frame) { Frame = frame; }
        public IFrame Frame { get; }
        public string Url => Frame.Url;
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public StatusMessageEventArgs(string value) { Value = value; }
        public string Value { get; }
    }
}
