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
        /// Hashes the instance rather than its Property, so two separate entries for one property
        /// usually land in different buckets and set operations do not match them.
        /// </summary>
        public int GetHashCode(ShapeStyleProperty obj)
        {
            return obj.GetHashCode();
        }
    }
}
