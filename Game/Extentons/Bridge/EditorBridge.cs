using System.Linq;
using UnityEngine;

namespace Extentons.Bridge
{
    /// <summary>Calls the native side by method name.</summary>
    public interface INativeBridge
    {
        void Invoke(string method, params object[] args);
    }

    /// <summary>The editor's side of the native bridge: each call is a log line.</summary>
    public class EditorBridge : INativeBridge
    {
        public void Invoke(string method, params object[] args)
        {
            Debug.Log($"[Bridge] {method}({string.Join(", ", args.Select(a => a is string ? $"\"{a}\"" : a))})");
        }
    }
}
