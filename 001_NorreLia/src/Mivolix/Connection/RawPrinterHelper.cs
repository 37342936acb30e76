using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mivolix.Connection
{
    /// <summary>
    /// Winspool P/Invoke wrappers that send bytes to a printer unchanged through the spooler, and
    /// clear its queue.
    /// </summary>
    public class RawPrinterHelper
    {
        // Structure and API declarions:
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }
        #region Printer Helper Dlls
        /// <summary>
        /// The OpenPrinter function retrieves a handle to the specified printer or print server.
        /// </summary>
        /// <param name="szPrinter">pointer to a null-terminated string specifying the name of the printer, server, or an XPS document</param>
        /// <param name="hPrinter">pointer to a buffer that receives a handle to the printer, or to the server</param>
        /// <param name="pd">pointer to a structure specifying printer defaults</param>
        /// <returns></returns>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        /// <summary>
        /// The ClosePrinter function closes the specified printer object.
        /// </summary>
        /// <param name="hPrinter">Handle to the printer object to be closed. </param>
        /// <returns></returns>
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// The StartDocPrinter function notifies the print spooler that a document is to be spooled for printing.
        /// </summary>
        /// <param name="hPrinter">handle to the printer on which the document is to be printed</param>
        /// <param name="level">Specifies the version of the structure that is pointed to by the pDocInfo</param>
        /// <param name="di">Pointer to a structure member describing the document</param>
        /// <returns>The return value is the print job identifier of the spooled document. 
        /// This value is an integer greater than zero if the function is successful. 
        /// It is zero if the function is unsuccessful.</returns>
        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        /// <summary>
        /// The EndDocPrinter function ends a print job by closing the spool file handle 
        /// and device context for the specified printer.
        /// </summary>
        /// <param name="hPrinter">handle to the printer</param>
        /// <returns></returns>
        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        /// <summary>
        /// The function notifies the print spooler that the application is beginning a new page on the printer.
        /// </summary>
        /// <param name="hPrinter">handle to the printer</param>
        /// <returns></returns>
        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// The EndPagePrinter function notifies the spooler that the application is finished writing to a page.
        /// </summary>
        /// <param name="hPrinter">handle to the printer</param>
        /// <returns></returns>
        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// The WritePrinter function writes data to the specified printer while spooling.
        /// </summary>
        /// <param name="hPrinter">handle to the printer</param>
        /// <param name="pBytes">Pointer to the buffer that contains the data</param>
        /// <param name="dwCount">Number of bytes to write.</param>
        /// <param name="dwWritten">Pointer to a variable that receives the number of bytes written</param>
        /// <returns></returns>
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);


        //JOB_INFO_3
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct JOB_INFO_3
        {
            public uint JobId;
            public uint NextJobId;
            public uint Reserved;
        }

        [DllImport("winspool.Drv", EntryPoint = "EnumJobsA", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EnumJobs(
            [In] IntPtr hPrinter,	// handle to printer object
            uint FirstJob,		// index of first job
            uint NoJobs,		// number of jobs to enumerate
            uint Level,		// information level
            IntPtr ji,			// job information buffer
            uint cbBuf,		// size of job information buffer
            out uint pcbNeeded,	// bytes received or required
            out uint pcReturned	// number of jobs received
        );

        const uint JOB_CONTROL_DELETE = 5;

        [DllImport("winspool.Drv", EntryPoint = "SetJobA", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetJob([In] IntPtr hPrinter, uint JobId, uint Level, IntPtr pJob, uint Command);

        public static void DeleteAllJobs(string szPrinterName)
        {
            uint cByteNeeded = 0;
            uint nJobsReturned = 0;
            // Need a place to store a printer handle.
            IntPtr hPrinter = new IntPtr(0);
            // 0x50 bytes holds one JOB_INFO_3 (12 bytes), which is all a one-job EnumJobs call
            // needs. The same size is passed as cbBuf below.
            IntPtr pJobStorage = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(0x50);

            // Attempt the open.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                const int Level = 3;

                // The first job is always enumerated and deleted, because each delete moves the
                // next job to index 0. The loop ends when the queue is empty or a call fails.
                while (true)
                {
                    if (EnumJobs(hPrinter,
                        0, // FirstJob
                        1, // No Jobs
                        Level, // we need JOB_INFO_3's JobId to Delete jobs
                        pJobStorage,
                        0x50,
                        out cByteNeeded,
                        out nJobsReturned) == false)
                        break;
                    if (nJobsReturned < 1)
                        break;// no more jobs to delete

                    JOB_INFO_3 ji = System.Runtime.InteropServices.Marshal.PtrToStructure<JOB_INFO_3>(pJobStorage);

                    // Level 0 with a null job pointer means only the control command is applied.
                    if (SetJob(hPrinter, ji.JobId, 0, IntPtr.Zero, JOB_CONTROL_DELETE))
                    {
                        // job delete.
                        continue;
                    }

                    // Delete job failed whatever
                    break;
                }//	while(true)
                // Don't forget to close the printer.
                ClosePrinter(hPrinter);
            }
            // The buffer came from AllocCoTaskMem, and this call frees that same block.
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pJobStorage);
        }
        #endregion

        /// <summary>
        /// Send bytes to the printer
        /// </summary>
        /// <param name="szPrinterName">Printer name</param>
        /// <param name="pBytes">Pointer to the bytes to be sent</param>
        /// <param name="dwCount">Number of bytes to be sent</param>
        /// <returns></returns>
        public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, Int32 dwCount)
        {
            Int32 dwError = 0, dwWritten = 0;
            IntPtr hPrinter = new IntPtr(0);
            DOCINFOA di = new DOCINFOA();

            bool bSuccess = false; // Assume failure unless you specifically succeed.

            di.pDocName = "Speed Test";  // my Document name
            // The RAW data type makes the spooler pass the bytes to the printer without driver
            // rendering, so ESC/POS and label commands arrive unchanged.
            di.pDataType = "RAW";

            // Open the printer.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                // Start a document.
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    // Start a page.
                    if (StartPagePrinter(hPrinter))
                    {
                        // Write your bytes.
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }
            // If you did not succeed, GetLastError may give more information
            // about why not.
            if (bSuccess == false)
            {
                // GetLastWin32Error is read right after the failed sequence. Any P/Invoke called
                // before it could overwrite the value.
                dwError = Marshal.GetLastWin32Error();
            }
            return bSuccess;
        }
    }
}
