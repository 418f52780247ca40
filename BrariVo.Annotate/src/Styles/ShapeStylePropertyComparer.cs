using System;
using System.Collections.Generic;

namespace BrariVo.Annotate.Styles
{
    /// <summary>
    /// Treats two entries as equal when they style the same dependency property.
    /// </summary>
    public class ShapeStylePropertyComparer : IEqualityComparer<ShapeStyleProperty>
    {
        public bool Equals(ShapeStyleProperty x, ShapeStyleProperty y)
        {            
            return x.Property.Equals(y.Property);
        }

        /// <summary>
        /// Hashes the Property, so two separate entries for one property
        /// land in the same bucket and set operations match them.
        /// </summary>
        public int GetHashCode(ShapeStyleProperty obj)
        {
            return obj.Property.GetHashCode();
        }
    }
}
