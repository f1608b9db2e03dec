/*
 * Carries a call's outcome as success flag, error text and payload; the REST subclass adds an
 * error code.
 */
using UnityEngine;

namespace Zenrorel.Net.Auth.Kongregate
{
    public class KongregateResult
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public object Data { get; set; }
    }

    public class KongregateRESTResult : KongregateResult
    {
        /// <summary>
        /// Hides the base Success, so a value set here is not seen through a KongregateResult
        /// reference.
        /// </summary>
        public new bool Success { get; set; }
        public int ErrorCode { get; set; }
    }
}
