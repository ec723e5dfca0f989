/*
 * Populates a DralaLix design from netlist text. Build runs CyVh2Parser, which calls back into
 * this builder to create pins, signals, product-term equations, component instances, port
 * connections and attributes. Each problem is reported to the current application's message
 * manager with the file name and current line count, and is counted; the item then falls back to a
 * default or is skipped. Component instantiation is stateful: MakeCacheComp picks the instance,
 * CachePortDef the port, then MakePortConst or OpenPortList, NextPortList and DonePortList connect
 * signals, and ClearCache closes the instance. Label attributes wait in m_attrTable until an
 * instance with that name is created, so they must come before it.
 */
using System;
namespace NorleNo.Common.Db.DeviceDb.Parse
{
	public class CyBuildDB
	{
		/// <summary>
		/// Module key under which AssignEqn looks up the KeepConstantEquations option.
		/// </summary>
		private const string MODULENAME = "np";
		private int m_lineCount;
		private int m_consumedOffset; // How many characters are consumed before line is parsed
		private int m_errorCount;
		private string m_fileName;
		/// <summary>
		/// Component instance currently being connected; set by MakeCacheComp and read by the port
		/// methods until ClearCache drops it.
		/// </summary>
		private NorleNo.Common.Db.DeviceDb.Arch.CyComp m_cacheComp;
		private NorleNo.Common.Db.DeviceDb.Arch.CyPortDef m_cachePortDef;
		/// <summary>
		/// Bit index of the wide port being filled, counting down to 0 during a port list; -2, set
		/// here and in ClearCache, means no list is in progress.
		/// </summary>
		private int m_cacheIndex;
		/// <summary>
		/// True once OTHERS has been used in the current port list; only OpenPortList resets it.
		/// </summary>
		private bool m_cacheDidOthers;
		/// <summary>
		/// True when MakeCacheComp had to create the component definition, which lets CachePortDef
		/// add unknown ports to it instead of reporting them.
		/// </summary>
		private bool m_cacheIsNew;

		readonly private NorleNo.Common.Db.DeviceDb.Arch.DralaLix Design;

		/// <summary>
		/// Names looked up once in the constructor and compared against lowercased input names in
		/// SetAttribute, IsPortTargetOpen, GetPortTarget and MapCompName.
		/// </summary>
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameSignal;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameType;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameEntity;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameLabel;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameOpen;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameTriout;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameDff;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameDsrff;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameTff;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameCyTriout;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameCyDff;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameCyDsrff;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameCyTff;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameCyBufoe;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameCyDsrffe;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyName NameCyTsrff;

		public CyBuildDB(NorleNo.Common.Db.DeviceDb.Arch.DralaLix design)
		{
			Design = design;
			m_consumedOffset = 0;
			m_fileName = null;
			m_cacheComp = null;
			m_cachePortDef = null;
			m_cacheIndex = -2;

			NameSignal = FindName("signal");
			NameType = FindName("type");
			NameEntity = FindName("entity");
			NameLabel = FindName("label");
			NameOpen = FindName("open");
			NameTriout = FindName("triout");
			NameDff = FindName("dff");
			NameDsrff = FindName("dsrff");
			NameTff = FindName("tff");
			NameCyTriout = FindName("cy_triout");
			NameCyDff = FindName("cy_dff");
			NameCyDsrff = FindName("cy_dsrff");
			NameCyTff = FindName("cy_tff");
			NameCyBufoe = FindName("cy_bufoe");
			NameCyDsrffe = FindName("cy_dsrffe");
			NameCyTsrff = FindName("cy_tsrff");
			// The attribute table is declared further down but, being readonly, can only be
			// assigned here.
			m_attrTable = new System.Collections.Generic.List<CyAttrTableItem>();
	}

		/// <summary>
		/// Resolves the string through the design database's name manager.
		/// </summary>
		public NorleNo.Common.Db.DeviceDb.Arch.CyName FindName(string str)
		{
			return Design.DB.NameMgr.FindName(str);
		}

