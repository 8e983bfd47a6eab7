using UnityEngine;

namespace Acme.Utils
{
    /// <summary>Log lines joined from their parts.</summary>
    public static class D
    {
        public static void Log(params object[] parts) => Debug.Log(string.Concat(parts));
        public static void Error(params object[] parts) => Debug.LogError(string.Concat(parts));
    }
}
