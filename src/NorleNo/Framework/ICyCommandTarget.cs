using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// An object that handles framework commands (see WellaTo.RegisterCommandHandler).
    /// </summary>
    public interface ICyCommandTarget
    {
        /// <summary>Runs the handler registered for the clicked command.</summary>
        void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e);

        /// <summary>Whether the command is currently enabled for this target.</summary>
        bool IsValid(CyCommandID commandId);
    }

    /// <summary>
    /// One registration of a command handler with the framework.
    /// </summary>
    public class CyCommandHandlerData
    {
        public ICyCommandTarget Target { get; private set; }
        public EventHandler<CyCommandClickedEventArgs> Handler { get; private set; }
        /// <summary>The handler only counts when its target has the focus.</summary>
        public bool WhenHasFocus { get; private set; }
        /// <summary>The handler only runs when no ordinary handler is registered.</summary>
        public bool WhenOnlyHandler { get; private set; }
        public object CommandData { get; private set; }
        /// <summary>Whether the target found the command valid on the last validity pass.</summary>
        public bool IsCurrentlyValid { get; set; }

        public CyCommandHandlerData(ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler,
            bool whenHasFocus, bool whenOnlyHandler, object commandData)
        {
            Target = target;
            Handler = handler;
            WhenHasFocus = whenHasFocus;
            WhenOnlyHandler = whenOnlyHandler;
            CommandData = commandData;
        }
    }
}
