/*
 * Static helpers that check for, kill and launch processes through System.Diagnostics.Process,
 * looking them up by name or by id.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace SimpleControls
{
  public class SimpleProcess
  {
    public static bool Exists(string processName)
    {
      Process[] ps;
      ps = Process.GetProcessesByName(processName);
      return (ps != null && ps.Length > 0);
    }

    public static bool Exists(int processId)
    {
      Process p = null;
      try
      {
        // GetProcessById throws ArgumentException when no process has this id; catching it leaves
        // p null, so the result is false.
        p = Process.GetProcessById(processId);
      }
      catch(ArgumentException)
      {
      }

      return (p != null);
    }

    public static void KillProcessesByName(string processName)
    {
      Process[] ps;
      ps = Process.GetProcessesByName(processName);
      if(ps != null)
      {
        // Kills every process matching the name, with no exception handling around each Kill.
        for(int i=0; i<ps.Length; i++)
          ps[i].Kill();
      }      
    }

    public static void KillProcessesById(int processId)
    {
      Process p = null;
      try
      {
        p = Process.GetProcessById(processId);
        if(p != null)
          p.Kill();
      }
      catch(ArgumentException)
      {
      }
    }

    public static void StartProcess(string fileName)
    {
      if(File.Exists(fileName))
      {
        Process proc = new Process();
        proc.StartInfo.FileName = fileName;
        proc.StartInfo.Verb = "Open";
        proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
        proc.Start();
        // Dispose only frees this Process object's resources; the started program keeps running.
        proc.Dispose();
      }
    }
  }
}
