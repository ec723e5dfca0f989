/*
 * Answers the device-query functions of an expression evaluator with fixed placeholder values,
 * acting as one link in a chain of context links. CallFunction matches the function name and
 * checks the argument count and types. Well-formed calls get a typed item holding -1, an empty
 * string or unsigned zero. Malformed calls get an error-typed item holding a CyErr. Names it does
 * not recognise fall through to the base link, so links of this kind can sit in front of others
 * and answer only what they know.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{   
    public class CyDeviceDefaultLink : CyContextChainLink
    {       
        public CyDeviceDefaultLink() : base()
        {
        }

        /// <summary>
        /// Value that GetSiliconRevision reports. Convert.ToInt32 of this int keeps it at -1, so
        /// callers can test for -1 to detect that no revision is known.
        /// </summary>
        public const int UNDEFINED_SILICON_REV = -1;

        /// <summary>
        /// Builds the result in a local item inside the switch, then returns it or hands the call
        /// to the base link. Bad arguments to a known name produce an error item, not an exception,
        /// and never reach the base.
        /// </summary>
        public override CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr,
                                                params CyExprItem[] args
                                                )
        {
            // Null means "name not handled here" and is tested after the switch. Every handled
            // case must assign it, or the call would silently go to the base link.
            CyExprItem item = null;           
            // The match is exact and case-sensitive, so "getsiliconrevision" is not handled here
            // and goes to the base link.
            switch ( name )
            {                      
                case "GetSiliconRevision":
                    // Any argument at all makes the call malformed. The error item keeps the call
                    // text as its label, so the caller sees which function failed.
                    if ( args.Length != 0 )
                    {                       
                        item = new CyExprItem( typeMgr.ErrorType, "GetSiliconRevision()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetSiliconRevision" ) );
                    }
                    else
                    {                        
                        item = new CyExprItem( typeMgr.IntType, "GetSiliconRevision()" );
                        // There are no defaults
                        item.SetValue( Convert.ToInt32( UNDEFINED_SILICON_REV ) );
                    }
                    break;

                case "GetDeviceFamily":
                    if ( args.Length != 0 )
                    {
                        item = new CyExprItem( typeMgr.ErrorType, "GetDeviceFamily()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetDeviceFamily" ) );
                    }
                    else
                    {
                        // The family, part number, architecture and member-name queries all return
                        // StringType with an empty string rather than null.
                        item = new CyExprItem( typeMgr.StringType, "GetDeviceFamily()" );
                        item.SetValue( "" );
                    }
                    break;
                case "GetDeviceFamily2":
                    if ( args.Length != 0 )
                    {
                        item = new CyExprItem( typeMgr.ErrorType, "GetDeviceFamily2()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetDeviceFamily2" ) );
                    }
                    else
                    {
                        item = new CyExprItem( typeMgr.StringType, "GetDeviceFamily2()" );
                        item.SetValue( "" );
                    }
                    break;

                case "GetPartNumber":
                    if ( args.Length != 0 )
                    {
                        item = new CyExprItem( typeMgr.ErrorType, "GetPartNumber()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetPartNumber" ) );
                    }
                    else
                    {
                        item = new CyExprItem( typeMgr.StringType, "GetPartNumber()" );
                        item.SetValue( "" );
                    }
                    break;

                case "GetJtagId":
                    if ( args.Length != 0 )
                    {                       
                        item = new CyExprItem( typeMgr.ErrorType, "GetJtagId()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetJtagId" ) );
                    }
                    else
                    {                                                
                        // The value is an unsigned zero, matching the declared UInt32Type.
                        item = new CyExprItem( typeMgr.UInt32Type, "GetJtagId()" );
                        item.SetValue( 0u );
                    }
                    break;


                case "GetArchitecture":

                    if ( args.Length != 0 )
                    {                       
                        item = new CyExprItem( typeMgr.ErrorType, "GetArchitecture()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetArchitecture" ) );
                    }
                    else
                    {                       
                        item = new CyExprItem( typeMgr.StringType, "GetArchitecture()" );
                        item.SetValue( "" );
                    }
                    break;

                case "GetArchMemberName":

                    if ( args.Length != 0 )
                    {                       
                        item = new CyExprItem( typeMgr.ErrorType, "GetArchMemberName()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetArchMemberName" ) );
                    }
                    else
                    {                       
                        item = new CyExprItem( typeMgr.StringType, "GetArchMemberName()" );
                        item.SetValue( "" );
                    }
                    break;

                case "GetArchMemberName2":

                    if ( args.Length != 0 )
                    {                       
                        item = new CyExprItem( typeMgr.ErrorType, "GetArchMemberName2()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetArchMemberName2" ) );
                    }
                    else
                    {                       
                        item = new CyExprItem( typeMgr.StringType, "GetArchMemberName2()" );
                        item.SetValue( "" );
                    }
                    break;

                // These three names share one body and reuse the incoming name for the label and
                // message. For example, GetFeatureCount("x") yields an IntType item labelled
                // "GetFeatureCount()" with value -1.
                case "GetFeatureVersion":
                case "GetFeatureCount":
                case "GetFeatureCountDie":
                    // Length is tested first, and the || short-circuits, so args[0] is only read
                    // when exactly one argument exists.
                    if ( args.Length != 1 || args[ 0 ].ValueType != typeMgr.StringType )
                    {                        
                        item = new CyExprItem( typeMgr.ErrorType, name + "()" );
                        item.SetValue( new CyErr( "Invalid parameters for {0}()", name ) );
                    }
                    else
                    {                        
                        item = new CyExprItem( typeMgr.IntType, name + "()" );
                        item.SetValue( Convert.ToInt32( -1 ) ); // There are no gefaults so -1 seems sensible
                    }
                    break;

                case "GetFeatureParameter":
                    // This needs exactly two arguments, both StringType. The length test comes
                    // first so that args[1] is never indexed on a shorter array.
                    if ( args.Length != 2 ||
                        args[ 0 ].ValueType != typeMgr.StringType ||
                        args[ 1 ].ValueType != typeMgr.StringType )
                    {                        
                        item = new CyExprItem( typeMgr.ErrorType, "GetFeatureParameter()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetFeatureParameter()" ) );
                    }
                    else
                    {                        
                        item = new CyExprItem( typeMgr.IntType, "GetFeatureParameter()" );
                        item.SetValue( Convert.ToInt32( -1 ) ); // There are no gefaults so -1 seems sensible
                    }
                    break;

                case "GetFeatureParameterDie":
                    if ( args.Length != 2 ||
                        args[ 0 ].ValueType != typeMgr.StringType ||
                        args[ 1 ].ValueType != typeMgr.StringType )
                    {                        
                        item = new CyExprItem( typeMgr.ErrorType, "GetFeatureParameterDie()" );
                        item.SetValue( new CyErr( "Invalid parameters for GetFeatureParameterDie()" ) );
                    }
                    else
                    {                        
                        item = new CyExprItem( typeMgr.IntType, "GetFeatureParameterDie()" );
                        item.SetValue( Convert.ToInt32( -1 ) ); // There are no gefaults so -1 seems sensible
                    }
                    break;
                // This has the same one-string-argument contract and -1 result as the feature
                // counts, but it is kept as its own case.
                case "GetResourceCount":
                    if ( args.Length != 1 || args[ 0 ].ValueType != typeMgr.StringType )
                    {                        
                        item = new CyExprItem( typeMgr.ErrorType, name + "()" );
                        item.SetValue( new CyErr( "Invalid parameters for {0}()", name ) );
                    }
                    else
                    {                        
                        item = new CyExprItem( typeMgr.IntType, name + "()" );
                        item.SetValue( Convert.ToInt32( -1 ) ); // There are no gefaults so -1 seems sensible
                    }
                    break;
            }
            // Only a null item, meaning an unmatched name, is delegated. An error item for a known
            // name is returned as it is.
            if ( item != null )
            {
                return item;
            }
            else
            {
                return base.CallFunction( name, typeMgr, args );
            }
        }
    }

}
