// Stand-in for NationalInstruments.VisaNS (NI-VISA), written from the calls in ComUtil.FindComs_VISA
// (ComUtil.cs), clsCom.cs and clsScope.cs.
// Environment: VISA_RESOURCES = "resource name=device path;..." e.g.
//   VISA_RESOURCES="USB0::0xF4EC::0x1008::SDS8XA::INSTR=/dev/ttyUSB3"
// A session is a System.IO.Ports.SerialPort on the device path. Messages are lines: Write ends the
// text with a newline, ReadString reads through the next newline, ReadByteArray reads until the
// line has been quiet for 50 ms. A read with nothing within Timeout throws TimeoutException.
// With the variable unset or empty there are no resources.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using Stubs;
using System.Text.RegularExpressions;

namespace NationalInstruments.VisaNS
{
    public class ResourceManager
    {
        private static readonly ResourceManager local = new ResourceManager();

        public static ResourceManager GetLocalManager()
        {
            return local;
        }

        /// <summary>The VISA_RESOURCES entries as (resource name, device path), in order.</summary>
        private static List<KeyValuePair<string, string>> Resources()
        {
            return DevicePaths.Read("VISA_RESOURCES");
        }

        /// <summary>Pattern: '?' matches one character, '*' any run; case-insensitive.</summary>
        public string[] FindResources(string pattern)
        {
            string regex = "^" + Regex.Escape(pattern).Replace(@"\?", ".").Replace(@"\*", ".*") + "$";
            return Resources()
                .Select(r => r.Key)
                .Where(name => Regex.IsMatch(name, regex, RegexOptions.IgnoreCase))
                .ToArray();
        }

        public MessageBasedSession Open(string resourceName)
        {
            foreach (var r in Resources())
            {
                if (string.Equals(r.Key, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    return new MessageBasedSession(r.Value);
                }
            }
            throw new ArgumentException("VISA resource not found: " + resourceName);
        }
    }

    public class MessageBasedSession : IDisposable
    {
        /// <summary>Quiet time that ends a binary message in ReadByteArray.</summary>
        private const int QuietGapMs = 50;

        private readonly SerialPort port;
        private readonly List<byte> pending = new List<byte>();
        private readonly byte[] chunk = new byte[4096];

        internal MessageBasedSession(string devicePath)
        {
            port = new SerialPort(devicePath);
            port.Open();
        }

        /// <summary>Read timeout in milliseconds.</summary>
        public int Timeout { get; set; } = 2000;

        /// <summary>Sends one message, adding the newline unless the text already ends with one.</summary>
        public void Write(string message)
        {
            if (!message.EndsWith("\n"))
            {
                message += "\n";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Reads through the next newline, which is kept in the result.</summary>
        public string ReadString()
        {
            int deadline = Environment.TickCount + Timeout;
            while (true)
            {
                int newline = pending.IndexOf((byte)'\n');
                if (newline >= 0)
                {
                    return Encoding.UTF8.GetString(Take(newline + 1));
                }
                int left = deadline - Environment.TickCount;
                if (left <= 0 || !Fill(left))
                {
                    throw new TimeoutException("VISA read timed out: no complete line within " + Timeout + " ms");
                }
            }
        }

        /// <summary>Reads a binary message: waits up to Timeout for data, then reads until QuietGapMs pass with nothing.</summary>
        public byte[] ReadByteArray()
        {
            if (pending.Count == 0 && !Fill(Timeout))
            {
                throw new TimeoutException("VISA read timed out: nothing within " + Timeout + " ms");
            }
            while (Fill(QuietGapMs))
            {
            }
            return Take(pending.Count);
        }

        public void Dispose()
        {
            port.Close();
        }

        /// <summary>Waits up to waitMs for bytes and adds what came to pending; false when nothing came.</summary>
        private bool Fill(int waitMs)
        {
            port.ReadTimeout = Math.Max(1, waitMs);
            try
            {
                int n = port.Read(chunk, 0, chunk.Length);
                pending.AddRange(chunk.Take(n));
                return n > 0;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        private byte[] Take(int count)
        {
            byte[] result = pending.GetRange(0, count).ToArray();
            pending.RemoveRange(0, count);
            return result;
        }
    }
}
