/*
 * Appends text to a file through a single StreamWriter, optionally putting the current local time
 * before each write. The constructor, the LogFile setter and Open() all go through Open(string),
 * which closes any existing writer before opening the new path in append mode. Close releases the
 * writer, and the finalizer calls Close if it was never called. Every Write and WriteLine overload
 * expects an open writer, so IsReady should be true before logging.
 */
using System;
using System.IO;

namespace SimpleControls
{
  public class SimpleFileLog
  {
    public string LogFile
    {
      get
      {
        return _logFile;
      }
      set
      {
        // Switching files closes the current writer first, so the old file is released before the
        // new one is opened.
        if(IsReady)
          Close();
        Open(value);
      }
    }

    public bool IsReady
    {
      get
      {
        return (_sw != null);
      }
    }

    private string _logFile = null;
    private StreamWriter _sw = null;

    public bool AutoLogTime
    {
      get
      {
        return _autoLogTime;
      }
      set
      {
        _autoLogTime = value;
      }
    }
    /// <summary>
    /// Defaults to true, so every write starts with a timestamp unless this is turned off.
    /// </summary>
    private bool _autoLogTime = true;

    public SimpleFileLog() { }

    public SimpleFileLog(string logFile)
    {
			Open(logFile);
		}

    ~SimpleFileLog()
    {
      Close();
    }

    /// <summary>
    /// Reopens the most recently assigned path, for example after Close.
    /// </summary>
    public void Open()
    {
      Open(_logFile);
    }

    public void Open(string logFile)
    {
			if(_sw != null)
				Close();

			_logFile = logFile;
			_sw = File.AppendText(_logFile);
			// AutoFlush pushes each write to the file at once, so entries already written stay in
			// the file even if Close is never reached.
			_sw.AutoFlush = true;
    }

    public void Close()
    {
      if(_sw != null)
      {
        try
        {
          _sw.Close();
        }
        catch {}
        finally
        {
          // The writer is dropped in finally even if closing threw, so IsReady turns false and a
          // later Open starts fresh.
          _sw = null;
        }
      }
    }

    /// <summary>
    /// The timestamp is DateTime.Now in the current culture's default format, followed by " - ".
    /// </summary>
    protected void WriteTime()
    {
      _sw.Write(
        String.Format("{0} - ",	DateTime.Now.ToString())
      );
    }

    /// <summary>
    /// The timestamp is added per call, not per line: Write("a") then WriteLine("b") gives "time -
    /// atime - b" on one line.
    /// </summary>
    public void Write(string text)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.Write(text);
    }

    public void WriteLine(string text)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.WriteLine(text);
    }

    /// <overloads>Writes the text representation of the specified arguments using the specified format information. </overloads>
    public void Write(string format, object arg0)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.Write(format, arg0);
    }

    public void WriteLine(string format, object arg0)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.WriteLine(format, arg0);
    }

    public void Write(string format, object arg0, object arg1)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.Write(format, arg0, arg1);
    }

    public void WriteLine(string format, object arg0, object arg1)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.WriteLine(format, arg0, arg1);
    }

    public void Write(string format, object arg0, object arg1, object arg2)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.Write(format, arg0, arg1, arg2);
    }

    public void WriteLine(string format, object arg0, object arg1, object arg2)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.WriteLine(format, arg0, arg1, arg2);
    }


    public void Write(string format, params object[] args)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.Write(format, args);
    }

    public void WriteLine(string format, params object[] args)
    {
      if(_autoLogTime)
        WriteTime();

      _sw.WriteLine(format, args);
    }
  }
}
