/*
 * Builds the code generation page's settings list: three free-text option fields, each with a
 * formatter that turns the user's text into command line arguments, and several combo lists that
 * pair a stored ID, a localized label and a command line switch. Create adds every setting to one
 * list in order and hands it, with the page enum, tool name and help path, to a new
 * JalvaLorettings. All formatters but the synthesis one are iterators, so they read the project
 * only when enumerated; the device, app data path and current toolchain are taken at that time.
 * The code generation formatter places the user's options between fixed arguments, and the fitter
 * formatter appends a byte-order flag.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings
{
    /// <summary>
    /// Holds only constants and static members, so nothing here keeps state between calls to Create
    /// or the formatters.
    /// </summary>
    public class CyGlobalDsFitSettings
    {
        /// <summary>
        /// Setting IDs of this page; EvreRenSettings declares the same strings for skip, fitter and
        /// code gen options, so both classes must keep them equal to name the same settings.
        /// </summary>
        public const string ID_SynthGoal = "Synthesis Goal";
        public const string ID_SynthOptEffort = "Synthesis Optimization Effort";
        public const string ID_QuietOutput = "Quiet Output";
        public const string ID_CustSynthOpt = "Custom Synthesis Options";
        public const string ID_CustFitterOpt = "Custom Fitter Options";
        public const string ID_CustCodeGenOpt = "Custom Code Gen Options";
        public const string ID_SkipCodeGen = "Skip Code Generation";
        public const string ID_VirNodeSub = "Virtual Node Substitution";

        /// <summary>
        /// Fixed stored IDs for the effort choices, used as sameMap keys so the stored value does
        /// not depend on the localized label.
        /// </summary>
        public const string ID_SynthOptEffortValue_None = "None";
        public const string ID_SynthOptEffortValue_Normal = "Normal";
        public const string ID_SynthOptEffortValue_Exhaustive = "Exhaustive";

        /// <summary>
        /// Fixed stored IDs for the goal choices, paired with localized labels in sameMap below.
        /// </summary>
        public const string ID_SynthGoalValue_Area = "Area";
        public const string ID_SynthGoalValue_Speed = "Speed";

        /// <summary>
        /// Builds the code generation, synthesis and fitter settings; each mapping sends a shown
        /// label to the command-line text passed to the tool.
        /// </summary>
        internal static JalvaLorettings Create(CyPrjMgmtProjectPrivoNoExe proj)
        {
            // Collects the page's settings; the finished list is handed to the JalvaLorettings
            // constructor at the end of Create.
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();

            // The default is empty text, yet its formatter still yields the fixed code generation
            // arguments around whatever FormatCmdArguments makes of it.
            settings.Add(new CyToolChainSetting(ID_CustCodeGenOpt,
                                                CyToolChainSetting.Group.CODE_GEN,
                                                CyPrjMgmtResource.CodeGenCustomArgsName,
                                                CyPrjMgmtResource.CodeGenCustomArgsDescr,
                                                String.Empty,
                                                CyToolChainEditStyle.TEXT,
                                                FormatCustomCodeGenOptions));

            // Keys are the invariant bool strings, so a stored "True" or "False" maps to the
            // localized label.
            Dictionary<string,string> boolToEnabledMap = new Dictionary<string, string>();
            boolToEnabledMap.Add(true.ToString(), CyPrjMgmtResource.BooleanValueTrue);
            boolToEnabledMap.Add(false.ToString(), CyPrjMgmtResource.BooleanValueFalse);

            // Skip Code Generation adds no argument; its formatter always yields nothing.
            settings.Add(new CyToolChainSettingComboList(ID_SkipCodeGen,
                                                        CyToolChainSetting.Group.CODE_GEN,
                                                        CyPrjMgmtResource.CodeGenSkipName,
                                                        CyPrjMgmtResource.CodeGenSkipDesc,
                                                        boolToEnabledMap,
                                                        CyPrjMgmtResource.BooleanValueFalse,
                                                        FormatReturnEmptyString,
                                                        boolToEnabledMap));

            // The user's text is passed only through FormatCmdArguments, so this setting adds no
            // fixed arguments of its own.
            settings.Add(new CyToolChainSetting(ID_CustSynthOpt,
                                                CyToolChainSetting.Group.SYNTHESIS,
                                                CyPrjMgmtResource.SynthesisCustomArgsName,
                                                CyPrjMgmtResource.SynthesisCustomArgsDescr,
                                                String.Empty,
                                                CyToolChainEditStyle.TEXT,
                                                FormatCustomSynthesisOptions));

            // Keyed by the localized labels, unlike boolToEnabledMap, whose keys are the invariant
            // bool strings.
            Dictionary<string, string> quietMap = new Dictionary<string, string>();
            // True adds -q10; False adds an empty argument.
            quietMap.Add(CyPrjMgmtResource.BooleanValueTrue, "-q10");
            quietMap.Add(CyPrjMgmtResource.BooleanValueFalse, "");
            settings.Add(new CyToolChainSettingComboList(ID_QuietOutput,
                                                        CyToolChainSetting.Group.SYNTHESIS,
                                                        CyPrjMgmtResource.SynthesisQuietName,
                                                        CyPrjMgmtResource.SynthesisQuietDesc,
                                                        quietMap,
                                                        CyPrjMgmtResource.BooleanValueTrue,
                                                        FormatNoFormat,
                                                        boolToEnabledMap));

            // Display label to switch, for example the Speed label becomes -ygs; sameMap links the
            // stored IDs to those labels.
            Dictionary<string, string> cmdToLabel = new Dictionary<string, string>();
            cmdToLabel.Add(CyPrjMgmtResource.SynthesisGoalValue_Area, "-yga");
            cmdToLabel.Add(CyPrjMgmtResource.SynthesisGoalValue_Speed, "-ygs");

            // Maps each stored ID to the localized label that is also a key of cmdToLabel, so
            // stored ID, label and switch line up.
            Dictionary<string, string> sameMap = new Dictionary<string, string>();
            sameMap.Add(ID_SynthGoalValue_Area, CyPrjMgmtResource.SynthesisGoalValue_Area);
            sameMap.Add(ID_SynthGoalValue_Speed, CyPrjMgmtResource.SynthesisGoalValue_Speed);

            // The default is the Speed label, which is one of the cmdToLabel keys.
            settings.Add(new CyToolChainSettingComboList(ID_SynthGoal,
                                                         CyToolChainSetting.Group.SYNTHESIS,
                                                         CyPrjMgmtResource.SynthesisGoalName,
                                                         CyPrjMgmtResource.SynthesisGoalDescr,
                                                         cmdToLabel,
                                                         CyPrjMgmtResource.SynthesisGoalValue_Speed,
                                                         FormatNoFormat,
                                                         sameMap));

            // A new dictionary is made for each combo instead of reusing the old one, so no two
            // settings share entries.
            cmdToLabel = new Dictionary<string, string>();
            // None, Normal and Exhaustive map to -o0, -o1 and -o2 in that order.
            cmdToLabel.Add(CyPrjMgmtResource.SynthesisOptEffortValue_None, "-o0");
            cmdToLabel.Add(CyPrjMgmtResource.SynthesisOptEffortValue_Normal, "-o1");
            cmdToLabel.Add(CyPrjMgmtResource.SynthesisOptEffortValue_Exhaustive, "-o2");
            
            // Same pattern as the goal: the three fixed effort IDs map to the localized labels
            // used as keys just above.
            sameMap = new Dictionary<string, string>();
            sameMap.Add(ID_SynthOptEffortValue_None, CyPrjMgmtResource.SynthesisOptEffortValue_None);
            sameMap.Add(ID_SynthOptEffortValue_Normal, CyPrjMgmtResource.SynthesisOptEffortValue_Normal);
            sameMap.Add(ID_SynthOptEffortValue_Exhaustive, CyPrjMgmtResource.SynthesisOptEffortValue_Exhaustive);
            // The default is the Exhaustive label, which maps to -o2.
            settings.Add(new CyToolChainSettingComboList(ID_SynthOptEffort,
                                                         CyToolChainSetting.Group.SYNTHESIS,
                                                         CyPrjMgmtResource.SynthesisOptEffortName,
                                                         CyPrjMgmtResource.SynthesisOptEffortDescr,
                                                         cmdToLabel,
                                                         CyPrjMgmtResource.SynthesisOptEffortValue_Exhaustive,
                                                         FormatNoFormat,
                                                         sameMap));


            // Fresh dictionaries again, filled by the loop below.
            cmdToLabel = new Dictionary<string, string>();
            sameMap = new Dictionary<string, string>();
            // Levels 0 to 11 map to -v0 through -v11; the default "3" yields -v3.
            for (int i = 0; i < 12; i++)
            {
                // The digit string serves as stored ID, shown label and map key at once, since
                // numbers need no localization; for example i = 7 gives key "7" and switch "-v7".
                string idString = i.ToString();
                cmdToLabel.Add(idString, "-v" + i.ToString());
                sameMap.Add(idString, idString);
            }

            // The default "3" must stay one of the loop's keys "0" to "11".
            settings.Add(new CyToolChainSettingComboList(ID_VirNodeSub,
                                                         CyToolChainSetting.Group.SYNTHESIS,
                                                         CyPrjMgmtResource.CodeGenVirNodeSubName,
                                                         CyPrjMgmtResource.CodeGenVirNodeSubDesc,
                                                         cmdToLabel,
                                                         "3",
                                                         FormatNoFormat,
                                                         sameMap));

            // The user's fitter options come first, and the byte-order flag is appended after them
            // by the formatter.
            settings.Add(new CyToolChainSetting(ID_CustFitterOpt,
                                                CyToolChainSetting.Group.FITTER,
                                                CyPrjMgmtResource.FitterCustomArgsName,
                                                CyPrjMgmtResource.FitterCustomArgsDescr,
                                                String.Empty,
                                                CyToolChainEditStyle.TEXT,
                                                FormatCustomFitterOptions));

            // EvreRenSettings passes the same page enum, tool name and help path to its base
            // constructor.
            return new JalvaLorettings(CyPropertyPagesEnums.CodeGen,
                                     CyPrjMgmtResource.CodeGenToolName,
                                     settings, 
                                     @"build/Code_Generation_Properties.htm");
        }

        /// <summary>
        /// Yields no arguments, whatever the value.
        /// </summary>
        protected static IEnumerable<string> FormatReturnEmptyString(CyPrjMgmtProject proj, string value)
        {
            yield break;
        }

        /// <summary>
        /// Passes the value through as a single argument.
        /// </summary>
        private static IEnumerable<string> FormatNoFormat(CyPrjMgmtProject proj, string value)
        {
            yield return value;
        }

        /// <summary>
        /// Yields, in order, the app data path pair, three dependency file flags, the project name,
        /// device part number and architecture directory pairs, then the user's options, then "--"
        /// and "-yv2".
        /// </summary>
        private static IEnumerable<string> FormatCustomCodeGenOptions(CyPrjMgmtProject proj, string value)
        {

            // The cast result is used without a null check, so this formatter expects a
            // CyPrjMgmtProjectPrivoNoExe and the selected device must be set.
            CyPrjMgmtProjectPrivoNoExe exeProj = proj as CyPrjMgmtProjectPrivoNoExe;
            // As an iterator, the body, including the cast, runs only when the caller enumerates
            // the result, and runs again on each new enumeration.
            yield return "-.appdatapath";
            // Read at enumeration time, so the current application data path is used.
            yield return CyApp.AppDataPath;
            yield return "-.fdsnotice";
            yield return "-.fdswarpdepfile=warp_dependencies.txt";
            yield return "-.fdselabdepfile=elab_dependencies.txt";
            yield return "-.fdsbldfile=generated_files.txt";
            yield return "-p";
            yield return proj.CanonicalName;
            yield return "-d";
            // The part number comes from the device selected at the time of enumeration.
            yield return exeProj.SelectedDevice.PartNumber;
            yield return "-s";
            yield return exeProj.GenArchitectureDir.ToString();

            // User options go after the fixed arguments and before "--", so they cannot replace
            // the project, device or architecture arguments.
            foreach (string arg in CyToolChainSettings.FormatCmdArguments(proj, value))
            {
                yield return arg;
            }

            // Arguments after "--" always come last.
            yield return "--";
            yield return "-yv2";
        }

        private static IEnumerable<string> FormatCustomSynthesisOptions(CyPrjMgmtProject proj, string value)
        {
            // Not an iterator, so FormatCmdArguments is called as soon as this method is, rather
            // than when the result is enumerated.
            return CyToolChainSettings.FormatCmdArguments(proj, value); 
        }

        private static IEnumerable<string> FormatCustomFitterOptions(CyPrjMgmtProject proj, string value)
        {
            // Re-yields each user argument so the byte-order flag below always follows them.
            foreach (string arg in CyToolChainSettings.FormatCmdArguments(proj, value))
            {
                yield return arg;
            }
            // The toolchain is looked up only after every user argument has been yielded, so it
            // reflects the toolchain selected at that point of enumeration.
            ICyToolChain tool = proj.GetCurrentToolchain();
            // Tells the fitter the byte order of the current toolchain's output: BE for
            // big-endian, LE otherwise.
            yield return "-.fftcfgtype=" + (tool.IsBigEndianOutput ? "BE" : "LE");
        }
    }
}
