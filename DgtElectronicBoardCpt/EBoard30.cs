/*
 * Wraps a native driver library, loaded from DGTEBDLL.DLL, so .NET code can receive its ten kinds
 * of string callbacks as delegates and can send it position strings, timed messages and settings.
 * Subscribers are combined into one multicast delegate per event kind, either through the event
 * accessors or through AddEvents. AddEvents then passes each combined delegate to the driver and
 * keeps a reference to all of them. RemoveEvents and Dispose register null for every kind and then
 * drop those references. The driver only ever sees the lists as they stood at the last AddEvents
 * call.
 */
using System;
using System.Runtime.InteropServices;
using DgtElectronicBoardCpt;

namespace DgtElectronicBoardCpt
{
	#region Declarations
	/// <summary>
	/// Interface declaration for the IDgtEvents class
	/// events the application must respond to
	/// </summary>
	public interface IDgtEvents
	{
    /// <summary>
    /// Every member takes the driver's string and returns an int. When several implementers are
    /// added, the multicast delegate returns only the last one's value to the driver.
    /// </summary>
    int Scan(string data);
    int NewStatus(string data);
    int NewResult(string data);
    int NewGame(string data);
    int WhiteMoveInput(string data);
    int BlackMoveInput(string data);
    int WhiteMoveNow(string data);
    int BlackMoveNow(string data);
    int StopSetupWTM(string data);
    int StopSetupBTM(string data);
    int StartSetup(string data);
	}
	#endregion
	
	#region EBoard Class
	#region DLL imports
	/// <summary>
	/// The constructor does nothing, so an instance can be created even if the library is missing.
	/// The DLL is loaded on the first imported call, and a missing file then raises
	/// DllNotFoundException from that call.
	/// </summary>
	public class DgtElectronicBoard : IDisposable
	{
		/// <summary>
		/// The ten delegate types share one signature but stay distinct types. Each one is
		/// marshalled as a native function pointer whose string argument arrives as an ANSI string.
		/// </summary>
		public delegate int ScanHandler(string data);
		public delegate int NewGameHandler(string data);
		public delegate int StatusHandler(string data);
		public delegate int WhiteMoveInputHandler(string data);
		public delegate int BlackMoveInputHandler(string data);
		public delegate int WhiteMoveNowHandler(string data);
		public delegate int BlackMoveNowHandler(string data);
		public delegate int StopSetupWTMHandler(string data);
		public delegate int StopSetupBTMHandler(string data);
		public delegate int StartSetupHandler(string data);

		/// <summary>
		/// CharSet.Ansi marshals string arguments as single-byte char pointers, and PreserveSig
		/// returns the native int unchanged. None of the wrappers below reads these results.
		/// </summary>
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterScanFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterScanFunc(ScanHandler scanHandler);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterStatusFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterStatusFunc(StatusHandler statusHandler);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterNewGameFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterNewGameFunc(NewGameHandler newGameHandler);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterWhiteMoveInputFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterWhiteMoveInputFunc(WhiteMoveInputHandler whiteMoveInputHandler);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterWhiteMoveNowFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterWhiteMoveNowFunc(WhiteMoveNowHandler whiteMoveNowHandler);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterBlackMoveInputFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterBlackMoveInputFunc(BlackMoveInputHandler blackMoveInputHandler);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterBlackMoveNowFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterBlackMoveNowFunc(BlackMoveNowHandler BlackMoveNowHandler);

		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterStartSetupFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterStartSetupFunc(StartSetupHandler startSetupHandler);

		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterStopSetupWTMFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterStopSetupWTMFunc(StopSetupWTMHandler stopSetupWTMHandler);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_RegisterStopSetupBTMFunc", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_RegisterStopSetupBTMFunc(StopSetupBTMHandler stopSetupBTMHandler);

		/// <summary>
		/// The message is passed to the driver as an ANSI string, and time is passed through
		/// unchanged.
		/// </summary>
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_DisplayClockMessage", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_DisplayClockMessage(string data, int time);
    
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_WritePosition", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_WritePosition(string data);

		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_EndDisplay", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_EndDisplay(int c);    

