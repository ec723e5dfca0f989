using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;


namespace NorleNo.JalneMex
{
    /// <summary>
    /// Base class for marshal-by-reference objects that need to change the lifetime
    /// lease's default values.
    /// </summary>
    /// <remarks>
    /// Automation plugins are expected to be marshal-by-ref objects and need to have their
    /// lifetime leases modified so that the remoting subsystem knows how long to
    /// wait before disconnecting the remote objects. The default lifetime in .NET remoting
    /// lease requires the plug-in object be accessed every 5 minutes. Certain operations
    /// might take more than 5 minutes and this would result in the remote object connection
    /// being dropped.
    /// 
    /// This class is derived from MBRO class and changes the default settings and is used
    /// as a base-class for simple marshal-by-ref objects that do not require any other specific
    /// functionality.
    /// </remarks>
    public class CyAutoMarshalByRefObject : MarshalByRefObject
    {
        /// <summary>
        /// Overriden base-class method to change the defaults lifetime.
        /// </summary>
        /// <returns>ILease object on which the default values are changed.</returns>
        public override object InitializeLifetimeService()
        {
            // The base lease is only writable while still in the Initial state; once activated,
            // setting its times throws, so the new values are applied only on the first call.
            ILease lease = (ILease)base.InitializeLifetimeService();

            if (lease.CurrentState == LeaseState.Initial)
            {
                // Forty-five minutes of idle time before the lease expires, and each remote call
                // renews it to at least 45 minutes, so long operations keep the connection alive.
                lease.InitialLeaseTime = TimeSpan.FromMinutes(45);
                lease.SponsorshipTimeout = TimeSpan.FromMinutes(45);
                lease.RenewOnCallTime = TimeSpan.FromMinutes(45);

            }
            return lease;
        }
    }
}
