// Stand-in for FTD2XX_NET, the managed wrapper of FTDI's D2XX USB driver, written from the
// calls in ComUtil.FindComs_FTDI (ComUtil.cs) and clsCom (clsCom.cs).
// Environment: FTDI_DEVICES = "description=device path;..." e.g.
//   FTDI_DEVICES="muDMS 7=/dev/ttyUSB1;UCM 2=/dev/ttyUSB2"
// Each listed device is opened as a System.IO.Ports.SerialPort on its path. With the variable
// unset or empty there are no devices. A failing call returns an error status and never throws.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using Stubs;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INVALID_PARAMETER,
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string Description { get; set; } = "";
        }

        private SerialPort port;

        public bool IsOpen => port != null && port.IsOpen;

        /// <summary>The FTDI_DEVICES entries as (description, device path), in order.</summary>
        private static List<KeyValuePair<string, string>> Devices()
        {
            return DevicePaths.Read("FTDI_DEVICES");
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)Devices().Count;
            return FT_STATUS.FT_OK;
        }

        /// <summary>Fills every element of the array; elements past the device count get an empty description.</summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            if (devicelist == null)
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            var devices = Devices();
            for (int i = 0; i < devicelist.Length; i++)
            {
                devicelist[i] = new FT_DEVICE_INFO_NODE();
                if (i < devices.Count)
                {
                    devicelist[i].Description = devices[i].Key;
                }
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByDescription(string description)
        {
            if (IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            string path = null;
            foreach (var device in Devices())
            {
                if (device.Key == description)
                {
                    path = device.Value;
                    break;
                }
            }
            if (path == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            try
            {
                var p = new SerialPort(path);
                p.Open();
                port = p;
                return FT_STATUS.FT_OK;
            }
            catch (Exception)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
        }

        public FT_STATUS Close()
        {
            SerialPort p = port;
            port = null;
            return Do(() => p?.Close(), false);
        }

        public FT_STATUS SetBaudRate(uint baudRate)
        {
            return Do(() => port.BaudRate = (int)baudRate);
        }

        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            return Do(() =>
            {
                port.ReadTimeout = readTimeout == 0 ? SerialPort.InfiniteTimeout : (int)readTimeout;
                port.WriteTimeout = writeTimeout == 0 ? SerialPort.InfiniteTimeout : (int)writeTimeout;
            });
        }

        /// <summary>stopBits: 0 one, 2 two. parity: 0 none, 1 odd, 2 even, 3 mark, 4 space.</summary>
        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity)
        {
            if (dataBits < 5 || dataBits > 8 || parity > 4 || (stopBits != 0 && stopBits != 2))
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            return Do(() =>
            {
                port.DataBits = dataBits;
                port.StopBits = stopBits == 0 ? StopBits.One : StopBits.Two;
                port.Parity = (Parity)parity;
            });
        }

        /// <summary>flowControl: 0 none, 0x0100 RTS/CTS, 0x0400 XON/XOFF (using the xon/xoff characters).</summary>
        public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff)
        {
            Handshake handshake;
            // Unlike the D2XX driver, which also takes 0x0200 for DTR/DSR flow control, this stub
            // rejects that value, and it ignores xon and xoff because SerialPort's XOnXOff has no
            // settable characters.
            switch (flowControl)
            {
                case 0x0000: handshake = Handshake.None; break;
                case 0x0100: handshake = Handshake.RequestToSend; break;
                case 0x0400: handshake = Handshake.XOnXOff; break;
                default: return FT_STATUS.FT_INVALID_PARAMETER;
            }
            return Do(() => port.Handshake = handshake);
        }

        public FT_STATUS SetDTR(bool enable)
        {
            return Do(() => port.DtrEnable = enable);
        }

        public FT_STATUS SetRTS(bool enable)
        {
            return Do(() => port.RtsEnable = enable);
        }

        /// <summary>Sends the first numBytes bytes of the UTF-8 text.</summary>
        public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            return Write(Encoding.UTF8.GetBytes(dataBuffer ?? ""), numBytesToWrite, ref numBytesWritten);
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (dataBuffer == null || numBytesToWrite < 0)
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            int count = Math.Min(numBytesToWrite, dataBuffer.Length);
            FT_STATUS status = Do(() => port.Write(dataBuffer, 0, count));
            if (status == FT_STATUS.FT_OK)
            {
                numBytesWritten = (uint)count;
            }
            return status;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
        {
            uint available = 0;
            FT_STATUS status = Do(() => available = (uint)port.BytesToRead);
            rxQueue = available;
            return status;
        }

        /// <summary>Reads until numBytesToRead bytes came or the read timeout ran out; a short read is FT_OK.</summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (dataBuffer == null)
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            int want = (int)Math.Min(numBytesToRead, (uint)dataBuffer.Length);
            int got = 0;
            FT_STATUS status = Do(() =>
            {
                var watch = Stopwatch.StartNew();
                while (got < want)
                {
                    try
                    {
                        got += port.Read(dataBuffer, got, want - got);
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }
                    if (port.ReadTimeout >= 0 && watch.ElapsedMilliseconds >= port.ReadTimeout)
                    {
                        break;
                    }
                }
            });
            numBytesRead = (uint)got;
            return status;
        }

        /// <summary>Bit 0 is CD (carrier detect), bit 1 is CTS.</summary>
        public FT_STATUS GetModemStatus(ref byte modemStatus)
        {
            // The real D2XX modem status puts CTS at 0x10 and DCD at 0x80 (with DSR 0x20 and RI
            // 0x40); this stub packs CD into bit 0 and CTS into bit 1 instead.
            byte bits = 0;
            FT_STATUS status = Do(() =>
            {
                if (port.CDHolding)
                {
                    bits |= 1;
                }
                if (port.CtsHolding)
                {
                    bits |= 2;
                }
            });
            modemStatus = bits;
            return status;
        }

        /// <summary>Runs an action on the open port, turning a closed port or an exception into a status.</summary>
        private FT_STATUS Do(Action action, bool needOpen = true)
        {
            if (needOpen && !IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            try
            {
                action();
                return FT_STATUS.FT_OK;
            }
            catch (Exception)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }
    }
}