		/// <summary>
		/// With no MarshalAs attribute, the bool is marshalled as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_SetAutoRotation", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_SetAutoRotation(bool autorotate);    

		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_ShowDialog", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_ShowDialog(int dummy);    

		[DllImport("DGTEBDLL.DLL", EntryPoint="_DGTDLL_HideDialog", CharSet=CharSet.Ansi, SetLastError=false, ExactSpelling=false, PreserveSig=true)]
		private static extern int _DGTDLL_HideDialog(int dummy);    

		#endregion

		/// <summary>
		/// Each field holds the combined invocation list for one event kind, or null once every
		/// handler has been removed. These are the objects passed to the driver.
		/// </summary>
		private ScanHandler   scanHandler;
		private StatusHandler statusHandler;
		private NewGameHandler newGameHandler;
		private WhiteMoveInputHandler whiteMoveInputHandler;
		private BlackMoveInputHandler blackMoveInputHandler;
		private WhiteMoveNowHandler whiteMoveNowHandler;
		private BlackMoveNowHandler blackMoveNowHandler;    
		private StopSetupWTMHandler stopSetupWTMHandler;
		private StopSetupBTMHandler stopSetupBTMHandler;
		private StartSetupHandler startSetupHandler;
		// The delegates last handed to the driver; they stay referenced while the driver may call
		// them, even after an event's field has been replaced.
		private Delegate[] registeredHandlers;

