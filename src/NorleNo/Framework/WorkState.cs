/*
 * Declares EventListener with EventHandler's signature, and WorkState with four values: RESET,
 * SEARCH, CANCEL and FINISHED.
 */
using System;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters;

namespace NorleNo.Framework
{
    public delegate void EventListener(object sender, EventArgs e);

    public enum WorkState { RESET, SEARCH, CANCEL, FINISHED };
}
