/*
 * Declares a writer for Liberty-format text: groups and libraries are opened and closed by paired
 * calls, with attributes and member lists written between them.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    using NorleNo.Common.Base;
    using System.Collections.Generic;

    #region Interfaces
    public interface ICyLibertyGenerator
    {
        void BeginGroup(string type, string name);
        /// <summary>
        /// EndGroup and EndLibrary take no arguments, so what each one closes rests on the order of
        /// earlier Begin calls.
        /// </summary>
        void EndGroup();
        void BeginLibrary(string name);
        void EndLibrary();
        void IncludeFile(string filename);
        void AttrComplex(string name, string value);
        void AttrRaw(string name, string value);
        void AttrString(string name, string value);
        /// <summary>
        /// The overload is picked by the argument's static type: 3 picks int, 3.0 picks double and
        /// 3.0m picks decimal.
        /// </summary>
        void AttrNum(string name, int value);
        void AttrNum(string name, decimal value);
        void AttrNum(string name, double value);
        void AttrDelay(string name, double value);
        void AttrBool(string name, bool value);
        void WriteMembers(IEnumerable<string> members);
    }
    #endregion
}
