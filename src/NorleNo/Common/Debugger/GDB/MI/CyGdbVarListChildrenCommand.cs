/*
 * Completes a chain of GDB variable-object commands by listing a variable's direct children with
 * -var-list-children. It combines them with results already held by chained commands: the value
 * from EvalCommand, the editable flag from AttrCommand and, when present, the address and size
 * from AddrCommand and SizeCommand. AttrCommand and EvalCommand must be assigned, with their
 * replies parsed, before this one; otherwise the client gets an error and no data. The callback
 * always runs, with the built CyReturnedValueType or null.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Retrieve the data for a variable 
    /// </summary>
    class CyGdbVarListChildrenCommand<Tclient> : 
        CyGdbCommand<ReturnedDataReply<CyReturnedValueType, Tclient>, Tclient>
    {
        public CyGdbEvaluateExpressionCmd<Tclient> AddrCommand;
        public CyGdbEvaluateExpressionCmd<Tclient> SizeCommand;
        public CyGdbVarShowAttributesCommand<Tclient> AttrCommand;
        public CyGdbVarEvaluateExpressionCommand<Tclient> EvalCommand;
        string m_varName;

        /// <summary>
        /// The 0 asks GDB for the child names without their values.
        /// </summary>
        public CyGdbVarListChildrenCommand
                (string name,
                ReturnedDataReply<CyReturnedValueType, Tclient> cb,
                Tclient client) :
            base(String.Format("-var-list-children 0 {0}", name),
                cb, client)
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

        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyReturnedValueType reply = null;

            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);

            if (AttrCommand != null && EvalCommand != null)
            {
                if (err.IsOk)
                {
                    List<CyReturnedVariableType> children = new List<CyReturnedVariableType>();
                    // Children are read only when numchild is 1 or more; otherwise the child array
                    // stays empty.
                    if (gdbResult["numchild"].Integer >= 1)
                    {
                        if (gdbResult["children"].IsResultList)
                        {
                            IList<CyGdbResult> kids = gdbResult["children"].ResultList;
                            for (int i = 0; i < kids.Count; i++)
                            {
                                CyGdbResult res = kids[i]["child"].Result;
                                String fname = res["name"].String;
                                // The short name is the part after the last dot; for example,
                                // "var1.data.count" gives "count". With no dot, LastIndexOf
                                // returns -1 and the whole name is kept.
                                String name = fname.Substring(fname.LastIndexOf('.') + 1);
                                // A child reported without a type is listed with type "unknown".
                                String type = res.Contains("type") ? res["type"].String : "unknown";
                                int childCount = res["numchild"].Integer;
                                children.Add(new CyReturnedVariableType(fname, 
                                    name, 
                                    type, 
                                    childCount));
                            }
                        }
                        else
                        {
                            // This error does not stop the reply from being built below, so the
                            // client receives both the error and a value with no children.
                            string msg = String.Format(resource.MiResponseExpectedValue, "children");
                            err = new CyErr(msg);
                        }
                    }

                    String addr = "";
                    if (AddrCommand != null && !String.IsNullOrEmpty(AddrCommand.ResultValue))
                        addr = AddrCommand.ResultValue;

                    int size = 0;
                    if (SizeCommand != null && !String.IsNullOrEmpty(SizeCommand.ResultValue))
                        Int32.TryParse(SizeCommand.ResultValue, out size);

                    // The value's own name and type are left empty; the value and editable flag
                    // come from the chained commands.
                    reply = new CyReturnedValueType(String.Empty, EvalCommand.ResultValue, String.Empty, 
                        AttrCommand.ResultEditable, addr, size, children.ToArray());

                }
            }
            else
            {
                err = new CyErr("Missing parts of chained command");
            }

            Callback(err, Client, reply);

            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