		public NorleNo.Common.Base.CyErr Build(string fileName, System.IO.TextReader src)
		{
			// Line counting starts at 1 and the error count at 0 for each call; the parser
			// advances the line count through the BumpLineCount methods.
			m_lineCount = 1;
			m_errorCount = 0;
			m_fileName = fileName;
			CyVh2Parser myParser = new CyVh2Parser();
			// The parser receives this builder and calls its internal methods while reading src; a
			// return of 0 is taken as success, anything else yields a generic "Parsing failed"
			// error.
			int myReturn = myParser.Parse(fileName, src, this);
			NorleNo.Common.Base.CyErr err = (myReturn == 0)?
				NorleNo.Common.Base.CyErr.Ok
				:new NorleNo.Common.Base.CyErr("Parsing failed");
			// This cleanup runs whether or not parsing succeeded: the equation manager is cleaned
			// up and unused signals are removed.
			Design.EqnMgr.CleanUp();
			Design.SigMgr.RemoveUnusedSignals();
			return err;
		}

		internal void BumpLineCount(int consumedOffset)
		{
			// Moves to the next line and records the absolute number of characters consumed so far
			// as that line's start, which GetLineOffset subtracts.
			m_lineCount++;
			m_consumedOffset = consumedOffset;
		}

		internal void BumpLineCountAndIncrOffset(int incrOffset)
		{
			// Variant that adds the given count to the recorded line start instead of replacing
			// it.
			m_lineCount++;
			m_consumedOffset += incrOffset;
		}

		// Does not take into account the total no of chars read which
		// has already been read and processed.
		internal int GetLineOffset(int totalOffset)
		{
			// Turns an absolute character offset into a column on the current line: if the line
			// started after 120 characters, an offset of 127 gives 7.
			return (totalOffset - m_consumedOffset);
		}

		internal void BumpErrorCount()
		{
			m_errorCount++;
		}

		internal void ErrorParsing(string s, string t)
		{
			// The two parts are joined with a space and trimmed, so an empty second part leaves no
			// trailing blank in the reported text.
			string s1 = string.Format("{0} {1}", s, t).Trim();
			ddb.ParseErrorExpected(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
			                       m_fileName,
			                       m_lineCount,
			                       s1);
			BumpErrorCount();
		}

		internal void CreatePin(NorleNo.Common.Db.DeviceDb.Arch.CyName name,
		                        NorleNo.Common.Db.DeviceDb.Arch.CyDirection dir,
		                        NorleNo.Common.Db.DeviceDb.Arch.CySignalType pinType)
		{
			// The signal is created with the given type and then marked as an external pin with
			// the given direction.
			NorleNo.Common.Db.DeviceDb.Arch.CySignal sig = Design.SigMgr.Create(name, pinType);
			sig.MakeExternalPin(dir);
		}

		internal void CreateSignal(NorleNo.Common.Db.DeviceDb.Arch.CyName name, 
		                           NorleNo.Common.Db.DeviceDb.Arch.CySignalType sigType)
		{
			Design.SigMgr.Create(name, sigType);
		}

		internal void SetEntityName(NorleNo.Common.Db.DeviceDb.Arch.CyName incomingName)
		{
			string str = incomingName.Value;
			// Entity names must end in "_rtl" in any letter case; the suffix is cut off, so
			// "counter_RTL" stores "counter". Any other name is reported and the entity name is
			// left unchanged.
			if (str.EndsWith("_rtl", StringComparison.OrdinalIgnoreCase))
			{
				string s = str.Remove(str.Length - "_rtl".Length);
				Design.DB.EntityName = FindName(s);
			}
			else
			{
				ddb.InvalidEntityName(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
				                      m_fileName,
				                      m_lineCount,
				                      str);
				BumpErrorCount();
			}
		}

