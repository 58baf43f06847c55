/*
 * Wraps a CancellationTokenSource in a struct with implicit conversions, plus short and long
 * factory aliases. Their tokens are cancelled by a new owned source, application exit, a
 * MonoBehaviour's destruction, or linked combinations of these. In the linked variants, the handle
 * is the inner owned source, so cancelling it cancels the returned token.
 */
using System.Threading;
using UnityEngine;

namespace RaltaRix
{
    public readonly struct CTS
    {
        private readonly CancellationTokenSource src;
        public CTS(CancellationTokenSource src) => this.src = src;

        /// <summary>
        /// A default CTS holds null, so Token yields CancellationToken.None and Cancel does
        /// nothing.
        /// </summary>
        public CancellationToken Token => src?.Token ?? CancellationToken.None;
        public void Cancel() => src?.Cancel();
        
        public static implicit operator CancellationTokenSource(CTS cts) => cts.src;
        public static implicit operator CTS(CancellationTokenSource src) => new CTS(src);
        public static implicit operator CancellationToken(CTS cts) => cts.Token;
        
        // Cleanup only for other source
        public static CancellationToken S(out CancellationTokenSource handle)  => (handle = new CancellationTokenSource()).Token;
        public static CancellationToken S(out CTS handle)  => Src(out handle);
        /// <summary>
        /// The new source is converted to CTS through the implicit operator; the token comes from
        /// that same source.
        /// </summary>
        public static CancellationToken Src(out CTS handle)  { CTS h; handle = h = new CancellationTokenSource(); return h.Token; }
        
        // Application exit Only
        public static CancellationToken A() => Application.exitCancellationToken;
        public static CancellationToken App() => Application.exitCancellationToken;
        
        // MonoBehaviour Destroy Only
        public static CancellationToken M(MonoBehaviour go) => go.destroyCancellationToken;
        public static CancellationToken Mono(MonoBehaviour go) => go.destroyCancellationToken;

        public static CancellationToken SA(out CTS handle) => SrcApp(out handle);
        public static CancellationToken SrcApp(out CTS handle) => 
            CancellationTokenSource.CreateLinkedTokenSource( S( out handle ) , A()).Token;
        
        public static CancellationToken SM(out CTS handle, MonoBehaviour go) => SrcMono(out handle, go);
        public static CancellationToken SrcMono(out CTS handle, MonoBehaviour go) => 
            CancellationTokenSource.CreateLinkedTokenSource( S( out handle ) , M(go)).Token;
        
        public static CancellationToken MA(MonoBehaviour go) => MonoApp(go);
        /// <summary>
        /// Fires on application exit or destruction, whichever comes first; no handle is returned
        /// to cancel it by hand.
        /// </summary>
        public static CancellationToken MonoApp(MonoBehaviour go) => 
            CancellationTokenSource.CreateLinkedTokenSource( A() , M(go)).Token;
        
        public static CancellationToken SMA(out CTS handle, MonoBehaviour go) => SrcMonoApp(out handle, go);
        /// <summary>
        /// Links a new owned source with the MonoApp token, giving three triggers: the handle,
        /// application exit and destruction.
        /// </summary>
        public static CancellationToken SrcMonoApp(out CTS handle, MonoBehaviour go) => 
            CancellationTokenSource.CreateLinkedTokenSource( S( out handle ) , MA(go)).Token;
    }
}
