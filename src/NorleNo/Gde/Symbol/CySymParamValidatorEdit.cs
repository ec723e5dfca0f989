/*
 * Wraps a list of parameter validators for property-grid display and supplies a converter for it.
 * Building one through CreateClone or Clone copies each validator with its own Clone, so Add and
 * Remove later change only that collection's list. The converter lets the grid show the collection
 * as a count and passes collection values through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using NorleNo.Common.Base;
using System.CodeDom.Compiler;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Symbol
{
    #region CyParamValidatorCollection class
    internal class CyParamValidatorCollection : ICloneable
    {
        List<CyParamValidator> m_validators;

        public static CyParamValidatorCollection CreateClone(IEnumerable<CyParamValidator> validators)
        {
            return new CyParamValidatorCollection(validators);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Ctors
        /////////////////////////////////////////////////////////////////////////////

        private CyParamValidatorCollection(CyParamValidatorCollection src)
            : this(src.Validators)
        {

        }

        /// <summary>
        /// Each entry is stored as val.Clone() rather than the passed object; an empty sequence
        /// gives Count 0.
        /// </summary>
        private CyParamValidatorCollection(IEnumerable<CyParamValidator> validators)
        {
            m_validators = new List<CyParamValidator>();
            foreach (CyParamValidator val in validators)
            {
                m_validators.Add(val.Clone());
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        // Public Properites
        /////////////////////////////////////////////////////////////////////////////

        public int Count
        {
            get { return m_validators.Count; }
        }

        /// <summary>
        /// Returns the live list, not a copy; the private copy constructor reads it and clones each
        /// item in turn.
        /// </summary>
        public IEnumerable<CyParamValidator> Validators
        {
            get { return m_validators; }
        }


        /////////////////////////////////////////////////////////////////////////////
        // Public methods
        /////////////////////////////////////////////////////////////////////////////

        public Object Clone()
        {
            return new CyParamValidatorCollection(this);
        }

        public override string ToString()
        {
            // Text the grid shows for the collection, e.g. three validators give "3 Validator"; no
            // plural form is added.
            return string.Format("{0} Validator", Count);
        }

        internal void Add(CyParamValidator validator)
        {
            this.m_validators.Add(validator);
        }

        internal bool Remove(CyParamValidator validator)
        {
            // List.Remove matches by the validator's Equals, drops only the first match and
            // returns false when none is found.
            return this.m_validators.Remove(validator);
        }

	    #endregion
    }

    /// <summary>
    /// Only CyParamValidatorCollection converts in, and out only to that type or to string.
    /// </summary>
    public class CySymParamVldEditProxyTypeConverter : TypeConverter

    {
        /////////////////////////////////////////////////////////////////////////////
        // TypeConverter overrides
        /////////////////////////////////////////////////////////////////////////////

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType.Equals(typeof(CyParamValidatorCollection)))
            {
                return true;
            }
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType.Equals(typeof(CyParamValidatorCollection)))
                return true;
            if (destinationType.Equals(typeof(string)))
                return true;
            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {

            // A straight cast: a non-null value of another type throws InvalidCastException, and
            // the same object comes back, not a clone.
            CyParamValidatorCollection encodedValidator = (CyParamValidatorCollection)value;
            return encodedValidator;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            CyParamValidatorCollection validatorCollection = (CyParamValidatorCollection)value;
            if (destinationType == typeof(string))
            {
                // A null collection shows as empty text rather than failing.
                if (validatorCollection == null) return string.Empty;
                return validatorCollection.ToString();
            }
            // Any other destination gets the same collection object back.
            return validatorCollection;

        }
    }
}
