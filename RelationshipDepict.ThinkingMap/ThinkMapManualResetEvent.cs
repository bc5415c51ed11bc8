/*
 * Two process-wide static ManualResetEvents, both created unsignaled, that any thread can set,
 * reset or wait on.
 */
using System.Threading;

namespace RelationshipDepict.ThinkingMap
{
    public class ThinkMapManualResetEvent
    {
        public static ManualResetEvent openDiagramStart = new ManualResetEvent(false);
        public static ManualResetEvent openDiagramEnd = new ManualResetEvent(false);
    }
}
