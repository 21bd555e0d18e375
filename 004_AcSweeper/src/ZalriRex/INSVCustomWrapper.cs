/*
 * Exposes the stack frame recorded where a wrapper was created, for failed-dispose alerts.
 */
using System.Diagnostics;

namespace ZalriRex
{
    public interface INSVCustomWrapper
    {
        StackFrame CreationSite { get; }
    }
}
