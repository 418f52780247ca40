/*
 * Treats two style entries as equal when they target the same dependency property, ignoring label
 * and value; a null property hashes to zero.
 */
using System;
using System.Collections.Generic;

namespace BrariVo.UI.Viewer.Styles
{
    public class ShapeStylePropertyComparer : IEqualityComparer<ShapeStyleProperty>
    {
        public bool Equals(ShapeStyleProperty x, ShapeStyleProperty y)
        {
            return x.Property.Equals(y.Property);
        }

        public int GetHashCode(ShapeStyleProperty obj)
        {
            return obj.Property?.GetHashCode() ?? 0;
        }
    }
}
