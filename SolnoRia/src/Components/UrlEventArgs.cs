using System;

namespace SolnoRia.Components
{
    /// <summary>
    /// Carries a URL to load in the web view.
    /// </summary>
    public class LoadUrlArgs : EventArgs
    {
        public string url { get; set; }

        public LoadUrlArgs(string myString)
        {
            url = myString;
        }
    }

    public class EvaluateJSEventArgs : EventArgs
    {
        public string js { get; set; }

        public EvaluateJSEventArgs(string myString)
        {
            js = myString;
        }
    }

    /// <summary>
    /// canBack starts false until a handler sets it to report back-navigation ability.
    /// </summary>
    public class CanGoBackEventArgs : EventArgs
    {
        public bool canBack { get; set; }
        public CanGoBackEventArgs()
        {
            canBack = false;
        }
    }
}
