/*
 * Access scopes, wall and messages, that can be requested during VK authorization.
 */
using System.Collections.Concurrent;

namespace Kindler.Web.VK
{
    public enum VkAuthAccessOptions : byte
    {
        wall,
        messages
    }
}
