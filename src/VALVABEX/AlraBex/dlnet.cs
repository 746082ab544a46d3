/*
 * Calls a native dlnet.dll for network probes and runs a multithreaded host scan over a list of
 * IPv4 addresses. It also has helpers that convert addresses between dotted text and bytes and
 * that find a broadcast address. Scan resets the shared ListScan, ScanPointer, FinishCount and
 * Running, then starts SCAN_THREADS threads that each take every fourth address, probe it and
 * append answering hosts under ScanLock. MainWindow polls Running and reads ListScan while they
 * work, and the thread that finishes last sets Running false.
 */
using System;


using System.Runtime.InteropServices;
using System.Net;
using System.Text;
using System.Threading;

namespace VALVABEX.AlraBex
{
    public static class dlnet
    {

        [StructLayout(LayoutKind.Sequential,CharSet = CharSet.Unicode)]
        struct EthInterfaces
        {
            
            
            char[] sDescription;
            char[] sIPAddress;
            char[] bIPAddress;
            char[] sFriendlyName;
            char[] sPhysicalAddress;
            UInt64 uiSpeed;
            Int64 iPhysicalAddress;


        }

        /// <summary>
        /// One answering host. Progressive is its 1-based position in discovery order, as text; MAC
        /// and Name are empty when their lookup fails.
        /// </summary>
        public struct ScanList
        {
            public string Progressive;
            public string Name;
            public string IPAddress;
            public string MAC;
        }

        /// <summary>
        /// Number of slots in ListScan. Callers of Scan must keep Count at or below it, since each
        /// answering host fills one slot.
        /// </summary>
        public const int MAX_HOST = 1024;

        public static ScanList[] ListScan;


        /// <summary>
        /// Count of filled ListScan slots, which is also the index of the next one; it changes only
        /// under ScanLock.
        /// </summary>
        public static int ScanPointer;

        public static bool Running;

        public static int FinishCount;

        /// <summary>
        /// Threads of one scan, the CheckHostExist timeout in milliseconds, and the size of the
        /// buffer GetHostName writes into (the native side writes at most that many bytes).
        /// </summary>
        public const int SCAN_THREADS = 4;
        public const int SCAN_TIMEOUT = 200;
        public const int HOSTNAME_LEN = 256;

        private static readonly object ScanLock = new object();


        /// <summary>
        /// Starts a scan of Count addresses (at most MAX_HOST) from FirstAddress on background
        /// threads; hosts that answer go into a fresh ListScan, and Running stays true until the
        /// last thread ends.
        /// </summary>
        public static void Scan(string FirstAddress, int Count)
        {
            // A Count of zero gives an empty list; the threads then end at once and the last one
            // clears Running. A negative Count throws when the array is created.
            string[] Addresses = new string[Count];
            string sAddr = FirstAddress;
            for (int i = 0; i < Count; i++)
            {
                Addresses[i] = sAddr;
                sAddr = increment_address(sAddr);
            }

            // State is reset before any thread starts, so no thread sees counters from an earlier
            // scan.
            ListScan = new ScanList[MAX_HOST];
            ScanPointer = 0;
            FinishCount = 0;
            Running = true;

            for (int t = 0; t < SCAN_THREADS; t++)
            {
                // Each lambda captures its own copy. Capturing t directly would share the single
                // loop variable, and a thread could see a later value.
                int iFirst = t;
                Thread th = new Thread(() => ScanThread(Addresses, iFirst));
                // Background threads do not keep the process alive when the window closes
                // mid-scan.
                th.IsBackground = true;
                th.Start();
            }
        }


