// Stand-in for Mono.Android (not served): only the names that Org.Xwalk.Core uses.
using System;

namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name, string signature, string connector)
        {
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
    }
}
