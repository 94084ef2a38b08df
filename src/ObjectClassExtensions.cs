using System;

namespace Kindler
{
    /// <summary>
    /// Null tests written as extension calls, which work on a null receiver because an extension
    /// call does not dereference it.
    /// </summary>
    public static class ObjectClassExtensions
    {
        public static bool IsNull(this Object @this)
        {
            return (@this == null) ? true : false;
        }
        public static bool IsNotNull(this Object @this)
        {
            return (@this != null) ? true : false;
        }
    }
}
