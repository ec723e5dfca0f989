/*
 * Collects refresh tickets raised through the RaiseEvent overloads, groups them by action and
 * hands each batch to the clients registered for that action. QueueTicket stores a ticket under
 * the shared lock and passes DeliverTickets to the suspend/resume helper. DeliverTickets moves
 * itself onto the application thread, swaps out the pending batch and calls ProcessTkt on a copy
 * of each action's client list. Registration, proxy insertion and per-action suppression all edit
 * the same lock-guarded collections. The static and instance helpers let clients decide from a
 * batch whether a project, component or reason needs a refresh. The nested CyHandShake counts
 * suspend and resume requests per agent and tracks a server thread's state.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{

    /// <summary>
    /// This is responsible for processing the Ticket requests raised by the external
    /// publishers and deliver them to clients.
    /// The Ticket publishers can ask suspend/resume global refreshing.
    /// </summary>
    public class CyRfrMgr
    {
        /// <summary>
        /// Each list keeps delivery order, and index 0 is called first. The constructor creates one
        /// list for every defined action, so the indexers below always find an entry.
        /// </summary>
        private Dictionary<CyRfrMgrAction, List<ICyRfrReceivingClient>> m_clients = new Dictionary<CyRfrMgrAction, List<ICyRfrReceivingClient>>();
        
        // Contains tickets during "no-suspend" state
        private Dictionary<CyRfrMgrAction, List<ICyRfrTkt>> m_pendingTickets = new Dictionary<CyRfrMgrAction, List<ICyRfrTkt>>();
        /// <summary>
        /// Holds actions whose new tickets are dropped rather than queued. The set is emptied at
        /// the end of each DeliverTickets run, so a suppression lasts only until the next delivery
        /// finishes.
        /// </summary>
        private ISet<CyRfrMgrAction> m_supressedActions = new HashSet<CyRfrMgrAction>();
        private readonly Object m_lock = new Object();
        /// <summary>
        /// Shared by QueueTicket, DeliverTickets and SuspendDistributeTkts. DeliverTickets holds a
        /// suspension of its own while it delivers.
        /// </summary>
        private readonly CySuspendResumeMethod m_suspend = new CySuspendResumeMethod();

        /// <summary>
        /// Exposed for suspend/resume negotiation with a server thread; nothing else in this class
        /// reads it.
        /// </summary>
        public readonly CyHandShake HandShake = new CyHandShake();

        public CyRfrMgr()
        {
            foreach (CyRfrMgrAction action in Enum.GetValues(typeof(CyRfrMgrAction)))
            {
                m_clients[action] = new List<ICyRfrReceivingClient>();
            }
        }


        private void QueueTicket(CyRfrMgrAction action, ICyRfrTkt ticket)
        {
            // The suppression check and the add take the lock separately, so an
            // IgnoreIncomingTickets call that lands between them does not stop this ticket.
            bool suppressed;
            lock (m_lock)
            {
                suppressed = m_supressedActions.Contains(action);
            }

            // A suppressed ticket is discarded outright, not held back, and nothing replays it
            // later.
            if (!suppressed)
            {
                lock (m_lock)
                {
                    List<ICyRfrTkt> tickets;
                    // Lists are created lazily because DeliverTickets replaces the whole
                    // dictionary with an empty one on each run.
                    if (!m_pendingTickets.TryGetValue(action, out tickets))
                    {
                        m_pendingTickets[action] = tickets = new List<ICyRfrTkt>();
                    }
                    tickets.Add(ticket);
                }

                // Called after the lock is released, once per queued ticket. Because
                // DeliverTickets drains everything pending, one run may carry tickets from several
                // calls, and a later run may find nothing to send.
                m_suspend.CallOrDeferMethod(DeliverTickets);
            }
        }

        private void DeliverTickets()
        {
  
            CyApp currApp = CyApp.GetCurrentApp();
            // When the current application reports InvokeRequired, the method re-posts itself with
            // BeginInvoke and returns at once, so the body below runs only on a call where
            // InvokeRequired is false.
            if (currApp.InvokeRequired)
            {
                currApp.BeginInvoke(new Action(DeliverTickets));
                return;
            }  
        
            // The suspension is disposed when the using block ends, even if a client throws.
            // Tickets raised by clients during delivery go through CallOrDeferMethod while this
            // suspension is still held.
            using (IDisposable suspender = m_suspend.Suspend( "RfrMgr.DeliverTickets"))
            {
                Dictionary<CyRfrMgrAction, List<ICyRfrTkt>> tickets;
                lock (m_lock)
                {
                    // Swapping the dictionary instead of clearing it lets the loop walk the old
                    // batch without the lock, while new tickets go into the fresh one.
                    tickets = m_pendingTickets;
                    m_pendingTickets = new Dictionary<CyRfrMgrAction, List<ICyRfrTkt>>();
                }

                foreach (KeyValuePair<CyRfrMgrAction, List<ICyRfrTkt>> pair in tickets)
                {
                    CyRfrMgrAction action = pair.Key;
                    // Every client in the loop below receives this same list object.
                    List<ICyRfrTkt> actionTickets = new List<ICyRfrTkt>(pair.Value);

                    List<ICyRfrReceivingClient> receivingClients;
                    lock (m_lock)
                    {
                        // The constructor's entries make this lookup succeed for defined actions.
                        // The copy lets a client register or unregister from inside ProcessTkt
                        // without disturbing this loop.
                        m_clients.TryGetValue(action, out receivingClients);
                        receivingClients = new List<ICyRfrReceivingClient>(receivingClients);
                    }

                    // Clients run in list order, so high-priority registrants see the batch first.
                    // An exception from one client leaves the rest of the batch undelivered, and
                    // those tickets are already out of the queue.
                    foreach (ICyRfrReceivingClient client in receivingClients)
                    {
                        client.ProcessTkt(actionTickets);
                    }
                }

                lock (m_lock)
                {
                    // Clearing here ends every suppression set by IgnoreIncomingTickets, including
                    // those for actions that had no tickets in this batch.
                    m_supressedActions.Clear();
                }
            }
        } 

        /// <summary>
        /// This method creates an instance of CyRfrMgrPrjTkt for every
        /// call.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="project"></param>
        public void RaiseEvent(CyRfrMgrAction action, ICyProjectMarker project)
        {
            // Project tickets carry an empty component name, so RefreshRequired matches them on
            // the project alone.
            CyRfrMgrPrjTkt ticket = new CyRfrMgrPrjTkt(project, action, CySsModelRefreshReasons.NONE);
            QueueTicket(action, ticket);
        }

        /// <summary>
        /// This method creates an instance of CyRfrMgrPrjTkt for every
        /// call.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="project"></param>
        /// <param name="reason"></param>
        public void RaiseEvent(CyRfrMgrAction action, ICyProjectMarker project, CySsModelRefreshReasons reason)
        {
            // The reason is stored as given; ContainsReason later tests it bitwise.
            CyRfrMgrPrjTkt ticket = new CyRfrMgrPrjTkt(project, action, reason);
            QueueTicket(action, ticket);
        }

        /// <summary>
        /// This method creates an instance of CyRfrMgrSubTkt for every
        /// call.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="project"></param>
        /// <param name="blockName"></param>
        /// <param name="blkFileName"></param>
        /// <param name="isActive"></param>
        public void RaiseEvent(CyRfrMgrAction action, ICyProjectMarker project, string blockName, string blkFileName, bool isActive)
        {
            // The ticket constructor takes the action first. blockName becomes the ticket's
            // ComponentName and blkFileName its CanonicalFileName.
            CyRfrMgrSubTkt ticket = new CyRfrMgrSubTkt(action,
                                                       project,
                                                       blockName,
                                                       blkFileName,
                                                       isActive);
            QueueTicket(action, ticket);
        }

        public void RegisterAsReceivingClient(CyRfrMgrAction action, ICyRfrReceivingClient client)
        {
            RegisterAsReceivingClient(action, client, false);
        }

        public void RegisterAsReceivingClient(CyRfrMgrAction action, ICyRfrReceivingClient client, bool isHighPriority)
        {
            lock (m_lock)
            {
                // Each high-priority registration goes to the front, so the most recent one is
                // called first. Nothing stops the same client being added twice, and it would then
                // receive each batch twice.
                if( isHighPriority )
                    m_clients[action].Insert(0, client);
                else
                m_clients[action].Add(client);
            }
        }

        public void UnRegisterAsReceivingClient(CyRfrMgrAction action, ICyRfrReceivingClient client)
        {
            lock (m_lock)
            {
            // List.Remove takes out only the first occurrence, so a client registered twice stays
            // registered once.
            m_clients[action].Remove(client);
            }
        }

        /// <summary>
        /// Puts proxy between this manager and client: the actions client is registered for are
        /// registered for proxy instead, and proxy's helper hands their tickets on to client.
        /// </summary>
        public void InsertProxy(ICyRfrProxy proxy, ICyRfrReceivingClient client)
        {
            List<int> actions = new List<int>();
            lock (m_lock)
            {
                foreach (KeyValuePair<CyRfrMgrAction, List<ICyRfrReceivingClient>> pair in m_clients)
                {
                    // Only the first occurrence is removed per action. The proxy is appended at
                    // the end rather than taking the client's place, so a high-priority client's
                    // front position does not carry over.
                    if (pair.Value.Remove(client))
                    {
                        actions.Add((int)pair.Key);
                        if (!pair.Value.Contains(proxy))
                        {
                            pair.Value.Add(proxy);
                        }
                    }
                }
            }
            // Runs outside the lock, and also when the client was found under no action; the list
            // is then empty.
            proxy.ProxyHelper.AddClient(client, actions);
        }

        public void UnRegisterAllActions(ICyRfrReceivingClient client)
        {
            lock (m_lock)
            {
                foreach (List<ICyRfrReceivingClient> subscribers in m_clients.Values)
                {
                    // Removes one occurrence per action, as UnRegisterAsReceivingClient does.
                    subscribers.Remove(client);
                }
            }
        }

        public void UnRegisterAllClients()
        {
            lock (m_lock)
            {
                foreach (List<ICyRfrReceivingClient> subscribers in m_clients.Values)
                {
                    subscribers.Clear();
                }
            }
        }

        /// <summary>
        /// Affects only tickets raised after this call and before the next DeliverTickets run
        /// finishes. Tickets already pending for the action are still delivered.
        /// </summary>
        public void IgnoreIncomingTickets(CyRfrMgrAction action)
        {
            lock (m_lock)
            {
                m_supressedActions.Add(action);
            }
        }
        
        public IDisposable SuspendDistributeTkts( String src)
        {
            // Disposing the returned object ends this suspension. The label gets the prefix
            // "RfrMgr: ".
            return m_suspend.Suspend("RfrMgr: " + src);
        }

        public Boolean IsSuspended
        {
            get { return m_suspend.IsSuspended; }
        }

        /// <summary>
        /// Returns true on the first matching ticket, and an empty list gives false. Projects are
        /// compared by reference, since == on an interface type is reference equality. Example: a
        /// sub ticket for project P, component A, matches (P, A) and (P, empty), but not (P, B).
        /// </summary>
        public Boolean RefreshRequired(List<ICyRfrTkt> tkts, ICyProjectMarker project, String componentName)
        {
            foreach (ICyRfrTkt tkt in tkts)
            {
                // tickets associated with no project and component must always be refreshed
                if (tkt.Project == null)
                {
                    // A null-project ticket decides the result at once, whatever project or
                    // component was asked about.
                    return true;
                }

                // if the component name was not specified in the parameter,
                // the project alone is enough
                // if the component name was not specified in the ticket,
                // the project alone is enough
                if (String.IsNullOrEmpty(componentName) ||
                    String.IsNullOrEmpty(tkt.ComponentName))
                {
                    if (tkt.Project == project)
                    {
                        return true;
                    }
                }
                // if the component name was specified both in the tkt and the parameter,
                // evaluate both to make the decision
                else
                {
                    if (tkt.Project == project && tkt.ComponentName == componentName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matching uses List.Contains, so Equals on the project markers. Unlike the overload
        /// above, a null-project ticket matches only if the list holds null.
        /// </summary>
        public Boolean RefreshRequired(List<ICyRfrTkt> tkts, List<ICyProjectMarker> projects)
        {
            foreach (ICyRfrTkt tkt in tkts)
            {
                if (projects.Contains(tkt.Project))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sub tickets are skipped because GetAsPrjTkt returns null for them. The ticket's Reason
        /// must have every bit of reason set: with Reason A|B, asking for A matches but asking for
        /// A|C does not. A reason with no bits set matches any project ticket.
        /// </summary>
        public static Boolean ContainsReason(IEnumerable<ICyRfrTkt> prjTickets, CySsModelRefreshReasons reason)
        {
            foreach (ICyRfrTkt tkt in prjTickets)
            {
                CyRfrMgrPrjTkt prjTkt = CyRfrMgrPrjTkt.GetAsPrjTkt(tkt);
                if (prjTkt != null && (prjTkt.Reason & reason) == reason)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This is an iterator, so filtering runs lazily each time the result is enumerated. It
        /// yields the project tickets that ContainsReason would accept.
        /// </summary>
        public static IEnumerable<ICyRfrTkt> GetAllThatContainsReason(IEnumerable<ICyRfrTkt> prjTickets, CySsModelRefreshReasons reason)
        {
            foreach (ICyRfrTkt tkt in prjTickets)
            {
                CyRfrMgrPrjTkt ticket = CyRfrMgrPrjTkt.GetAsPrjTkt(tkt);
                if (ticket != null && (ticket.Reason & reason) == reason)
                {
                    yield return ticket;
                }
            }
        }

        /// <summary>
        /// Without explicit values the three main states are 0, 1 and 2, and each alias shares its
        /// target's value. So Busy == ACTIVE is true, and the names cannot be told apart at
        /// runtime.
        /// </summary>
        public enum CyServerState
        {
            ACTIVE,
            QUIET,
            WAITING,
            // Other names in use: the server thread working, idle, or waiting for the UI thread.
            Busy = ACTIVE,
            ServerWorking = ACTIVE,
            Idle = QUIET,
            WaitingOnForeground = WAITING,
            ApiWorking = WAITING,
        }

        public class CyHandShake
        {
            private readonly Object m_lock = new Object();
            private RequestTable m_requestTable;
            private CyServerState m_serverState;

            public CyHandShake()
            {
                m_requestTable = new RequestTable();
                // A new handshake starts QUIET, so WaitUntilSuspendRequestProcessed returns at
                // once until the server thread sets another state.
                m_serverState = CyServerState.QUIET;
            }

            public void RequestSuspend( Object agent)
            {
                lock (m_lock)
                {
                    // Counts are kept per agent object. Each RequestResume is expected to follow a
                    // matching RequestSuspend from the same agent.
                    ProcessRequest(agent, RequestAction.SUSPEND);
                }
            }

            public void RequestResume( Object agent)
            {
                lock (m_lock)
                {
                    ProcessRequest( agent, RequestAction.RESUME);
                }
            }

            /// <summary>
            /// Waits while the server is active, up to 60 seconds,
            /// keeping the message loop running meanwhile.
            /// </summary>
            /// <returns> true, if the server left the active state in time </returns>
            public Boolean WaitUntilSuspendRequestProcessed()
            {
                // Return immediately if server state is not ACTIVE, otherwise
                // wait until server state is no longer ACTIVE
                if (ServerState != CyServerState.ACTIVE)
                {
                    return true;
                }
                else
                {
                    int i = 0;
                    // Each pass pumps the Windows Forms message queue before sleeping, so the
                    // calling thread keeps handling messages while it waits. 400 passes of 150 ms
                    // make the 60 s budget, not counting time spent in DoEvents.
                    while (ServerState == CyServerState.ACTIVE && i < 400)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(150);
                        i++;
                    }

                    // max time avail is 400*150 = 60 seconds
                    if (i < 400)
                    {
                        // The outcome is judged by the counter: a state change first seen after
                        // the 400th sleep still returns false.
                        return true;
                    }
                    else
                    {
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        return false;
                    }   
                }
                
            }

            public CyServerState ServerState
            {
                get
                {
                    lock (m_lock)
                    {
                        return m_serverState;
                    }
                }

                // Writes count only from ServerThread. Sets from any other thread, or made before
                // ServerThread is assigned, are ignored without error.
                set
                {
                    lock (m_lock)
                    {
                        // Currently, only the server thread can modify this
                        if( ServerThread == System.Threading.Thread.CurrentThread)
                        {
                            m_serverState = value;
                        }
                    }
                }
            }

            public Boolean IsSuspendRequired()
            {
                lock (m_lock)
                {
                    // True while any agent has a suspend request not yet matched by a resume.
                    return m_requestTable.TotalSuspendCount > 0;
                }
            }

            /// <summary>
            /// Must be set to the server thread before any ServerState write takes effect.
            /// </summary>
            public System.Threading.Thread ServerThread
            {
                get;
                set;
            }
            #region Inner classes

            private void ProcessRequest(Object agent, RequestAction action)
            {
                if (action == RequestAction.SUSPEND)
                {
                    m_requestTable.AddSuspendRequest(agent);
                }
                else if (action == RequestAction.RESUME)
                {
                    m_requestTable.AddResumeRequest(agent);
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            private Boolean IsServerStateChangeValid(CyServerState oldState, CyServerState newState)
            {
                if (oldState == CyServerState.QUIET)
                {
                    return newState == CyServerState.ACTIVE;
                }
                else if (oldState == CyServerState.WAITING)
                {
                    return newState == CyServerState.ACTIVE || newState == CyServerState.QUIET;
                }
                else
                {
                    return oldState == CyServerState.ACTIVE && (newState == CyServerState.QUIET || newState == CyServerState.WAITING);
                }
            }   

            private class RequestTable
            {
                /// <summary>
                /// Holds a count per agent. An agent's entry is removed when its count returns to
                /// zero, so the dictionary holds only agents with outstanding suspends.
                /// </summary>
                private CyDictionary<Object, Int32> m_suspendCounts;
                /// <summary>
                /// Always the sum of the per-agent counts. Example: agent X suspends twice and Y
                /// once, giving 3; one resume from X leaves X at 1 and the total at 2.
                /// </summary>
                private Int32 m_totalSuspendCount;

                public RequestTable()
                {
                    m_suspendCounts = new CyDictionary<Object, Int32>();
                    m_totalSuspendCount = 0;
                }

                internal void AddSuspendRequest(Object agent)
                {
                    if (m_suspendCounts.ContainsKey(agent))
                    {
                        m_suspendCounts[agent] = m_suspendCounts[agent] + 1;
                    }
                    else
                    {
                        m_suspendCounts.Add(agent, 1);
                    }
                    // The callers in CyHandShake already hold its lock around this update.
                    System.Threading.Interlocked.Increment(ref m_totalSuspendCount);
                }

                internal void AddResumeRequest(Object agent)
                {
                    // A count of 1 means this resume balances the agent's last suspend, so the
                    // entry is dropped instead of being kept at zero.
                    if (m_suspendCounts[agent] == 1)
                    {
                        m_suspendCounts.Remove(agent);
                    }
                    else
                    {
                        m_suspendCounts[agent] = m_suspendCounts[agent] - 1;
                    }
                    System.Threading.Interlocked.Decrement(ref m_totalSuspendCount);
                }

                public Int32 TotalSuspendCount
                {
                    get { return m_totalSuspendCount; }
                }

            }

            
            private enum RequestAction
            {
                SUSPEND,
                RESUME,
            }

            #endregion
        }

    }
}
