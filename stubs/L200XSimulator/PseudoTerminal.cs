// Part of the instrument stand-in (see Instrument.cs): the pseudo-terminal it answers on.
using System;
using System.Runtime.InteropServices;

namespace L200XSimulator
{
    /// <summary>
    /// A raw-mode pseudo-terminal opened through libc. The library opens the slave path as a
    /// serial port; the stand-in reads and writes the master side.
    /// </summary>
    public class PseudoTerminal
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, TCSANOW = 0;
        private readonly int _master;
        private readonly int _slave;

        public string SlavePath { get; }

        public PseudoTerminal()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
                throw new InvalidOperationException("Cannot open a pseudo-terminal, errno " + Marshal.GetLastWin32Error());
            SlavePath = Marshal.PtrToStringAnsi(ptsname(_master));
            // Kept open so that reads on the master do not fail while the library has the port closed.
            _slave = open(SlavePath, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            tcgetattr(_slave, termios);
            cfmakeraw(termios);
            tcsetattr(_slave, TCSANOW, termios);
        }

        /// <summary>
        /// Blocks until bytes arrive; returns how many were read.
        /// </summary>
        public int Read(byte[] buffer)
        {
            return (int)read(_master, buffer, buffer.Length);
        }

        public void Write(byte[] bytes)
        {
            for (int done = 0; done < bytes.Length;)
            {
                var n = (int)write(_master, bytes[done..], bytes.Length - done);
                if (n <= 0)
                    return;
                done += n;
            }
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern nint read(int fd, byte[] buffer, nint count);
        [DllImport("libc", SetLastError = true)] private static extern nint write(int fd, byte[] buffer, nint count);
    }
}
