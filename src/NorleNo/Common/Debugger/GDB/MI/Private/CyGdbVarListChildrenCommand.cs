/*
 * Lists the children of a variable object and builds one CyReturnedValueType from them. It
 * combines that with results already stored by chained commands: the value from EvalCommand,
 * editability from AttrCommand and, when available, address and size from AddrCommand and
 * SizeCommand. Those commands must have parsed their replies before this one does, because only
 * their stored ResultValue and ResultEditable are read here. Every path through ParseResult ends
 * in exactly one callback call.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbVarListChildrenCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedValueType, Tclient>, Tclient>
    {
        /// <summary>
        /// Optional. The address-and-size form of the result is built only when both of these are
        /// set and both have a non-empty ResultValue.
        /// </summary>
        public CyGdbEvaluateExpressionCmd<Tclient> AddrCommand;
        public CyGdbEvaluateExpressionCmd<Tclient> SizeCommand;
        public CyGdbVarShowAttributesCommand<Tclient> AttrCommand;
        /// <summary>
        /// Required. If AttrCommand or EvalCommand is null, the callback gets the "Missing parts of
        /// chained command" error and a null value.
        /// </summary>
        public CyGdbVarEvaluateExpressionCommand<Tclient> EvalCommand;

        private string m_varName;

        public CyGdbVarListChildrenCommand( string name, ReturnedDataReply<CyReturnedValueType, Tclient> cb, Tclient client )
        :
            base
            (
                string.Format( "-var-list-children 0 {0}", name ),
                cb,
                client
            )
        {
            m_varName = name;
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        public override bool ParseResult(string result)
        {
            CyReturnedValueType value = null;
            CyGdbResult resultList = new CyGdbResult();
            CyErr err = resultList.Parse(result);

            if (null != AttrCommand
            &&
                null != EvalCommand)
            {
                if (err.IsOk)
                {
                    string varDotAlias, name, type;
                    int numChildren;

                    List<CyReturnedVariableType> children = new List<CyReturnedVariableType>();
                    // When numchild is below 1 the result still succeeds, with an empty children
                    // array.
                    if (resultList["numchild"].Integer >= 1)
                    {
                        if (resultList["children"].IsResultList)
                        {
                            CyGdbResult child;
                            IList<CyGdbResult> childList = resultList["children"].ResultList;
                            for (int i = 0; i < childList.Count; ++i)
                            {
                                child = childList[i]["child"].Result;
                                // Parse varName from the string, becuase GDB returns 
                                // "d.b" strings as "display.slot.b" for structures.
                                name = child["name"].String;
                                // Keeps only the text after the last dot. "display.slot.b" gives
                                // "b". A name with no dot gives LastIndexOf -1, plus 1 is 0, so
                                // the whole name is kept.
                                varDotAlias = name.Substring( name.LastIndexOf( '.' ) + 1 );

                                // A child without a type field is reported with the type
                                // "unknown".
                                type = child.Contains("type") ? child["type"].String : "unknown";

                                numChildren = child["numchild"].Integer;

                                children.Add( new CyReturnedVariableType( name, varDotAlias, type, numChildren ) );
                            }
                        }
                        else
                        {
                            // The value below is still built, with no children, so the callback
                            // receives this error together with a non-null value.
                            string str = string.Format(resource.MiResponseExpectedValue, "children");
                            err = new CyErr( str );
                        }
                    }

                    if ( null != AddrCommand
                    && !string.IsNullOrEmpty( AddrCommand.ResultValue )
                    && null != SizeCommand
                    && !string.IsNullOrEmpty( SizeCommand.ResultValue ) )
                    {
                        int sizeOf;
                        // If parsing fails, sizeOf stays 0. For example "4" gives 4, while "0x4"
                        // gives 0.
                        int.TryParse( SizeCommand.ResultValue, out sizeOf );

                        value = new CyReturnedValueType( string.Empty,
                            EvalCommand.ResultValue,
                            string.Empty,
                            AttrCommand.ResultEditable,
                            AddrCommand.ResultValue,
                            sizeOf,
                            children.ToArray() );
                    }
                    else
                    {
                        value = new CyReturnedValueType( string.Empty,
                            EvalCommand.ResultValue,
                            string.Empty,
                            AttrCommand.ResultEditable,
                            children.ToArray() );
                    }
                }
            }
            else
            {
                err = new CyErr("Missing parts of chained command");
            }
            Callback( err, Client, value );
            return err.IsOk;
        }

        public override void ReportError( CyErr error )
        {
            Callback( error, Client, null );
        }
    }
}
