using System;
using log4net;

namespace Melvator.AuthLite.Logging
{
    /// <summary>
    /// The connection a thread is serving, for log lines: log4net layouts can use
    /// %property{ConnectionId} once <see cref="Init"/> has run.
    /// </summary>
    public static class LogContext
    {
        [ThreadStatic]
        private static Guid connectionId;

        /// <summary>
        /// Registers the ConnectionId log property. Call once at start, before logging.
        /// </summary>
        public static void Init()
        {
            GlobalContext.Properties["ConnectionId"] = new ConnectionIdProperty();
        }

        /// <summary>
        /// The connection this thread serves; <see cref="Guid.Empty"/> outside any connection.
        /// </summary>
        public static Guid ConnectionId
        {
            get { return connectionId; }
        }

        public static void EnterConnection(Guid id)
        {
            connectionId = id;
        }

        public static void ExitConnection()
        {
            connectionId = Guid.Empty;
        }

        /// <summary>
        /// log4net formats property values with ToString when it writes a line, so this
        /// gives the connection of the thread that logs.
        /// </summary>
        private class ConnectionIdProperty
        {
            public override string ToString()
            {
                return connectionId == Guid.Empty ? "" : connectionId.ToString();
            }
        }
    }
}
