using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Novell.Directory.Ldap;

namespace Melvator.Util
{
    /// <summary>
    /// Closes the LDAP connections of Mono's directory classes (Novell.Directory.Ldap) without
    /// ending the process. Novell's Disconnect closes the socket under the connection's reader
    /// thread and then aborts that thread, which races the thread's own end: a
    /// NullReferenceException in Connection.shutdown, a segmentation fault or a hang. Shutting
    /// the socket down lets the reader see the end of the stream and close the connection
    /// itself; a later Disconnect or Dispose then finds nothing left to close.
    /// </summary>
    public static class LdapConnectionUtil
    {
        private const BindingFlags NonPublicInstance = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Closes the connection of an LdapConnection, or the one a DirectoryEntry or
        /// DirectorySearcher holds; anything else (Windows' directory classes) is left alone.
        /// </summary>
        public static void Close(object owner)
        {
            LdapConnection connection = owner as LdapConnection ?? Field(owner, "_conn") as LdapConnection;
            if (connection == null || !connection.Connected)
                return;
            TcpClient socket = Field(Field(connection, "conn"), "socket") as TcpClient;
            try
            {
                socket.Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
                return;
            }
            for (int i = 0; i < 5000 && connection.Connected; i++)
                Thread.Sleep(1);
        }

        private static object Field(object o, string name)
        {
            for (Type type = o == null ? null : o.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, NonPublicInstance);
                if (field != null)
                    return field.GetValue(o);
            }
            return null;
        }
    }
}
