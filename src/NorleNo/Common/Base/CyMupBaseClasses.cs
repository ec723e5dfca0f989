/*
 * Holds shared base types: a safe handle that closes a native process handle, general delegate
 * shapes, the refresh ticket machinery, interfaces for help and symbol lookup, and flag enums.
 * Refresh tickets reach clients through a CyRfrProxyHelper, which owns a CyRfrScoreBoard holding,
 * for each event type, a client list and two ticket boards. GrabTickets files tickets on the main
 * board while the helper is idle, or on the side board while DeliverTickets is running.
 * DeliverTickets moves side tickets onto the main board before each event type is delivered. The
 * boards are arrays indexed by the integer value of a CyRfrMgrAction, so every event type used
 * must lie between 0 and the count of that enum's values minus one.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

using ActiproSoftware.UIStudio.Dock;


namespace NorleNo.Common.Base
{
////////////////////////////////////////////////////////////////
// CySafeProcessHandle supports Win32Object::GetModuleBaseName & GetModuleFileName

    public class CySafeProcessHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The base is told only whether this wrapper owns the handle, and the raw value is stored
        /// directly. The base class treats 0 and -1 as invalid, so such values are never released.
        /// </summary>
        public CySafeProcessHandle(IntPtr nativeHandle, bool ownsHandle) :
                base(ownsHandle) {
            this.handle = nativeHandle;
        }

        /// <summary>
        /// Called by the runtime when an owned, valid handle is disposed or finalized. The close
        /// result is returned as the success flag, and the CyErr detail is dropped.
        /// </summary>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle() {
            CyErr err;
            return CyWin32Object.CloseHandle(this.handle, out err);
        }
    }


////////////////////////////////////////////////////////////////

    // a Func examines something.
    public delegate TResult CyFunc<TResult>();
    /// <summary>
    /// The multi-argument forms pair with CyAction below: CyFunc returns a result, while CyAction
    /// returns nothing.
    /// </summary>
    public delegate TResult CyFunc<T1, T2, TResult>(T1 arg1, T2 arg2);
    public delegate TResult CyFunc<T1, T2, T3, TResult>(T1 arg1, T2 arg2, T3 arg3);
    public delegate TResult CyFunc<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg);

    // a CyAction effects a change
    public delegate void CyAction();
    public delegate void CyAction<T>(T arg);
    public delegate void CyAction<T1, T2>(T1 arg1, T2 arg2);
    public delegate void CyAction<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
    public delegate void CyAction<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

////////////////////////////////////////////////////////////////
// Property Descriptor
    public delegate void CyPropChangedEvent(CyPropDescriptor pd, Object newValue, Object oldValue);
////////////////////////////////////////////////////////////////

    public interface ICyRfrProxy : ICyRfrReceivingClient
    {
        CyRfrProxyHelper ProxyHelper
        {
            get;
        }
    }

    /// <summary>
    /// Routes refresh tickets to subscribed clients. m_isDelivering switches GrabTickets between
    /// the main board and the side board. m_sideBoardLock guards only the side board and the
    /// transfer from it, so tickets grabbed during delivery, for example from inside a client's
    /// ProcessTkt, wait there until the next transfer.
    /// </summary>
    public class CyRfrProxyHelper
    {
        private CyRfrScoreBoard m_scoreBoard;
        private bool m_isDelivering = false;
        private readonly object m_sideBoardLock = new object();

        public CyRfrProxyHelper()
        {
            m_scoreBoard = new CyRfrScoreBoard();
        }

        /// <summary>
        /// Subscribes the client at normal priority to each action in the list; actions it already
        /// has are skipped by the score board.
        /// </summary>
        public void AddClient(ICyRfrReceivingClient client, List<int> actions)
        {
            foreach (int action in actions)
            {
                m_scoreBoard.AddClient(action, client, false);
            }
        }

        /// <summary>
        /// Returns the event type indexes the client was removed from, in ascending order; a client
        /// with no subscriptions yields an empty list.
        /// </summary>
        public List<int> RemoveClient(ICyRfrReceivingClient client)
        {
            List<int> foundList = new List<int>();

            for (int i = 0; i < m_scoreBoard.EventTypes; i++)
            {
                if (m_scoreBoard.GetEventClients(i).Contains(client))
                {
                    foundList.Add(i);
                }
            }

            foreach (int foundItem in foundList)
            {
                m_scoreBoard.RemoveClient(foundItem, client);
            }

            return foundList;
        }

        public void AddClientAction(CyRfrMgrAction action, ICyRfrReceivingClient client)
        {
            int eventType = (int)action;
            m_scoreBoard.AddClient(eventType, client, false);
        }

        public void RemoveClientAction(CyRfrMgrAction action, ICyRfrReceivingClient client)
        {
            int eventType = (int)action;
            m_scoreBoard.RemoveClient(eventType, client);
        }

        /// <summary>
        /// Scans every event type's client list, comparing by reference, and returns true on the
        /// first match.
        /// </summary>
        public bool IsAnyActionLeftForClient(ICyRfrReceivingClient client)
        {
            for (int i = 0; i < m_scoreBoard.EventTypes; i++)
            {
                foreach (ICyRfrReceivingClient theClient in m_scoreBoard.GetEventClients(i))
                {
                    if (theClient == client)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// tickets must hold at least one entry, because tickets[0] decides the event type for the
        /// whole list. Nothing is stored when no client listens to that type, and during delivery
        /// nothing is stored when that type's side board has been closed through
        /// SetSideBoardControl.
        /// </summary>
        public void GrabTickets(List<ICyRfrTkt> tickets)
        {
            int eventType = (int)tickets[0].RfrAction;

            if (m_scoreBoard.GetEventClients(eventType).Count > 0)
            {
                if (!m_isDelivering)
                {
                    m_scoreBoard.AddToMain(eventType, tickets);
                }
                else
                {
                    if (m_scoreBoard.IsSideBoardOpen(eventType))
                    {
                        // add unprocessed tickets from the list to the  sideboard,
                        // they are moved to the mainboard while delivering

                        lock (m_sideBoardLock)
                        {
                            m_scoreBoard.AddToSide(eventType, tickets);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs until the main board is empty. Each inner pass walks the event types from 0. Before
        /// each type, the side board is moved onto the main board under the lock; then the type's
        /// tickets go to every client and the type's main list is cleared. If tickets reached the
        /// side board meanwhile, the walk restarts at 0. Example with three types: tickets of type
        /// 1 are delivered, and during that a client grabs a type 0 ticket. te goes back to 0, the
        /// ticket is transferred and delivered, types 1 and 2 find nothing, and the loop ends with
        /// both boards empty.
        /// </summary>
        public void DeliverTickets()
        {
            m_isDelivering = true;

            while (!m_scoreBoard.IsDeliverCompleted())
            {
                // now start delivering 
                int te = 0;

                while (te < m_scoreBoard.EventTypes)
                {
                    lock (m_sideBoardLock)
                    {
                        // remember to call this within this,
                        // otherwise there can be deadlocks as well.
                        m_scoreBoard.TransferToMain();
                    }

                    // deliver current event to all clients
                    if (m_scoreBoard.GetTickets(te).Count > 0)
                    {
                        // The client list is copied, so a client may subscribe or unsubscribe from
                        // within ProcessTkt without breaking the enumeration. Each client receives
                        // the board's own ticket list, which is the same for all clients of this
                        // type until CleanUpAfterDelivery clears it.
                        foreach (ICyRfrReceivingClient client in new List<ICyRfrReceivingClient>(m_scoreBoard.GetEventClients(te)))
                        {
                            try
                            {
                                client.ProcessTkt(m_scoreBoard.GetTickets(te));
                            }
                            catch (ThreadAbortException)
                            {
                            }
                            catch (Exception e)
                            {
                                // A failing client is reported to the current application's
                                // message manager, and the remaining clients still run; te is
                                // turned into the action name for the message.
                                CyApp curApp = CyApp.GetCurrentApp();

                                // don't throw any exceptions for now
                                curApp.MessageManager.WriteLine(string.Format("{0} fails to perform refresh \'{1}\' due to error \'{2}\'.",
                                                    client, Enum.GetName(typeof(CyRfrMgrAction), te), e.Message));

                            }
                        }
                        // reset
                        m_scoreBoard.CleanUpAfterDelivery(te);
                    }

                    // fall to the bottom of the queue and restart if there
                    // is a last minute entry. Otherwise go to the next
                    if (m_scoreBoard.IsMoreTicketsComeIn())
                        te = 0;
                    else
                        te++;

                }
            }

            m_isDelivering = false;
        }
    }

    // CyRfrScoreBoard Class
    public class CyRfrScoreBoard
    {
        /// <summary>
        /// Each array has one entry per event type: the subscribed clients, the tickets ready to
        /// deliver, and the tickets that arrived during delivery.
        /// </summary>
        private List<ICyRfrReceivingClient>[] m_clientBoard;
        private List<ICyRfrTkt>[] m_mainTicketBoard;
        private List<ICyRfrTkt>[] m_sideTicketBoard;
        /// <summary>
        /// A true entry closes that event type's side board, so GrabTickets drops that type's
        /// tickets during delivery; every entry starts false, meaning open.
        /// </summary>
        private CyDictionary<int, bool> m_sideTicketBoardCtrl;

        /// <summary>
        /// This counts the enum's values, not its largest value, so indexing by a cast action holds
        /// only while the values run from 0 to n-1.
        /// </summary>
        private int m_eventTypes = Enum.GetValues(typeof(CyRfrMgrAction)).Length;

        public int EventTypes
        {
            get { return m_eventTypes; }
        }

        public CyRfrScoreBoard()
        {
            m_clientBoard = new List<ICyRfrReceivingClient>[m_eventTypes];
            m_mainTicketBoard = new List<ICyRfrTkt>[m_eventTypes];
            m_sideTicketBoard = new List<ICyRfrTkt>[m_eventTypes];

            m_sideTicketBoardCtrl = new CyDictionary<int, bool>();

            for (int i = 0; i < m_eventTypes; i++)
            {
                // initialize the  array entry
                List<ICyRfrReceivingClient> clientlist = new List<ICyRfrReceivingClient>();
                m_clientBoard[i] = clientlist;

                // initialize the  array entry
                List<ICyRfrTkt> maintktslist = new List<ICyRfrTkt>();
                m_mainTicketBoard[i] = maintktslist;

                // initialize the  array entry
                List<ICyRfrTkt> sidetktslist = new List<ICyRfrTkt>();
                m_sideTicketBoard[i] = sidetktslist;

                m_sideTicketBoardCtrl.Add(i, false);
            }
        }

        public void AddToMain(int eventType, ICyRfrTkt ticket)
        {
            m_mainTicketBoard[eventType].Add(ticket);
        }

        public void AddToMain(int eventType, List<ICyRfrTkt> tickets)
        {
            m_mainTicketBoard[eventType].AddRange(tickets);
        }

        public void AddToSide(int eventType, ICyRfrTkt ticket)
        {
            m_sideTicketBoard[eventType].Add(ticket);
        }

        public void AddToSide(int eventType, List<ICyRfrTkt> tickets)
        {
            m_sideTicketBoard[eventType].AddRange(tickets);
        }

        /// <summary>
        /// A client already in the list is ignored, so duplicates never form. High priority puts
        /// the client first, so DeliverTickets calls it before the clients subscribed earlier.
        /// </summary>
        public void AddClient(int eventType, ICyRfrReceivingClient client, bool isHighPriority)
        {
            if (!m_clientBoard[eventType].Contains(client))
            {
                if (isHighPriority)
                {
                    // add it to the head of the list
                    m_clientBoard[eventType].Insert(0, client);
                }
                else
                {
                    // add to the tail of the list
                    m_clientBoard[eventType].Add(client);
                }
            }
        }

        public void RemoveClient(int eventType, ICyRfrReceivingClient client)
        {
            m_clientBoard[eventType].Remove(client);
        }

        public void RemoveClient(ICyRfrReceivingClient client)
        {
            for (int i = 0; i < m_eventTypes; i++)
            {
                if (m_clientBoard[i].Contains(client))
                {
                    m_clientBoard[i].Remove(client);
                }
            }
        }

        public void ClearClients()
        {
            for (int i = 0; i < m_eventTypes; i++)
            {
                m_clientBoard[i].Clear();
            }
        }

        // return a list of eventTypes that this client has subscribed
        public List<int> SwapClients(ICyRfrReceivingClient orig, ICyRfrReceivingClient replace)
        {
            // Types are gathered before any change. The replacement is appended at the tail, so it
            // does not take orig's place in the delivery order; if it was already subscribed to a
            // type, it stays where it was.
            List<int> swapedTypeList = new List<int>();

            // exchange the respective entrust as found on the board
            for (int i = 0; i < m_eventTypes; i++)
            {
                if (m_clientBoard[i].Contains(orig))
                {
                    swapedTypeList.Add(i);
                }
            }

            foreach (int eventType in swapedTypeList)
            {
                AddClient(eventType, replace, false);
                RemoveClient(eventType, orig);
            }

            return swapedTypeList;
        }

        public void ClearSideBoardControl()
        {
            for (int i = 0; i < m_eventTypes; i++)
            {
                m_sideTicketBoardCtrl[i] = false;
            }
        }

        public void SetSideBoardControl(int eventType, bool value)
        {
            m_sideTicketBoardCtrl[eventType] = value;
        }

        /// <summary>
        /// Appends each side list to its main list and then empties it, so the new tickets follow
        /// the ones already waiting, in arrival order.
        /// </summary>
        public void TransferToMain()
        {
            // add unprocessed tickets from the other list to 
            // ready to deliver list, and clear it off at other place

            for (int i = 0; i < m_eventTypes; i++)
            {
                if (m_sideTicketBoard[i].Count > 0)
                {
                    // add unprocessed tickets from the list to the ready list
                    m_mainTicketBoard[i].AddRange(m_sideTicketBoard[i]);
                    // clear off unprocessed tickets
                    m_sideTicketBoard[i].Clear();
                }
            }
        }

        public void CleanUpAfterDelivery(int eventType)
        {
            m_mainTicketBoard[eventType].Clear();
        }

        public List<ICyRfrReceivingClient> GetEventClients(int eventType)
        {
            return m_clientBoard[eventType];
        }

        public List<ICyRfrTkt> GetTickets(int eventType)
        {
            return m_mainTicketBoard[eventType];
        }

		public bool IsClientAdded(ICyRfrReceivingClient client)
		{
			for (int i = 0; i < m_eventTypes; i++)
			{
				if (m_clientBoard[i].Contains(client))
				{
					return true;
				}
			}

			return false ;
		}

        /// <summary>
        /// This is the inverse of the control flag: false in m_sideTicketBoardCtrl means open.
        /// </summary>
        public bool IsSideBoardOpen(int eventType)
        {
            return !m_sideTicketBoardCtrl[eventType];
        }

        /// <summary>
        /// Checks only the main board; tickets on the side board are picked up by the next
        /// TransferToMain.
        /// </summary>
        public bool IsDeliverCompleted()
        {
            return IsThisBoardEmpty(m_mainTicketBoard);
        }

        public bool IsMoreTicketsComeIn()
        {
            return !IsThisBoardEmpty(m_sideTicketBoard);
        }

        /// <summary>
        /// The board counts as empty only when every event type's list has zero tickets.
        /// </summary>
        private bool IsThisBoardEmpty(List<ICyRfrTkt>[] board)
        {
            for (int i = 0; i < m_eventTypes; i++)
            {
                if (board[i].Count > 0)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public enum CyHelpServiceType
    {
        MSHELP_HELP_SERVICE
    }

    public interface ICyHelpService
    {
        /// <summary>
        /// Show help for the topic
        /// </summary>
        /// <param name="control">Optionally use to set where the dynamic help popup should be
        /// placed relative to.</param>
        /// <param name="filePath">Optionally used to set the filename of the collection to
        /// be opened.</param>
        /// <param name="topic">Topic to go to</param>
        /// <returns>true if help found, else false</returns>
        bool ShowHelp(Control control, string filePath, string topic);

        /// <summary>
        /// Get type of service being used.
        /// </summary>
        /// <returns>type of service</returns>
        CyHelpServiceType GetServiceType();
    }


////////////////////////////////////////////////////////////////////////
// Customizer specific symbol browsing interfaces and classes

    public enum CyCtagInfoKind
    {
        Unknown, Macro, Function, TypeDef, Struct, Variable, Member
    }

    public interface ICyCtagInfo
    {
        string Tag
        {
            get;
        }
        string File
        {
            get;
        }
        string ExCmd
        {
            get;
        }
        CyCtagInfoKind Kind
        {
            get;
        }
        int Line
        {
            get;
        }
        string Language
        {
            get;
        }
        string Typeref
        {
            get;
        }
        string Signature
        {
            get;
        }
        string Struct
        {
            get;
        }
        string Access
        {
            get;
        }

        // create an intellisense item from the given ctag info
        ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem CreateMemberListItem();

        // get tool tip string
        string GetToolTip();
    }



    [Guid("AB4980B3-FF1B-412f-8151-50BB01794C4E")]
    public class CyShortestUniqueIdentifierMap
    {
        public CyErr Initialize(IEnumerable<string> fullNames, Char[] delimiters, Char[] remove)
        {
            return CyErr.Ok;
        }

        public string LookupShortName(string fullName)
        {
            return fullName;
        }
    }

    public delegate CyVisitResponse CyVisitor<T1, T2>(T1 t1, T2 t2);
    
////////////////////////////////////////////////////////////////
// Dictionary attribute check delegate
    public delegate bool CyDictAttributeChecker(Type t);
//
////////////////////////////////////////////////////////////////

    [Flags()]
    public enum CyTestType : ulong 
    {
        /// <summary>
        /// These are flags. ShortTests is no bit at all, so it is what remains when no other flag
        /// is set; LongTests | GraphicalTests is 1 + 16 = 17.
        /// </summary>
        ShortTests = 0,						// No bits
        LongTests = (ulong)1 << 0,
        HarnessNegativeTests = (ulong)1 << 1,
        DebuggerLongTests = (ulong)1 << 2,
        DataToolManualTests = (ulong)1 << 3,
        GraphicalTests = (ulong)1 << 4,
    }
    
    [Flags()]
    public enum CySsModelRefreshReason
    {
        /// <summary>
        /// Reasons combine by OR; NO_ACTION_REQUIRED is 0, the value when there are no reasons.
        /// </summary>
        NO_ACTION_REQUIRED         = 0,
        BGE_UPDATE                 = 1 << 0,
        POSSIBLE_SYMBOL_CHANGE     = 1 << 1,
        DESIGN_TYPE_CACHE_CHANGE   = 1 << 2,
        DWR_CHANGE                 = 1 << 3,
        DEVICE_CHANGE              = 1 << 4,
		CUSTOMIZER_CHANGED         = 1 << 5,
    }

    [Flags()]
    public enum CyStsMsgNoticeReason
    {
        GDE =      1 << 0,
        Build =       1 << 1,
        BGE =         1 << 2,
        DWR =         1 << 3,
        Flow =        1 << 4,
        AutoDevSel =  1 << 5,
        BGE_MGMT  =   1 << 6,
        /// <summary>
        /// All is 1+2+4+8+16+32 = 63, which leaves out BGE_MGMT (64).
        /// </summary>
        All   =       GDE | Build | BGE | DWR | Flow | AutoDevSel
    }
}
