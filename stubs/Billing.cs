// Stand-in for the billing SDK and its Android plug-in (not rebuilt): it answers unpaid, so no purchase ever completes.
using System;
using System.Collections.Generic;

/// <summary>The publisher's billing helper: its switch allows the buy flow; commits are kept.</summary>
public class IAPHelper
{
    public static IAPHelper inst;
    public bool AllowIAP;
    public readonly List<string> Committed = new List<string>();

    public static void Create() => inst = new IAPHelper();
    public void Request_IAPFlag() => AllowIAP = true;
    public void Request_CommitIAP(string productId) => Committed.Add(productId);
}

namespace UnityEngine
{
    /// <summary>
    /// The bridge to the Java side, here the billing plug-in: each call is kept and none is answered, so nothing is
    /// reported bought and a restore finds nothing owned.
    /// </summary>
    public class AndroidJavaClass : IDisposable
    {
        public static readonly List<string> Calls = new List<string>();
        public AndroidJavaClass(string className) { }
        public void CallStatic(string methodName, params object[] args) => Calls.Add(methodName + "(" + string.Join(", ", args) + ")");
        public void Dispose() { }
    }
}