		#region Handlers events
		/// <summary>
		/// On an instance method, MethodImplOptions.Synchronized locks on this, so adds and removes
		/// made through these accessors are serialized. AddEvents and RemoveEvents use += and -= on
		/// the fields directly instead.
		/// </summary>
		public event ScanHandler OnScan
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{scanHandler =(ScanHandler) Delegate.Combine(scanHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{scanHandler =(ScanHandler) Delegate.Remove(scanHandler, value);}
		}
    
		public event StatusHandler OnStatus
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{statusHandler =(StatusHandler) Delegate.Combine(statusHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{statusHandler =(StatusHandler) Delegate.Remove(statusHandler, value);}
		}
   
		public event NewGameHandler OnNewGame
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{newGameHandler = (NewGameHandler) Delegate.Combine(newGameHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{newGameHandler = (NewGameHandler) Delegate.Remove(newGameHandler, value);}
		}

		public event WhiteMoveInputHandler OnWhiteMoveInput
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{whiteMoveInputHandler = (WhiteMoveInputHandler) Delegate.Combine(whiteMoveInputHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{whiteMoveInputHandler = (WhiteMoveInputHandler) Delegate.Remove(whiteMoveInputHandler, value);}
		}

		public event BlackMoveInputHandler OnBlackMoveInput
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{blackMoveInputHandler = (BlackMoveInputHandler) Delegate.Combine(blackMoveInputHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{blackMoveInputHandler = (BlackMoveInputHandler) Delegate.Remove(blackMoveInputHandler, value);}
		}

		public event WhiteMoveNowHandler OnWhiteMoveNow
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{whiteMoveNowHandler = (WhiteMoveNowHandler) Delegate.Combine(whiteMoveNowHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{whiteMoveNowHandler = (WhiteMoveNowHandler) Delegate.Remove(whiteMoveNowHandler, value);}
		}

		public event BlackMoveNowHandler OnBlackMoveNow
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{blackMoveNowHandler = (BlackMoveNowHandler) Delegate.Combine(blackMoveNowHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{blackMoveNowHandler = (BlackMoveNowHandler) Delegate.Remove(blackMoveNowHandler, value);}
		}

		public event StopSetupWTMHandler OnStopSetupWTM
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{stopSetupWTMHandler = (StopSetupWTMHandler) Delegate.Combine(stopSetupWTMHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{stopSetupWTMHandler = (StopSetupWTMHandler) Delegate.Remove(stopSetupWTMHandler, value);}
		}

		public event StopSetupBTMHandler OnStopSetupBTM
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{stopSetupBTMHandler = (StopSetupBTMHandler) Delegate.Combine(stopSetupBTMHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{stopSetupBTMHandler = (StopSetupBTMHandler) Delegate.Remove(stopSetupBTMHandler, value);}
		}

		/// <summary>
		/// Adding a handler here only changes the field; the driver sees the new list only when
		/// AddEvents passes the field to it again, and keeps calling the list it was given.
		/// </summary>
		public event StartSetupHandler OnStartSetupHandler
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{startSetupHandler =(StartSetupHandler) Delegate.Combine(startSetupHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{startSetupHandler =(StartSetupHandler) Delegate.Remove(startSetupHandler, value);}
		}
		#endregion
		#region Constructor
		public DgtElectronicBoard()
    {
    }
		#endregion
		#region IO
		/// <summary>
		/// Adds one delegate per interface method to each field, then re-registers the full lists
		/// with the driver. Calling it twice with the same object adds each method twice. For
		/// example, Scan then runs twice for every driver call, and a single RemoveEvents removes
		/// one copy from each list. A null ievents throws at the first delegate creation, before
		/// any field changes.
		/// </summary>
		public void AddEvents(IDgtEvents ievents)
		{
      // Each new delegate binds the interface method to the ievents instance. That is why
      // RemoveEvents can later match an equal delegate built from the same object.
      scanHandler += new ScanHandler(ievents.Scan);
      newGameHandler += new NewGameHandler(ievents.NewGame);
      statusHandler += new StatusHandler(ievents.NewStatus);
      whiteMoveInputHandler += new WhiteMoveInputHandler(ievents.WhiteMoveInput);
      whiteMoveNowHandler += new WhiteMoveNowHandler(ievents.WhiteMoveNow);
      blackMoveInputHandler += new BlackMoveInputHandler(ievents.BlackMoveInput);
      blackMoveNowHandler += new BlackMoveNowHandler(ievents.BlackMoveNow);      
      startSetupHandler += new StartSetupHandler(ievents.StartSetup);
      stopSetupWTMHandler += new StopSetupWTMHandler(ievents.StopSetupWTM);
      stopSetupBTMHandler += new StopSetupBTMHandler(ievents.StopSetupBTM);      
      
      // The combined delegate fields are handed to the driver. They must stay alive as long as
      // the driver may call back, or the garbage collector can free a delegate whose native thunk
      // is still in use, so registeredHandlers keeps them even when a field is replaced.
      registeredHandlers = new Delegate[] { scanHandler, newGameHandler, statusHandler, whiteMoveInputHandler,
        blackMoveInputHandler, whiteMoveNowHandler, blackMoveNowHandler, startSetupHandler, stopSetupWTMHandler,
        stopSetupBTMHandler };
      // Registration happens only after registeredHandlers holds the new delegates. A delegate is
      // therefore referenced before the driver can call it, and the array it replaces is no longer
      // needed.
      _DGTDLL_RegisterScanFunc(scanHandler);
      _DGTDLL_RegisterNewGameFunc(newGameHandler);
      _DGTDLL_RegisterStatusFunc(statusHandler);
      _DGTDLL_RegisterWhiteMoveInputFunc(whiteMoveInputHandler);
      _DGTDLL_RegisterBlackMoveInputFunc(blackMoveInputHandler);
      _DGTDLL_RegisterWhiteMoveNowFunc(whiteMoveNowHandler);
      _DGTDLL_RegisterBlackMoveNowFunc(blackMoveNowHandler);
      _DGTDLL_RegisterStartSetupFunc(startSetupHandler);
      _DGTDLL_RegisterStopSetupWTMFunc(stopSetupWTMHandler);
      _DGTDLL_RegisterStopSetupBTMFunc(stopSetupBTMHandler);
		}

		/// <summary>
		/// Detaches one object's methods from the local lists and clears all ten driver
		/// registrations. Any exception is swallowed, including the one raised by a null ievents or
		/// a missing DLL.
		/// </summary>
		public void RemoveEvents(IDgtEvents ievents)
		{
      try
      {
        // Delegate.Remove matches on target and method, so a fresh delegate over the same object
        // finds the earlier one. It removes the last matching entry, and a list with no match is
        // left unchanged.
        scanHandler -= new ScanHandler(ievents.Scan);
        newGameHandler -= new NewGameHandler(ievents.NewGame);
        statusHandler -= new StatusHandler(ievents.NewStatus);
        whiteMoveInputHandler -= new WhiteMoveInputHandler(ievents.WhiteMoveInput);
        whiteMoveNowHandler -= new WhiteMoveNowHandler(ievents.WhiteMoveNow);
        blackMoveInputHandler -= new BlackMoveInputHandler(ievents.BlackMoveInput);
        blackMoveNowHandler -= new BlackMoveNowHandler(ievents.BlackMoveNow);      
        startSetupHandler -= new StartSetupHandler(ievents.StartSetup);
        stopSetupWTMHandler -= new StopSetupWTMHandler(ievents.StopSetupWTM);
        stopSetupBTMHandler -= new StopSetupBTMHandler(ievents.StopSetupBTM);      

        // The driver is cleared for every kind, even when other subscribers remain in the fields.
        // Those subscribers receive nothing until AddEvents registers the lists again.
        _DGTDLL_RegisterScanFunc(null);
        _DGTDLL_RegisterNewGameFunc(null);
        _DGTDLL_RegisterStatusFunc(null);
        _DGTDLL_RegisterWhiteMoveInputFunc(null);
        _DGTDLL_RegisterBlackMoveInputFunc(null);
        _DGTDLL_RegisterWhiteMoveNowFunc(null);
        _DGTDLL_RegisterBlackMoveNowFunc(null);
        _DGTDLL_RegisterStartSetupFunc(null);
        _DGTDLL_RegisterStopSetupWTMFunc(null);
        _DGTDLL_RegisterStopSetupBTMFunc(null);
        // The references are dropped only after the driver has been told null, so no registered
        // delegate can be collected while the driver still holds it.
        registeredHandlers = null;
      }
      catch
      {
      }
    }
    /// <summary>
    /// The string is sent to the driver as ANSI text, and its format is left to the driver.
    /// </summary>
    public void WritePosition(string fen)
    {
      _DGTDLL_WritePosition(fen);
    }
    /// <summary>
    /// Both arguments go to the driver unchanged.
    /// </summary>
    public void DisplayClockMessage (string message,int time)
    {
      _DGTDLL_DisplayClockMessage(message, time);
    }
    /// <summary>
    /// The driver call always receives a fixed 0 as its argument.
    /// </summary>
    public void EndDisplay()
    {
      _DGTDLL_EndDisplay(0);
    }
    /// <summary>
    /// Passes the flag through as a Win32 BOOL.
    /// </summary>
    public void SetAutoRotation(bool autoRotate)
    {
      _DGTDLL_SetAutoRotation(autoRotate);
    }
    /// <summary>
    /// Passes the fixed argument 0 and ignores the int the driver returns.
    /// </summary>
    public void ShowDialog()
    {
      _DGTDLL_ShowDialog(0);
    }
    /// <summary>
    /// Like ShowDialog, passes 0 and ignores the driver's result.
    /// </summary>
    public void HideDialog()
    {
      _DGTDLL_HideDialog(0);
    }
    #endregion   
		#region IDisposable Members

    /// <summary>
    /// Every callback is unregistered in the driver, so a disposed board is never called back.
    /// </summary>
    public void Dispose()
    {
      // Unlike RemoveEvents, this has no try/catch, so a driver or loading exception propagates to
      // the caller. The handler fields keep their subscribers, so a later AddEvents would register
      // them again. Calling Dispose more than once just repeats the null registrations.
      _DGTDLL_RegisterScanFunc(null);
      _DGTDLL_RegisterNewGameFunc(null);
      _DGTDLL_RegisterStatusFunc(null);
      _DGTDLL_RegisterWhiteMoveInputFunc(null);
      _DGTDLL_RegisterBlackMoveInputFunc(null);
      _DGTDLL_RegisterWhiteMoveNowFunc(null);
      _DGTDLL_RegisterBlackMoveNowFunc(null);
      _DGTDLL_RegisterStartSetupFunc(null);
      _DGTDLL_RegisterStopSetupWTMFunc(null);
      _DGTDLL_RegisterStopSetupBTMFunc(null);
      // As in RemoveEvents, the references are released only after every registration has been
      // cleared.
      registeredHandlers = null;
    }

		#endregion
	}
	#endregion
}