        private static void ScanThread(string[] Addresses, int iFirst)
        {
            // Threads stride by SCAN_THREADS. With 10 addresses, thread 0 takes 0, 4, 8; thread 1
            // takes 1, 5, 9; thread 2 takes 2, 6; and thread 3 takes 3, 7.
            for (int i = iFirst; i < Addresses.Length; i += SCAN_THREADS)
            {
                byte[] bIPAddr = ConvertIPAddressToBytes(Addresses[i]);
                // ref bIPAddr[0] hands the native call the address of the four-byte array's first
                // element; hosts that do not answer within SCAN_TIMEOUT are skipped.
                if (!CheckHostExist(ref bIPAddr[0], SCAN_TIMEOUT)) continue;

                ScanList entry = new ScanList();
                entry.IPAddress = Addresses[i];

                bool bFound = false;
                UInt64 uiMAC = HostExistARP(ref bIPAddr[0], ref bFound);
                // GetBytes yields eight bytes in machine byte order, and the first six are
                // formatted as hyphen-separated hex, such as "00-1A-2B-3C-4D-5E".
                entry.MAC = bFound ? BitConverter.ToString(BitConverter.GetBytes(uiMAC), 0, 6) : "";

                byte[] bName = new byte[HOSTNAME_LEN];
                entry.Name = "";
                if (GetHostName(ref bIPAddr[0], ref bName[0]))
                {
                    // The name ends at the first zero byte; with none, all HOSTNAME_LEN bytes are
                    // decoded.
                    int iLen = Array.IndexOf(bName, (byte)0);
                    entry.Name = Encoding.ASCII.GetString(bName, 0, iLen < 0 ? HOSTNAME_LEN : iLen);
                }

                lock (ScanLock)
                {
                    // Slot and number are taken together under the lock, so entries follow
                    // discovery order across threads, not address order.
                    entry.Progressive = (ScanPointer + 1).ToString();
                    ListScan[ScanPointer] = entry;
                    ScanPointer++;
                }
            }

            lock (ScanLock)
            {
                FinishCount++;
                // The count and the flag change under one lock, so exactly one thread sees
                // FinishCount reach SCAN_THREADS.
                if (FinishCount == SCAN_THREADS) Running = false;
            }
        }

        [DllImport("dlnet.dll")]
        public static extern void InitLib();
        [DllImport("dlnet.dll")]
        public static extern void FreeLib();

        /// <summary>
        /// A ref byte parameter receives an array's first element, which passes the whole buffer's
        /// address to the native code, as ScanThread does with the four address bytes.
        /// </summary>
        [DllImport("dlnet.dll")]
        public static extern bool CheckHostExist(ref byte IPAddress, int Timeout);
        [DllImport("dlnet.dll")]
        public static extern IntPtr SetSockTCP(int IPPort, ref byte IPAddress, int MainInterface, ref byte EthInterface, ref UInt16 Err);
        [DllImport("dlnet.dll")]
        public static extern IntPtr SetSockTCPServer(int IPPort, int MainInterface, ref byte EthInterface, ref UInt16 Err);

        [DllImport("dlnet.dll")]
        public static extern IntPtr WaitForClientConnection(IntPtr s, ref byte IPAddr, ref int Port, ref UInt16 Err);
        [DllImport("dlnet.dll")]
        public static extern int SendPacket(ref byte TxBuff, IntPtr S, int DataLen, ref UInt16 Err);

        [DllImport("dlnet.dll")]
        public static extern void CloseSock(IntPtr S);
        [DllImport("dlnet.dll")]
        public static extern int ReceivePacket(IntPtr S, ref byte RxBuff, int Timeout, ref int DLen, ref UInt16 Err);

        [DllImport("dlnet.dll")]
       public static extern void FreeBuff(IntPtr S);


        [DllImport("dlnet.dll")]
        public static extern ulong ConvertIPAddress(string IPAddr);

        [DllImport("dlnet.dll")]
        public static extern int usleep(Int64 usec);

        [DllImport("dlnet.dll")]
        public static extern int ReceivePacketWebServ(IntPtr S, ref byte RxBuff, int Timeout);

        [DllImport("dlnet.dll")]
        public static extern IntPtr SetSocketUDP(int IPPort, ref byte EthInterface);


        [DllImport("dlnet.dll")]
        public static extern int ReceivePacketUDP(IntPtr S, ref byte RxBuff, int Timeout, ref byte IPAddr, ref int Port, ref UInt16 Err);
        [DllImport("dlnet.dll")]
        public static extern int SendPacketUDP(ref byte TxBuff, IntPtr S, ref byte IPAddress, int IPPort, int DataLen, ref UInt16 Err);

        [DllImport("dlnet.dll")]
        public static extern bool GetHostName(ref byte IPAddress, ref byte hostname);