		internal void SetAttribute(NorleNo.Common.Db.DeviceDb.Arch.CyName attrName, 
		                           NorleNo.Common.Db.DeviceDb.Arch.CyName instName, 
		                           NorleNo.Common.Db.DeviceDb.Arch.CyName typeName,
		                           NorleNo.Common.Db.DeviceDb.Arch.CyProp propVal)
		{
			// The attribute's target kind is matched case-insensitively by lowercasing typeName
			// before comparing it with the cached names.
			NorleNo.Common.Db.DeviceDb.Arch.CyName name = Design.NameMgr.FindNameLower(typeName);
			// The value is stamped with the attribute name before it is stored in whichever set is
			// chosen below.
			propVal.Name = attrName;
			if (name == NameSignal)
			{
				// signal
				NorleNo.Common.Db.DeviceDb.Arch.CySignal sig = Design.SigMgr.Locate(instName);
				if (sig == null)
				{
					ddb.CantFindAttrSignal(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager, 
					                       m_fileName, 
					                       m_lineCount, 
					                       (string)instName, 
					                       (string)propVal.Name);
					BumpErrorCount();
					return;
				}
				NorleNo.Common.Db.DeviceDb.Arch.CyPropSet set = sig.PropSet;
				// Only the first value for an attribute name is kept; a later duplicate on the
				// same signal is silently ignored.
				NorleNo.Common.Db.DeviceDb.Arch.CyProp prop = set.Locate(propVal.Name);
				if (prop == null)
				{
					set.InsertFree(propVal);
				}
			}
			else if ((name == NameType) || (name == NameEntity))
			{
				// type, entity
				NorleNo.Common.Db.DeviceDb.Arch.CyPropSet entitySet = Design.DB.EntityPropSet;
				// The same first-wins rule applies to type and entity attributes, which go into
				// the design-wide entity property set.
				NorleNo.Common.Db.DeviceDb.Arch.CyProp prop = entitySet.Locate(propVal.Name);
				if (prop == null)
				{
					entitySet.InsertFree(propVal);
				}
			}
			else if (name == NameLabel)
			{
				// Create a global attribute table to store the various proptery values
				int ind = 0;
				// Label attributes name a component instance that may not exist yet, so they are
				// held in m_attrTable by instance name and merged when MakeCacheComp creates that
				// instance.
				NorleNo.Common.Db.DeviceDb.Arch.CyPropSet set = GetAttrItemPropSet(instName, out ind);

				if (set != null)
				{
					NorleNo.Common.Db.DeviceDb.Arch.CyProp prop = set.Locate(attrName);
					if (prop == null)
					{
						set.InsertFree(propVal);
					}
				}
				else
				{
					// First attribute seen for this instance: start a fresh set holding just this
					// value.
					set = new NorleNo.Common.Db.DeviceDb.Arch.CyPropSet();
					set.InsertFree(propVal);
				}
				// Push new item into the table
				m_attrTable.Add(new CyAttrTableItem(instName, set));
			}
			else
			{
				// Any other target kind is reported as an invalid attribute type and the value is
				// dropped.
				ddb.InvalidAttrType(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager, 
				                    m_fileName, 
				                    m_lineCount, 
				                    (string)typeName);
				BumpErrorCount();
			}
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CyPropSet GetAttrItemPropSet(NorleNo.Common.Db.DeviceDb.Arch.CyName name, out int ind)
		{
			// Linear search by string value; returns the first matching entry's set and index, or
			// null with ind -1 when nothing matches.
			int count = m_attrTable.Count;
			for (int i = 0; i < count; i++)
			{
				if (m_attrTable[i].Name == name.Value)
				{
					ind = i;
					return m_attrTable[i].PropSet;
				}
			}
			ind = -1;
			return null;
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CyPterm CreatePterm(CyLiteral literal)
		{
			// A product term starts from one literal; AddLiteral later inserts further literals
			// into the same term, each as a signal with its polarity.
			NorleNo.Common.Db.DeviceDb.Arch.CyPterm p = Design.EqnMgr.PtermMgr.Create();
			NorleNo.Common.Db.DeviceDb.Arch.CySignal sig;
			NorleNo.Common.Db.DeviceDb.Arch.CyPolarity pol;
			SplitLiteral(literal, out sig, out pol);
			p.Insert(sig, pol);
			return p;
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CyPterm AddLiteral(NorleNo.Common.Db.DeviceDb.Arch.CyPterm p, CyLiteral lit)
		{
			NorleNo.Common.Db.DeviceDb.Arch.CySignal sig;
			NorleNo.Common.Db.DeviceDb.Arch.CyPolarity pol;
			SplitLiteral(lit, out sig, out pol);
			p.Insert(sig, pol);
			return p;
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CyEqn CreateEqn(NorleNo.Common.Db.DeviceDb.Arch.CyPterm p)
		{
			NorleNo.Common.Db.DeviceDb.Arch.CyEqn e = Design.EqnMgr.Create();
			// The term is frozen before it enters the new equation; AddPterm freezes each further
			// term the same way.
			e.Insert(p.Freeze());
			return e;
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CyEqn CreateEqn(int bitLit)
		{
			// A single bit literal maps to the manager's shared constant equations; any value
			// other than 0 or 1 is reported and replaced by Zero so parsing can continue.
			switch (bitLit)
			{
				case 0:
					return Design.EqnMgr.Zero;
				case 1:
					return Design.EqnMgr.One;
				default:
					ddb.InvalidBitLiteral(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
					                      m_fileName,
					                      m_lineCount,
					                      bitLit);
					BumpErrorCount();
					return Design.EqnMgr.Zero;
			}
		}

		internal static NorleNo.Common.Db.DeviceDb.Arch.CyEqn AddPterm(NorleNo.Common.Db.DeviceDb.Arch.CyEqn eqn, NorleNo.Common.Db.DeviceDb.Arch.CyPterm p)
		{
			eqn.Insert(p.Freeze());
			return eqn;
		}

		internal static int BitLitToInt(string bitLit)
		{
			int sum = 0;
			for (int i = 0; i < bitLit.Length; i++)
			{
				// Reads the string as binary, shifting the running sum left for each character:
				// "101" gives 1, then 2, then 5.
				sum = (sum << 1) + (bitLit[i] - '0');
			}
			return sum;
		}

		internal static CyLiteral CreateNegativeLiteral(NorleNo.Common.Db.DeviceDb.Arch.CyNameNode name)
		{
			// Wraps the name as a literal with NEGATIVE polarity.
			return new CyLiteral(name, NorleNo.Common.Db.DeviceDb.Arch.CyPolarity.NEGATIVE);
		}

		internal void SplitLiteral(CyLiteral lit,
		                           out NorleNo.Common.Db.DeviceDb.Arch.CySignal s,
		                           out NorleNo.Common.Db.DeviceDb.Arch.CyPolarity p)
		{
			// The literal's name node is wrapped in a CyName to find the digital signal of that
			// name; the polarity passes through unchanged.
			NorleNo.Common.Db.DeviceDb.Arch.CyName name = new NorleNo.Common.Db.DeviceDb.Arch.CyName(lit.Name);
			p = lit.Polarity;
			s = Design.SigMgr.FindDigitalSignal(name);
		}

		internal static NorleNo.Common.Db.DeviceDb.Arch.CyProp CreateProp(int v)
		{
			return new NorleNo.Common.Db.DeviceDb.Arch.CyProp(v);
		}

		internal static NorleNo.Common.Db.DeviceDb.Arch.CyProp CreateProp(float v)
		{
			return new NorleNo.Common.Db.DeviceDb.Arch.CyProp(v);
		}

		internal static NorleNo.Common.Db.DeviceDb.Arch.CyProp CreateProp(NorleNo.Common.Db.DeviceDb.Arch.CyName v)
		{
			return new NorleNo.Common.Db.DeviceDb.Arch.CyProp(v);
		}

		internal CyDirName ToDirection(string name, NorleNo.Common.Db.DeviceDb.Arch.CyDirection dir)
		{
			// The looked-up name is cast to CyNameNode, the type CyDirName stores.
			NorleNo.Common.Db.DeviceDb.Arch.CyNameNode n = (NorleNo.Common.Db.DeviceDb.Arch.CyNameNode)FindName(name);
			return new CyDirName(n, dir);
		}

		internal static NorleNo.Common.Db.DeviceDb.Arch.CyDirection GetDirection(CyDirName value)
		{
			return value.Direction;
		}

		internal CyPortTarget ToPortTarget(int v)
		{
			return ToPortTarget(v, false);
		}

		internal CyPortTarget ToPortTarget(int v, bool others)
		{
			NorleNo.Common.Db.DeviceDb.Arch.CyNameNode n = null;
			// Bit values 0 and 1 become targets naming the design's constant Zero and One signals;
			// any other value is reported and null is returned.
			switch (v)
			{
				case 0:
					n = (NorleNo.Common.Db.DeviceDb.Arch.CyNameNode)Design.SigMgr.Zero.Name;
					break;
				case 1:
					n = (NorleNo.Common.Db.DeviceDb.Arch.CyNameNode)Design.SigMgr.One.Name;
					break;
				default:
					ddb.InvalidBitLiteral(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
					                      m_fileName,
					                      m_lineCount,
					                      v);
					BumpErrorCount();
					return null;
			}
			return ToPortTarget(n, others);
		}

		internal CyPortTarget ToPortTarget(NorleNo.Common.Db.DeviceDb.Arch.CyNameNode n)
		{
			return ToPortTarget(n, false);
		}

		internal static CyPortTarget ToPortTarget(NorleNo.Common.Db.DeviceDb.Arch.CyNameNode n, bool others)
		{
			return new CyPortTarget(n, others);
		}

		internal bool IsPortTargetOpen(CyPortTarget portVal)
		{
			NorleNo.Common.Db.DeviceDb.Arch.CyName name;
			// True when the target's name, lowercased, is the cached "open" name.
			name = Design.NameMgr.FindNameLower(new NorleNo.Common.Db.DeviceDb.Arch.CyName(portVal.Name));
			return (name == NameOpen);
		}

		internal static bool IsPortOthers(CyPortTarget portVal)
		{
			return portVal.IsOthers;
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CySignal GetPortTarget(CyPortTarget target)
		{
			NorleNo.Common.Db.DeviceDb.Arch.CyName name = Design.NameMgr.FindNameLower(new NorleNo.Common.Db.DeviceDb.Arch.CyName(target.Name));
			// "open" yields null, which CreatePort treats as no connection; an unknown signal name
			// is reported and also yields null.
			if (name == NameOpen)
			{
				return null;
			}
			else
			{
				NorleNo.Common.Db.DeviceDb.Arch.CySignal sig = Design.SigMgr.Locate(new NorleNo.Common.Db.DeviceDb.Arch.CyName(target.Name));
				if (sig == null)
				{
					ddb.CantFindSignal(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager, m_fileName, m_lineCount, target.Name.Value);
					BumpErrorCount();
					return null;
				}
				return sig;
			}
		}

		internal void AssignEqn(NorleNo.Common.Db.DeviceDb.Arch.CyName sigName,
		                        NorleNo.Common.Db.DeviceDb.Arch.CyEqn eqn)
		{
			NorleNo.Common.Db.DeviceDb.Arch.CySignal sig = Design.SigMgr.Locate(sigName);
			if (sig == null)
			{
				ddb.CantFindSignal(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager, m_fileName, m_lineCount, (string)sigName);
				BumpErrorCount();
				return;
			}

			// The equation component's name is derived from "Eqn__" and the signal name; an
			// existing component with that name means the signal already has an equation.
			NorleNo.Common.Db.DeviceDb.Arch.CyName name = Design.NameMgr.FindName("Eqn__", (string)sigName);
			bool isAlreadyAssignedError = false;
			if (Design.CompMgr.Locate(name) != null)
			{
				// Signal already has an eqncomp
				isAlreadyAssignedError = true;
			}
			if (sig.IsConstant)
			{
				// Can't assign a constant
				isAlreadyAssignedError = true;
			}
			// A second equation, or any equation on a constant signal, is reported as too many
			// drivers and ignored.
			if (isAlreadyAssignedError)
			{
				ddb.TooManySignalDriversAtFileLine(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager, m_fileName, m_lineCount, (string)sigName);
				BumpErrorCount();
				return;
			}

			NorleNo.Common.Db.DeviceDb.Arch.CyOptions options = Design.DB.Options;
			//find out if there is options for KeepConstantEquations
			if (options == null || options.GetModuleArg(MODULENAME, "KeepConstantEquations") == null)
			{
				if (eqn.IsZero)
				{
					sig.MakeConstant(false);
					return;
				}
				else if (eqn.IsOne)
				{
					sig.MakeConstant(true);
					return;
				}
			}
			// Otherwise a new equation component holds the equation and drives the signal from its
			// y output.
			NorleNo.Common.Db.DeviceDb.Arch.CyCompEqn comp = new NorleNo.Common.Db.DeviceDb.Arch.CyCompEqn(Design, name);
			comp.Eqn = eqn;
			comp.SetSignal(sig, comp.MyCompDef.y);
		}

		internal static NorleNo.Common.Db.DeviceDb.Arch.CyPropSet CreatePropSet(NorleNo.Common.Db.DeviceDb.Arch.CyProp item)
		{
			// Starts a property set holding a single item.
			NorleNo.Common.Db.DeviceDb.Arch.CyPropSet set = new NorleNo.Common.Db.DeviceDb.Arch.CyPropSet();
			set.InsertFree(item);
			return set;
		}

		internal void CreatePort(NorleNo.Common.Db.DeviceDb.Arch.CyComp comp,
			                     NorleNo.Common.Db.DeviceDb.Arch.CySignal signal,
			                     NorleNo.Common.Db.DeviceDb.Arch.CyPortDef portDef)
		{
			// -1 is passed on as the index unless the component definition is generated, in which
			// case the component's current width for this port is passed.
			int portWidth = -1;
			if (comp.CompDef.IsGenerated)
			{
				portWidth = comp.GetPortWidth(portDef);
			}
			CreatePort(comp, signal, portDef, portWidth);
		}

		internal void CreatePort(NorleNo.Common.Db.DeviceDb.Arch.CyComp comp,
		                         NorleNo.Common.Db.DeviceDb.Arch.CySignal signal,
		                         NorleNo.Common.Db.DeviceDb.Arch.CyPortDef portDef,
		                         int index)
		{
			// A non-analog output port may not connect to a signal that already has a source; such
			// a second driver is reported and the connection is skipped.
			if ((portDef.SignalType != NorleNo.Common.Db.DeviceDb.Arch.CySignalType.ANALOG) &&
			    (portDef.Direction == NorleNo.Common.Db.DeviceDb.Arch.CyDirection.OUT) &&
			    (signal != null) &&
			    (signal.Source != null))
			{
				// Driven by more than one, error. (unless signal is of type analog)
				ddb.TooManySignalDriversAtFileLine(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
				                                   m_fileName,
				                                   m_lineCount,
				                                   (string)signal.Name);
				BumpErrorCount();
				return;
			}

			// A null signal, from an "open" or unresolved target, adds no port at all.
			if (signal != null)
			{
				// Connecting a real signal clears any open-and-generated flag set earlier on this
				// port definition.
				if (portDef.pvt_IsOpenAndGenerated)
				{
					portDef.pvt_SetOpenAndGenerated(false);
				}

				comp.AddPort(signal, portDef, index);
			}
			
		}

		internal void ClearCache()
		{
			// Finishes generating the current instance if that is still pending, then resets the
			// port cache; m_cacheDidOthers is left for OpenPortList to reset.
			if ((m_cacheComp != null) && !m_cacheComp.IsFinishedGenerating)
			{
				m_cacheComp.FinishGenerating();
			}

			m_cacheComp = null;

			m_cachePortDef = null;

			m_cacheIndex = -2;

			m_cacheIsNew = false;
		}

		/// <summary>
		/// Pending label attributes, one entry appended per label SetAttribute call, matched to
		/// instances by name string.
		/// </summary>
		readonly internal System.Collections.Generic.List<CyAttrTableItem> m_attrTable;

		internal NorleNo.Common.Db.DeviceDb.Arch.CyComp MakeCacheComp(NorleNo.Common.Db.DeviceDb.Arch.CyName name, NorleNo.Common.Db.DeviceDb.Arch.CyName type)
		{
			// The type is mapped to a cy_ component name first; an unknown definition is created
			// on the spot and flagged new, so CachePortDef will add ports to it.
			NorleNo.Common.Db.DeviceDb.Arch.CyName compName = MapCompName(type);
			NorleNo.Common.Db.DeviceDb.Arch.CyCompDef def = Design.CompDefMgr.Locate(compName);
			if (def == null)
			{
				def = new NorleNo.Common.Db.DeviceDb.Arch.CyCompDef(Design, (string)compName, true);
				m_cacheIsNew = true;
			}
			m_cacheComp = NorleNo.Common.Db.DeviceDb.Arch.CyComp.Create(Design, def, name);
			// Check for attributes within the table
			int ind = 0;
			// Attributes labelled earlier with this instance name are merged into the new
			// component, and the first matching table entry is removed.
			NorleNo.Common.Db.DeviceDb.Arch.CyPropSet set = GetAttrItemPropSet(name, out ind);
			if (set != null)
			{
				m_cacheComp.PropSet.MergeProps(set, true);

				// Remove the attribute item from the table
				m_attrTable.RemoveAt(ind);
			}
			return m_cacheComp;
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CyPortDef CachePortDef(NorleNo.Common.Db.DeviceDb.Arch.CyName name)
		{
			// For a known definition an unknown port name is reported and null is cached; for a
			// definition created in MakeCacheComp the port is added as a 1-bit digital input.
			m_cachePortDef = m_cacheComp.CompDef.GetPortDef(name);
			if (m_cachePortDef == null)
			{
				// unexpected port name
				if (m_cacheIsNew)
				{
					// Create it
					m_cachePortDef = m_cacheComp.CompDef.AddPortDef((string)name,
					                                                NorleNo.Common.Db.DeviceDb.Arch.CyDirection.IN,
					                                                null,
					                                                1,
					                                                NorleNo.Common.Db.DeviceDb.Arch.CySignalType.DIGITAL);
				}
				else
				{
					ddb.UnexpectedPortName(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
					                       m_fileName,
					                       m_lineCount,
					                       (string)name,
					                       m_cacheComp.CompDef.Name);
					BumpErrorCount();
				}
			}

			return m_cachePortDef;
		}

		internal NorleNo.Common.Db.DeviceDb.Arch.CyPropSet MakeCompGeneric(NorleNo.Common.Db.DeviceDb.Arch.CyPropSet set)
		{
			// Generic values are merged into the cached component's property set; if it has none,
			// the given set becomes its set.
			NorleNo.Common.Db.DeviceDb.Arch.CyPropSet compPropSet = m_cacheComp.PropSet;
			if (compPropSet != null)
			{
				compPropSet.MergeProps(set, false);
			}
			else
			{
				m_cacheComp.PropSet = set;
				compPropSet = set;
			}
			return compPropSet;
		}

		internal void MakePortConst(NorleNo.Common.Db.DeviceDb.Arch.CyName bitstring)
		{
			NorleNo.Common.Db.DeviceDb.Arch.CySignal sig;
			string str = bitstring.Value;

			// Connects a bit string to the cached port, one character per index starting at 0:
			// "10" puts One on index 0 and Zero on index 1. Characters other than '0' and '1' are
			// reported and treated as '0'.
			int num = str.Length;
			for (int i = 0; i < num; i++)
			{
				switch (str[i])
				{
					case '0':
						sig = Design.SigMgr.Zero;
						break;
					case '1':
						sig = Design.SigMgr.One;
						break;
					default:
						ddb.InvalidBitLitInArray(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
						                         m_fileName,
						                         m_lineCount,
						                         str[i]);
						BumpErrorCount();
						sig = Design.SigMgr.Zero;
						break;
				}
				// call CreatePort to assign signal to i'th element:
				CreatePort(m_cacheComp, sig, m_cachePortDef, i);
			}
		}

		internal bool SendPortItem(CyPortTarget target)
		{
			// Connects one port-list item to the cached port at m_cacheIndex; false means the item
			// was rejected and reported.
			NorleNo.Common.Db.DeviceDb.Arch.CySignal sig = GetPortTarget(target);
			// OTHERS fills every remaining index from m_cacheIndex down to 0 with one signal: for
			// width 8 with items at 7 and 6 already given, it fills 5 to 0 and leaves the index at
			// 0 so DonePortList accepts the list. It is refused on generated definitions, on
			// narrow ports, and when already used in this list.
			if (IsPortOthers(target))
			{
				// Check if compDef isGenerated here
				if (m_cacheComp.CompDef.IsGenerated)
				{
					ddb.OthersNotAllowed(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
							     m_fileName,
							     m_lineCount,
							     m_cachePortDef.Name,
							     "The port definition was dynamically generated.");
					BumpErrorCount();
					return false;
				}

				if (m_cacheDidOthers)
				{
					ddb.TooManyOthers(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
					                  m_fileName,
					                  m_lineCount,
					                  m_cachePortDef.Name);
					BumpErrorCount();
					return false;
				}
				m_cacheDidOthers = true;
				if (!m_cachePortDef.IsWide)
				{
					ddb.OthersNotAllowed(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
					                     m_fileName,
					                     m_lineCount,
					                     m_cachePortDef.Name,
										 "OTHERS only allowed on wide ports.");
					BumpErrorCount();
					return false;
				}
				while (m_cacheIndex >= 0)
				{
					CreatePort(m_cacheComp, sig, m_cachePortDef, m_cacheIndex);
					m_cacheIndex--;
				}
				m_cacheIndex = 0;
			}
			else
			{
				int portIndex = m_cacheIndex;
				// Narrow ports take index -1; wide ports take the current countdown index.
				if (!m_cachePortDef.IsWide) portIndex = -1;
				// Associate sig with index
				if ((sig == null) && (!m_cachePortDef.pvt_IsFinishedGenerating))
				{
					// Unconnected wire, and not finished generating
					m_cachePortDef.pvt_SetOpenAndGenerated(true);
				}
				CreatePort(m_cacheComp, sig, m_cachePortDef, portIndex);
			}
			return true;
		}

		internal bool OpenPortList(CyPortTarget target, int maxIndex)
		{
			// A port list starts at maxIndex, except for a wide port whose width comes from a
			// generic, where the component's integer property named by WidthName sets it: a width
			// of 8 starts at 7. A missing or non-integer generic is reported and the list is
			// abandoned.
			m_cacheIndex = maxIndex;
			if ((!m_cachePortDef.IsFixedWidth) && m_cachePortDef.IsWide && (!m_cachePortDef.IsImplicitWidth))
			{
				NorleNo.Common.Db.DeviceDb.Arch.CyName name = Design.NameMgr.FindName(m_cachePortDef.WidthName);
				NorleNo.Common.Db.DeviceDb.Arch.CyProp prop = m_cacheComp.GetProp(name);
				if (prop == null || (!prop.IsType<int>()))
				{
					ddb.UnableToFindGeneric(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
					                        m_fileName,
					                        m_lineCount,
					                        (string)name);
					BumpErrorCount();
					return false;
				}
				m_cacheIndex = prop.GetAs<int>() - 1;
			}
			m_cacheDidOthers = false;
			return SendPortItem(target);
		}

		internal bool NextPortList(CyPortTarget target)
		{
			// Each further item moves one index down; going below 0 without OTHERS means more
			// signals than bits.
			m_cacheIndex--;
			if (!IsPortOthers(target) && (m_cacheIndex < 0))
			{
				NorleNo.Common.Db.DeviceDb.Arch.CyName name = Design.NameMgr.FindName(m_cachePortDef.Name);
				ddb.WidePortHasTooManySignals(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
				                              m_fileName,
				                              m_lineCount,
				                              (string)name);
				BumpErrorCount();
				return false;
			}
			return SendPortItem(target);
		}

		internal bool DonePortList()
		{
			// A complete list ends with the index at 0; with width 4 and only three items the
			// index stops at 1 and too few signals are reported.
			if (m_cacheIndex != 0)
			{
				NorleNo.Common.Db.DeviceDb.Arch.CyName name = Design.NameMgr.FindName(m_cachePortDef.Name);
				ddb.WidePortHasTooFewSignals(NorleNo.Common.Base.CyApp.GetCurrentApp().MessageManager,
				                             m_fileName,
				                             m_lineCount,
				                             (string)name);
				BumpErrorCount();
				return false;
			}
			return true;
		}

		private NorleNo.Common.Db.DeviceDb.Arch.CyName MapCompName(NorleNo.Common.Db.DeviceDb.Arch.CyName incoming)
		{
			// Maps tristate and flip-flop type names, with or without the cy_ prefix, to their cy_
			// forms: triout to cy_bufoe, dff and dsrff to cy_dsrffe, tff to cy_tsrff. Other names
			// gain a cy_ prefix unless they already have one, so "and2" becomes "cy_and2".
			NorleNo.Common.Db.DeviceDb.Arch.CyName outName = Design.NameMgr.FindNameLower(incoming);
			if ((outName == NameTriout)
			    || (outName == NameCyTriout))
			{
				outName = NameCyBufoe;
			}
			else if ((outName == NameDff)
                    || (outName == NameDsrff)
                    || (outName == NameCyDff)
                    || (outName == NameCyDsrff))
			{
				outName = NameCyDsrffe;
			}
			else if ((outName == NameTff)
					 || (outName == NameCyTff))
			{
				outName = NameCyTsrff;
			}
            else if (!incoming.Value.StartsWith("cy_"))
            {
                // The prefix test and the new name use the incoming name as written, not its
                // lowercased form.
                outName = FindName("cy_" + incoming.Value);
            }
			return outName;
		}
    }
}
