/*
 * Exposes a Java web resource request to managed code as read-only properties for its gesture
 * flag, main-frame flag, HTTP method, headers and URL; each getter's Register attribute names the
 * Java method, its JNI signature and the invoker handler that marshals the call.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Org.Xwalk.Core {
	/// <summary>
	/// Maps this interface to the Java type and names the invoker class that wraps Java instances
	/// implementing it.
	/// </summary>
	[global::Android.Runtime.Register("org/xwalk/core/XWalkWebResourceRequest", "", "Org.Xwalk.Core.IXWalkWebResourceRequestInvoker")]
	public interface IXWalkWebResourceRequest : global::Android.Runtime.IJavaObject, IDisposable {

		bool HasGesture {
			[global::Android.Runtime.Register ("hasGesture", "()Z", "GetHasGestureHandler:Org.Xwalk.Core.IXWalkWebResourceRequestInvoker, XWalkViewFormsApp.CrossWalkView")]
			get;
		}

		bool IsForMainFrame {
			[global::Android.Runtime.Register ("isForMainFrame", "()Z", "GetIsForMainFrameHandler:Org.Xwalk.Core.IXWalkWebResourceRequestInvoker, XWalkViewFormsApp.CrossWalkView")]
			get;
		}

		string Method {
			[global::Android.Runtime.Register ("getMethod", "()Ljava/lang/String;", "GetGetMethodHandler:Org.Xwalk.Core.IXWalkWebResourceRequestInvoker, XWalkViewFormsApp.CrossWalkView")]
			get;
		}

		global::System.Collections.Generic.IDictionary<string, string> RequestHeaders {
			// The Java getter returns a java.util.Map, surfaced here as a string-to-string
			// dictionary.
			[global::Android.Runtime.Register ("getRequestHeaders", "()Ljava/util/Map;", "GetGetRequestHeadersHandler:Org.Xwalk.Core.IXWalkWebResourceRequestInvoker, XWalkViewFormsApp.CrossWalkView")]
			get;
		}

		global::Android.Net.Uri Url {
			[global::Android.Runtime.Register ("getUrl", "()Landroid/net/Uri;", "GetGetUrlHandler:Org.Xwalk.Core.IXWalkWebResourceRequestInvoker, XWalkViewFormsApp.CrossWalkView")]
			get;
		}

	} // Org.Xwalk.Core.IXWalkWebResourceRequest

}