        /// <summary>
        /// Returns the MAC packed in a UInt64 and sets bRetVal on success; ScanThread uses the
        /// first six bytes that BitConverter.GetBytes gives for it.
        /// </summary>
        [DllImport("dlnet.dll")]
        public static extern UInt64 HostExistARP(ref byte IPAddress, ref bool bRetVal);

        [DllImport("dlnet.dll")]
        public static extern string increment_address(string address_string);

        public static IPAddress GetBroadcastAddress(IPAddress address, IPAddress mask)
        {

            uint ipAddress = BitConverter.ToUInt32(address.GetAddressBytes(), 0);
            uint ipMaskV4 = BitConverter.ToUInt32(mask.GetAddressBytes(), 0);
            uint broadCastIpAddress = ipAddress | ~ipMaskV4;

            // The broadcast is the first candidate; at most 256 tries.
            for (int i = 0; i <= 255; i++)
            {
                if (!(((byte)mask.Address) == (byte)0 && ((byte)(mask.Address >> 8)) == (byte)0 && ((byte)(mask.Address >> 16)) == (byte)0 && ((byte)(mask.Address >> 24)) == (byte)0))
                {
                    if ((((byte)broadCastIpAddress) != (byte)(address.Address)) || (((byte)(broadCastIpAddress >> 8)) != (byte)(address.Address >> 8)) || (((byte)(broadCastIpAddress >> 16)) != (byte)(address.Address >> 16)) || (((byte)(broadCastIpAddress >> 24)) != (byte)(address.Address >> 24)))
                    {
                        if (((((byte)(mask.Address >> 24)) & ((byte)(broadCastIpAddress >> 24))) == (byte)((byte)(address.Address >> 24) & (byte)(mask.Address >> 24))))
                        {
                            if (((((byte)(mask.Address >> 16)) & ((byte)(broadCastIpAddress >> 16))) == (byte)((byte)(address.Address >> 16) & (byte)(mask.Address >> 16))))
                            {
                                if (((((byte)(mask.Address >> 8)) & ((byte)(broadCastIpAddress >> 8))) == (byte)((byte)(address.Address >> 8) & (byte)(mask.Address >> 8))))
                                {
                                    if (((((byte)mask.Address) & ((byte)(broadCastIpAddress))) == (byte)((byte)address.Address & (byte)mask.Address)))
                                    {

                                        return new IPAddress(BitConverter.GetBytes(broadCastIpAddress));
                                    }

                                }

                            }

                        }
                    }
                }
                // Steps the candidate forward from its highest byte down, skipping bytes already at
                // 255.
                if (((byte)(broadCastIpAddress >> 24)) != (byte)255) broadCastIpAddress += 0x1000000;
                else
                {
                    if (((byte)(broadCastIpAddress >> 16)) != (byte)255) broadCastIpAddress += 0x10000;
                    else
                    {
                        if (((byte)(broadCastIpAddress >> 8)) != (byte)255) broadCastIpAddress += 0x100;
                        else
                        {
                            if (((byte)(broadCastIpAddress)) != (byte)255) broadCastIpAddress += 0x1;
                        }
                    }
                }
            }

            return IPAddress.Broadcast;

        }


        public static string ConvertIPAddress(byte[] bIPAddr)
        {
            return string.Format("{0}.{1}.{2}.{3}", bIPAddr[0], bIPAddr[1], bIPAddr[2], bIPAddr[3]);

        }

        public static byte[] ConvertIPAddressToBytes(string sIPAddr)
        {
            byte[] bIPAddr;
            const Int32 LEN_IP_ADDRESS = 4;
            char[] delimiter = new char[] { '.' };

            bIPAddr = new byte[LEN_IP_ADDRESS];

            // Any parse failure, such as fewer than four parts or a part above 255, throws a
            // FormatException.
            try
            {
                var DigitsArr = sIPAddr.Split(delimiter);
                bIPAddr[0] = Convert.ToByte(DigitsArr[0]);
                bIPAddr[1] = Convert.ToByte(DigitsArr[1]);
                bIPAddr[2] = Convert.ToByte(DigitsArr[2]);
                bIPAddr[3] = Convert.ToByte(DigitsArr[3]);
            }
            catch (Exception ex)
            {
                throw new FormatException("Not an IPv4 address: " + sIPAddr, ex);

            }

            return bIPAddr;
        }

    }

}
