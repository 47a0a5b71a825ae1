/*
 * Starts a native process through CreateProcess imported from CoreDll.DLL and turns its integer
 * result into a bool. When the caller passes a ProcessInfo, the native call fills it with the new
 * process and thread handles and IDs.
 */
namespace SmartMahjongg
{
   using System;
   using System.Runtime.InteropServices;

   /// <summary>
   /// Summary description for SysWin32.
   /// </summary>
   /// <remarks>
   /// http://www.codeproject.com/linuxdotnet/Run_Applications.asp
   /// </remarks>
   public sealed class SysWin32
   {
      /// <summary>
      /// Sequential layout keeps the four fields in declaration order, so the native call can fill
      /// them as its process-information structure.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      public class ProcessInfo
      {
         public int hProcess;
         public int hThread;
         public int ProcessID;
         public int ThreadID;

         // Default Constructor
         public ProcessInfo(){}
      }

      // CreateProcess is Case-Sensitive.
      // For apps with non-ASCII characters, use W-suffixed version of CreateProcess directly
      [DllImport("CoreDll.DLL", SetLastError=true)]
      private static extern int CreateProcess(string imageName,
                                              string cmdLine,
                                              IntPtr lpProcessAttributes,
                                              IntPtr lpThreadAttributes,
                                              int boolInheritHandles,
                                              int dwCreationFlags,
                                              IntPtr lpEnvironment,
                                              IntPtr lpCurrentDir,
                                              byte[] si,
                                              ProcessInfo pi);

      //----------------------------------------
      public static bool CreateProcess(string ExeName,string CmdLine,ProcessInfo pi)
      {
          // Interop siStartInfo is 68 bytes
          if( pi == null ) {
            pi = new ProcessInfo();
          }
          // A zero-filled 128-byte array is passed as the startup-information argument; none of
          // its fields are set.
          byte[] siStartInfo = new byte[128];
          int nRet = CreateProcess(ExeName,CmdLine,IntPtr.Zero,
                                   IntPtr.Zero,0,0,
                                   IntPtr.Zero,
                                   IntPtr.Zero,
                                   siStartInfo,pi);
          // The native call returns nonzero on success; with SetLastError=true, the error code
          // after a failure can be read through Marshal.GetLastWin32Error.
          return(nRet == 0 ? false : true);
      }

      private SysWin32()
      {
         return;
      }
   }
}
