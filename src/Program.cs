/*
 * Reads a serial device's line output and prints the first line that begins with "ST", then ends
 * the process. Main copies positional command-line arguments into static settings, and OpenPort
 * applies them to the shared comPort and opens it. While the main thread waits on console input,
 * comPort_DataReceived reads lines on a serial event thread. A matching line exits the process at
 * once; pressing Enter instead leads to ClosePort.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Threading;
namespace GetIndicatorWeight
{
    [StandardModule]
    internal sealed class Program
    {
        private static string strBaudRate
        ;

        private static string strParity
        ;

        private static string strStopBits
        ;

        private static string strDataBits
        ;

        private static string strPortName
        ;

        public static string strData
        ;

        public static string strDisplay
        ;

        [DebuggerBrowsable(DebuggerBrowsableState.Never), AccessedThroughProperty("comPort")]
        private static SerialPort _comPort;

        /// <summary>
        /// Settings start empty, so any argument left out makes its int.Parse or Enum.Parse in
        /// OpenPort throw; the error is printed and OpenPort returns false.
        /// </summary>
        static Program()
        {
            strBaudRate = "";
            strParity = "";
            strStopBits = "";
            strDataBits = "";
            strPortName = "";
            comPort = new SerialPort();
        }

        public static SerialPort comPort
        {
            get
            {
                return _comPort;
            }
            // On a static member, Synchronized locks on the Program type for the duration of the
            // setter.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _comPort = value;
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Argument order is baud rate, parity, stop bits, data bits, port name, then two more
            // strings; missing positions keep their defaults.
            if (args.Length > 0)
                strBaudRate = args[0];
            if (args.Length > 1)
                strParity = args[1];
            if (args.Length > 2)
                strStopBits = args[2];
            if (args.Length > 3)
                strDataBits = args[3];
            if (args.Length > 4)
                strPortName = args[4];
            if (args.Length > 5)
                strData = args[5];
            if (args.Length > 6)
                strDisplay = args[6];
            comPort.DtrEnable = true;
            // Applies to the ReadLine in the handler: if no full line arrives within 500 ms, it
            // throws and that error is discarded.
            comPort.ReadTimeout = 500;
            OpenPort();
            ClosePort();
        }

        public static bool OpenPort()
        {
            bool result;
            try
            {
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
                comPort.BaudRate = int.Parse(strBaudRate);
                comPort.DataBits = int.Parse(strDataBits);
                // Enum.Parse takes names such as "One" or "None", or numeric text.
                comPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), strStopBits);
                comPort.Parity = (Parity)Enum.Parse(typeof(Parity), strParity);
                comPort.PortName = strPortName;
                comPort.DataReceived += new SerialDataReceivedEventHandler(comPort_DataReceived);
                comPort.Open();
                // Blocks so the process stays alive while lines arrive; it returns only when Enter
                // is pressed.
                Console.ReadLine();
                result = true;
            }
            catch (Exception ex)
            {
                // Main ignores the false result and still calls ClosePort.
                ProjectData.SetProjectError(ex);
                Console.WriteLine(ex.Message);
                result = false;

                ProjectData.ClearProjectError();
            }
            return result;
        }

        public static void ClosePort()
        {
            try
            {
                comPort.DtrEnable = false;
                Thread.Sleep(500);
                comPort.DataReceived -= new SerialDataReceivedEventHandler(comPort_DataReceived);
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Console.WriteLine(ex.Message);
                ProjectData.ClearProjectError();
            }
        }

        public static void comPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                var data = comPort.ReadLine();
                // Lines shorter than two characters make Substring throw; the catch discards it
                // and the next line is awaited.
                var str = data.Substring(0, 2);
                // Binary, case-sensitive match: a line starting "ST" matches, one starting "st"
                // does not.
                if (Operators.CompareString(str, "ST", false) == 0)
                {
                    Console.WriteLine(data + "\n");
                    // Ends the process from the event thread while Main is still blocked, so
                    // ClosePort does not run on this path.
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
    }
}
