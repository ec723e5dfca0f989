using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Security.Permissions;

using Microsoft.Win32.SafeHandles;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The .NET wrapper of Win32 named pipe.
    /// ref: http://msdn2.microsoft.com/en-us/library/aa365782.aspx
    /// </summary>
    public class CyNamedPipe : CyWin32Object, IDisposable
    {
        #region flag enumeration

        /// <summary>
        /// Direction is seen from this end of the pipe: In means this end reads, Out means it
        /// writes. A server created with In therefore pairs with a client that connects with Out.
        /// </summary>
        public enum Direction
        {
            In,
            Out,
            InOut
        }

        /// <summary>
        /// This describes the access direction of the pipe.
        /// </summary>
        /// <see cref="http://msdn2.microsoft.com/en-us/library/aa365150.aspx"/>
        [Flags]
        private enum OpenMode : uint
        {
            /// <summary>
            /// The flow of data in the pipe goes from client to server only.
            /// </summary>
            PIPE_ACCESS_INBOUND = 0x00000001,

            /// <summary>
            /// The flow of data in the pipe goes from server to client only.
            /// </summary>
            PIPE_ACCESS_OUTBOUND = 0x00000002,
            
            /// <summary>
            /// If you attempt to create multiple instances of a pipe with this flag,
            /// creation of the first instance succeeds, but creation of the next instance fails
            /// with ERROR_ACCESS_DENIED.
            /// See: http://msdn2.microsoft.com/en-us/library/aa365150.aspx
            /// </summary>
            FILE_FLAG_FIRST_PIPE_INSTANCE = 0x00080000,

            /// <summary>
            /// Enables overlapped mode.
            /// See: http://msdn2.microsoft.com/en-us/library/aa365150.aspx
            /// </summary>
            FILE_FLAG_OVERLAPPED = 0x40000000,

            /// <summary>
            /// Enables write-through mode.
            /// See: http://msdn2.microsoft.com/en-us/library/aa365150.aspx
            /// </summary>
            FILE_FLAG_WRITE_THROUGH = 0x80000000

        }
        /// <summary>
        /// This describes the byte/message transfer type of the pipe.
        /// </summary>
        /// <see cref="http://msdn2.microsoft.com/en-us/library/aa365152.aspx"/>
        [Flags]
        private enum PipeMode : uint
        {
            /// <summary>
            /// Data is written to the pipe as a stream of bytes.
            /// </summary>
            PIPE_TYPE_BYTE = 0x00000000,

            /// <summary>
            /// Data is written to the pipe as a stream of messages.
            /// </summary>
            PIPE_TYPE_MESSAGE = 0x00000004,

            /// <summary>
            /// Data is read from the pipe as a stream of bytes.
            /// </summary>
            PIPE_READMODE_BYTE = 0x00000000,

            /// <summary>
            /// Data is read from the pipe as a stream of messages.
            /// </summary>
            PIPE_READMODE_MESSAGE = 0x00000002,

            /// <summary>
            /// Blocking mode is enabled.
            /// </summary>
            PIPE_WAIT = 0x00000000,
            
            /// <summary>
            /// Nonblocking mode is enabled.
            /// </summary>
            PIPE_NOWAIT = 0x00000001
        }
        #endregion
        #region Win32 import

        //
        // Stuffs from <WinBase.h>
        //
        [DllImport("Kernel32.DLL", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateNamedPipe(string name,
            OpenMode dwOpenMode,
            PipeMode dwPipeMode,
            uint nMaxInstances,
            uint nOutBufferSize,
            uint nInBufferSize,
            uint dDefaultTimeout,
            ref SECURITY_ATTRIBUTES lpAttributes);

        [DllImport("Kernel32.DLL", SetLastError = true)]
        private static extern bool ConnectNamedPipe(IntPtr hNamedPipe, ref OVERLAPPED lpOverlapped);
        
        [DllImport("Kernel32.DLL", SetLastError = true)]
        private static extern bool DisconnectNamedPipe(IntPtr hNamedPipe);

        [DllImport("Kernel32.DLL", SetLastError = true)]
        private static extern bool FlushFileBuffers(IntPtr hNamedPipe);

        [DllImport("Kernel32.DLL", SetLastError = true)]
        private static extern bool CancelIo(IntPtr hFile);

        /// <summary>
        /// Names without this prefix get it prepended, so "pipe1" becomes \\.\pipe\pipe1; a name
        /// that already starts with it is used as is.
        /// </summary>
        private const string m_pipe_prefix = (@"\\.\pipe\");
        #endregion

        #region Private member

        IntPtr m_handle;
        string m_name;
        Direction m_dir;
        bool m_connected;

        // This stream form this pipe. I use the file stream so this supports
        // both sync/async IO.
        Stream m_pipe_stream;

        // Access control
        SECURITY_ATTRIBUTES m_attributes;

        const uint GENERIC_READ = 0x80000000;
        const uint GENERIC_WRITE = 0x40000000;
        #endregion

        #region Public property

        /// <summary>
        /// Null until ConnectToNamedPipe or WaitForConnection has built a stream.
        /// </summary>
        public Stream PipeStream
        { 
            get { return m_pipe_stream; }
        }
        public bool IsConnected
        { 
            get { return m_connected; }
        }
        public string Name
        { 
            get {return m_name;}
        }
        public IntPtr Handle
        { 
            get {return m_handle;}
        }
        #endregion

        #region Contructor

        /// <summary>
        /// Construct the underlying named pipe without creating any real pipe.
        /// To create real named pipe object, call Create mehtod.
        /// </summary>
        public CyNamedPipe()
        {
            // -1 marks that no handle is open; Close and the failed-stream path restore this
            // value.
            m_handle = new IntPtr(-1);
            m_connected = false;
        }
 
        #endregion

        #region Public method

        /// <summary>
        /// Create a new named pipe.
        /// Ref: http://msdn2.microsoft.com/en-us/library/aa365150.aspx
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dir"></param>
        /// <param name="maxinst"></param>
        /// <param name="outbufsize"></param>
        /// <param name="inbufsize"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public CyErr Create(string name, Direction dir, uint maxinst, uint outbufsize, uint inbufsize, uint timeout)
        {
            CyErr err = CyErr.OK;

            if( ! name.StartsWith(m_pipe_prefix) )
            {
                name = m_pipe_prefix + name;
            }

            m_dir = dir;
            m_name = name;

            m_attributes = new SECURITY_ATTRIBUTES();

            OpenMode openmode = GetOpenMode();
            if (maxinst > 1)
            {
                openmode &= ~OpenMode.FILE_FLAG_FIRST_PIPE_INSTANCE;
            }
            PipeMode pipemode = GetPipeMode();

            m_handle = CreateNamedPipe(  m_name,
                                         openmode,
                                         pipemode,
                                         maxinst,
                                         outbufsize,
                                         inbufsize,
                                         timeout,
                                         ref m_attributes
                                      );

            // On failure the bad handle is still stored in m_handle, and the error code is read
            // straight after the call.
            if ( IsBadHandle(m_handle) )
            {
                err = CyWin32Object.ErrorFromWin32Code(Marshal.GetLastWin32Error());
            }
            return err;
        }
        public CyErr Create(string name, Direction dir)
        { 
            // One instance, zero buffer sizes and zero default timeout.
            return Create(name, dir, 1, 0, 0, 0);
        }
        public CyErr Create(string name, Direction dir, uint maxinst)
        { 
            return Create(name, dir, maxinst, 0, 0, 0);
        }

        public CyErr ConnectToNamedPipe(string name, Direction dir)
        {
            CyErr err = CyErr.Ok;

            // Change names to be understandable by CreateFile use
            uint nDesiredAccess = 0;
            

            // There is no default case, so a value outside the enum leaves the requested access at
            // 0.
            switch ( dir )
            {
                case Direction.In:
                    nDesiredAccess = GENERIC_READ;
                    break;
                case Direction.Out:
                    nDesiredAccess = GENERIC_WRITE;
                    break;
                case Direction.InOut:
                    nDesiredAccess = (GENERIC_READ | GENERIC_WRITE);
                    break;
            }
            if( ! name.StartsWith(m_pipe_prefix) )
            {
                name = m_pipe_prefix + name;
            }
            

            // Share mode 0 opens the client end without sharing.
            uint dwShareMode = 0;
            SECURITY_ATTRIBUTES lpSecurityAttributes = new SECURITY_ATTRIBUTES();
            uint dwCreationDisposition = 3;
            uint dwFlagsAndAttributes = 0x20000080;

            // Actually connect to the pipe.
            m_handle = CyWin32Object.CreateFile(name,
                                      nDesiredAccess,
                                      dwShareMode,
                                      ref lpSecurityAttributes,
                                      dwCreationDisposition,
                                      dwFlagsAndAttributes,
                                      IntPtr.Zero
                                     );

            if (IsBadHandle(m_handle))
            {
                return CyWin32Object.ErrorFromWin32Code(Marshal.GetLastWin32Error());
            }

            // ownsHandle is false, so disposing the stream never closes m_handle; Close or Dispose
            // on this object must do it.
            SafeFileHandle safe_handle = new SafeFileHandle(m_handle, false);
            try
            {
                m_pipe_stream = new FileStream(safe_handle, dir == Direction.In ? FileAccess.Read : (dir == Direction.Out ? FileAccess.Write : FileAccess.ReadWrite));
                m_dir = dir;
                m_name = name;

                // IsConnected becomes true only once the stream exists; if wrapping throws, it
                // stays false and PipeStream keeps its old value.
                m_connected = true;
            }
            catch (Exception ex)
            {
                // we have to manually deallocate handle if any exception
                // was happned on the way. otherwise we'll get leaks
                CloseHandle(m_handle);
                // Resetting to the sentinel makes a later Close report an invalid handle instead
                // of closing the same handle a second time.
                m_handle = new IntPtr(-1);

                // create the error message
                err = new CyErr(String.Format(CyCmBaseResources.CyAppFilterPipeOpenError,
                    name, ex.Message));
            }

            return err;
        }

        public CyErr Close()
        {
            CyErr err = CyErr.OK;

            // Closing a pipe that was never opened, or is already closed, returns an error instead
            // of throwing.
            if ( IsBadHandle(m_handle) )
            { 
                return new CyErr(String.Format(CyCmBaseResources.CyNamedPipeInvalidName, m_name));
            }
            if (m_pipe_stream != null)
            {
                try
                {
                    m_pipe_stream.Dispose();
                }
                catch (IOException ex)
                {
                    err = new CyErr(ex.Message);
                }
            }
            if( !CloseHandle( m_handle ) )
            {
                err = CyWin32Object.ErrorFromWin32Code(Marshal.GetLastWin32Error());
            }
            // The handle is reset even when CloseHandle fails, so afterwards the object always
            // counts as closed and disconnected.
            m_handle = new IntPtr(-1);
            m_connected = false;
            return err;
        }

        public CyErr WaitForConnection(uint timeout)
        {
            return WaitForConnection(timeout, timeout);
        }

        /// <summary>
        /// This method should be called for the server and the client
        /// </summary>
        /// <param name="timeout">Total timeout in Milliseconds</param>
        /// <param name="integralTimeout">Unit timeout in Milliseconds</param>
        /// <returns></returns>
        public CyErr WaitForConnection(uint timeout, uint integralTimeout)
        { 
            CyErr err = CyErr.OK;
            Process p = Process.GetCurrentProcess();

            int errCode;

            // To use overlapped-IO approach, it should be created with
            // RtlZeroMemory because it requires all the input fields to be nulled
            // Reference: http://msdn.microsoft.com/en-us/library/ms684342(VS.85).aspx
            OVERLAPPED ovlap = new OVERLAPPED();
            ovlap = new OVERLAPPED();

            GCHandle poverlap = GCHandle.Alloc(ovlap, GCHandleType.Pinned);

            // The event is the highest speed approach to recognize overlapped-IO completion.
            // so I'll just use event rather than a dummy variable which will be continuously checked.
            // it uses Kernel-level waiting so better performance than active waiting
            // MSDN recommends it in old Windows versions:
            // We recommend that the hEvent member of the OVERLAPPED structure point to a valid manual-reset event object.
            // Reference: http://msdn.microsoft.com/en-us/library/aa363862(VS.85).aspx
            // we don't mind if the event is manually or automatically reset
            using (ManualResetEvent completionEvent = new ManualResetEvent(false))
            {
                // This event handle is borrowed from completionEvent and is valid only inside this
                // using block, so the overlapped wait has to finish before the block ends.
                ovlap.hEvent = completionEvent.SafeWaitHandle.DangerousGetHandle();

                if (IsBadHandle(ovlap.hEvent))
                {
                    string strFormat = String.Format(CyCmBaseResources.CyNamedPipeCannotCreateEvent, m_name);
                    poverlap.Free();

                    return CyWin32Object.ErrorFromWin32Code(strFormat,
                        Marshal.GetLastWin32Error());
                }

                try
                {
                    errCode = 0;
                    // The return value is not used; in overlapped mode the outcome is read from
                    // the last Win32 error, which is captured right away before another call can
                    // overwrite it.
                    ConnectNamedPipe(m_handle, ref ovlap);
                    errCode = Marshal.GetLastWin32Error();
                    switch (errCode)
                    {
                        // case 535 (ERROR_PIPE_CONNECTED): a client connected before the call.
                        // case 997 (ERROR_IO_PENDING): the connection is still in progress.
                        // Reference: http://msdn.microsoft.com/en-us/library/ms682209.aspx
                        case 535:
                        case 997:
                            // Only a pending connect (997) has to be waited for; with 535 the
                            // client is already attached and the pipe can be used at once.
                            if (errCode != ERROR_PIPE_CONNECTED)
                            {
                                uint transferedByte = 0;
                                // wait until connection is established
                                // vaule doesn't matter
                                // because we don't need to check the actual data
                                // http://msdn.microsoft.com/en-us/library/aa365729.aspx
                                // for the actual description
                                if (!GetOverlappedResult(m_handle, ref ovlap, out transferedByte, true))
                                {
                                    errCode = Marshal.GetLastWin32Error();
                                    string msg = string.Format(CyCmBaseResources.CyNamedPipeGetOverlapFailed, m_name);
                                    poverlap.Free();
                                    return CyWin32Object.ErrorFromWin32Code(msg, errCode);
                                }
                                ConnectNamedPipe(m_handle, ref ovlap);
                                errCode = Marshal.GetLastWin32Error();
                            }
                            break;
                        default:
                            err = CyWin32Object.ErrorFromWin32Code(errCode);
                            poverlap.Free();
                            return err;
                    }
                }
                finally
                {
                    // CancelIo runs on every exit path, including the early returns, so no connect
                    // request is left pending on the handle once the event it signals has been
                    // disposed.
                    CancelIo(m_handle);
                }
            }

            poverlap.Free();


            SafeFileHandle safe_handle;
            try
            {
                safe_handle = new SafeFileHandle(m_handle, false);
                // As in ConnectToNamedPipe, the stream does not own the handle. Its access follows
                // m_dir, and its buffer is 64 bytes. It is asynchronous, as the handle is overlapped.
                m_pipe_stream = new FileStream(safe_handle, GetFileAccessMode(), 64, true);
                m_connected = true;
            }
            catch (Exception ex)
            {
                err = new CyErr(String.Format(CyCmBaseResources.CyNamedPipeCreateStreamFailed, m_name, ex.Message));
            }

            return err;
        }

        public CyErr Disconnect()
        {
            int nerr;
            // Flushing first lets the client read everything written so far, since
            // DisconnectNamedPipe discards data still in the pipe. The handle stays open, so the
            // same server pipe can wait for another client.
            if( ! FlushFileBuffers(m_handle) )
            {
                nerr = Marshal.GetLastWin32Error();

                string msg = string.Format(CyCmBaseResources.CyNamedPipeCannotFlushBuffer, m_name);
                return CyWin32Object.ErrorFromWin32Code(msg, nerr);
            }
            if( ! DisconnectNamedPipe(m_handle))
            {
                nerr = Marshal.GetLastWin32Error();

                string msg = string.Format(CyCmBaseResources.CyNamedPipeCannotDisconnect, m_name);
                return CyWin32Object.ErrorFromWin32Code(msg, nerr);
            }
            m_connected = false;
            return CyErr.OK;
        }
        public override string ToString()
        { 
            return "[NamedPipe:" + m_name +"]";
        }
        #endregion

        #region Protected/Private method

        /// <summary>
        /// user is true only from Dispose(); there Close runs and clears the handle and connection
        /// state. The finalizer path calls only CloseHandle and touches no other object.
        /// </summary>
        protected virtual void Dispose(bool user)
        {
            if (user)
            {
                Close();
            }
            else
            {
                CloseHandle(m_handle);
            }
        }

        ~CyNamedPipe()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The default branch can be reached only by a cast value outside the enum; it yields an
        /// access of 0.
        /// </summary>
        private FileAccess GetFileAccessMode()
        {
            FileAccess fa;
            switch ( m_dir )
            {
                case Direction.In:
                    fa = FileAccess.Read;
                    break;
                case Direction.Out:
                    fa = FileAccess.Write;
                    break;
                case Direction.InOut:
                    fa = FileAccess.ReadWrite;
                    break;
                default:
                    fa = 0;
                    break;
            }
            return fa;
        }
        /// <summary>
        /// The flags are chosen from the server's view: In means the server receives what the
        /// client writes.
        /// </summary>
        private OpenMode GetOpenMode()
        { 
            OpenMode ret;
            switch (m_dir)
            { 
                case Direction.In:
                    ret = OpenMode.PIPE_ACCESS_INBOUND;
                    break;
                case Direction.Out:
                    ret = OpenMode.PIPE_ACCESS_OUTBOUND;
                    break;
                case Direction.InOut:
                    ret = OpenMode.PIPE_ACCESS_INBOUND | OpenMode.PIPE_ACCESS_OUTBOUND;
                    break;
                default:
                    ret = 0;
                    break;
            }
            // Necessary flag to enable overlapped-IO.
            ret |= OpenMode.FILE_FLAG_FIRST_PIPE_INSTANCE;
            // Overlapped mode is what lets ConnectNamedPipe in WaitForConnection return 997
            // instead of blocking inside the call.
            ret |= OpenMode.FILE_FLAG_OVERLAPPED;

            return ret;
        }
        private PipeMode GetPipeMode()
        {
            // Byte type, byte read mode and blocking mode are all zero, so the pipe mode passed to
            // CreateNamedPipe is always 0.
            PipeMode ret = PipeMode.PIPE_TYPE_BYTE;

            return ret;
        }
        #endregion

    }

}
