/*
 * One enum member, made of an integer value, a name and display text.
 */
using System;

namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeEnumValue
    {
        Int32 Value { get; }
        String Name { get; }
        String Display { get; }
    }
}
