/*
 * Lets an element point at its parent weakly, without keeping it alive.
 */
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.Collections
{
    public interface IContainerELementWithParentRef
    {
        System.WeakReference<object> Parent { get; set; }
    }
}
