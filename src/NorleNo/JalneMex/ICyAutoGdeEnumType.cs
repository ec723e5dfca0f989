/*
 * A named enum type whose values can be listed, counted and looked up by name.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeEnumType
    {
        // Type name goes in .cysym file.
        String TypeName { get; }

        int EnumValueCount { get; }
        IEnumerable<ICyAutoGdeEnumValue> EnumValues { get; }
        /// <summary>
        /// The lookup goes by the value's name, not by its integer value or display text.
        /// </summary>
        CyAutoErr GetEnumValueByName(String enumValueName, out ICyAutoGdeEnumValue enumValue);
    }
}
