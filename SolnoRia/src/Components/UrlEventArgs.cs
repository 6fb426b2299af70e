/*
 * Event payloads that pass a URL to load, a script to evaluate, or a back-navigation flag from one
 * component to its event handlers.
 */
using System;

namespace SolnoRia.Components
{
    public class LoadUrlArgs : EventArgs
    {
        public string url { get; set; }

        public LoadUrlArgs(string url)
        {
            this.url = url;
        }
    }

    public class EvaluateJSEventArgs : EventArgs
    {
        public string js { get; set; }

        public EvaluateJSEventArgs(string js)
        {
            this.js = js;
        }
    }

    public class CanGoBackEventArgs : EventArgs
    {
        public bool canBack { get; set; }
        public CanGoBackEventArgs()
        {
            // The flag stays false unless a handler sets canBack.
            canBack = false;
        }
    }
}
