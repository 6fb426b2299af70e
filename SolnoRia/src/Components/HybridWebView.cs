using System;
using Xamarin.Forms;

namespace SolnoRia.Components
{
    /// <summary>
    /// The portal's web view. Loading, scripts and history are the platform renderer's: it handles
    /// these events and hands the page's messages to the registered action through InvokeAction.
    /// </summary>
    public class HybridWebView : WebView
    {
        Action<string> action;

        public event EventHandler<LoadUrlArgs> LoadUrlRequested;
        public event EventHandler<EvaluateJSEventArgs> EvaluateJSRequested;
        public event EventHandler<CanGoBackEventArgs> CanGoBackRequested;

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void InvokeAction(string data)
        {
            action?.Invoke(data);
        }

        public void LoadUrl(string url)
        {
            LoadUrlRequested?.Invoke(this, new LoadUrlArgs(url));
        }

        public void EvaluateJS(string js)
        {
            EvaluateJSRequested?.Invoke(this, new EvaluateJSEventArgs(js));
        }

        /// <summary>
        /// Returns with canBack as the renderer's handler set it.
        /// </summary>
        public void GoBack(CanGoBackEventArgs args)
        {
            CanGoBackRequested?.Invoke(this, args);
        }
    }
}
