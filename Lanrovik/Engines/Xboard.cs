/*
 * Runs an external chess engine as a child process and talks to it with the text Xboard protocol.
 * Start launches the executable with standard input and output redirected and hands the output to
 * a ThreadedReader, which calls processRow for each line it reads. processRow offers each line to
 * a CommandManager of regular-expression commands, and any line no command takes is raised as
 * EngineInfo. The control methods write protocol words to the engine's standard input, and only
 * while the process is running. Command patterns come from XboardInterface configuration sections
 * or from AddCommand, and each raises an engine event that AddEvents wires to an
 * IChessEngineEvents listener.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Lanrovik.Threading;

namespace Lanrovik.Engines
{
    /// <summary>
    /// ChessEngine implementation for the Xboard interface. 
    /// Also used for WinBoard and UCI.
    /// </summary>
    public class Xboard : IThreadedReaderEvents, IChessEngine, IDisposable
    {
	/// <summary>
	/// Per-run state: Start creates these four and Stop sets all of them back to null, so a
	/// non-null coEngine means Start has run since the last Stop.
	/// </summary>
	private Process coEngine;
	private ProcessStartInfo coInfo;
	private ConsoleReader coReader;
	private ThreadedReader coThread;
	private CommandManager coManager;

	private string coFilename;
	private string coDirectory;
	private string coCommandLine;

	/// <summary>
	/// True between a sent post/analyze and the matching nopost/exit. Analyze keeps it in step with
	/// what was written and Stop clears it.
	/// </summary>
	private bool coAnalyzing;

	public string CommandLine
	{
	    // Passed as the process Arguments. The constructor sets it to "xboard", and the config can
	    // replace that when appconfig is set.
	    set { coCommandLine = value; }
	    get { return coCommandLine; }
	}

	public string Filename
	{
	    set 
	    { 
		coFilename = value; 
		// The working directory is derived from the path, so setting Filename also moves the
		// directory. For example, "C:\engines\crafty.exe" gives "C:\engines", and a bare
		// "crafty.exe" gives an empty string.
		coDirectory = Path.GetDirectoryName(coFilename); 
	    }
	    get { return coFilename; }
	}

	/// <summary>
	/// Each event has its own delegate type, but all share the (sender, EventArgs) shape.
	/// EngineInfo raised from processRow carries a ChessEventArgs that holds the raw line.
	/// </summary>
	public delegate void MoveEventHandler(object sender, EventArgs e);
	public event MoveEventHandler EngineMove;

	public delegate void AnalysisEventHandler(object sender, EventArgs e);
	public event AnalysisEventHandler EngineAnalysis;

	public delegate void ErrorEventHandler(object sender, EventArgs e);
	public event ErrorEventHandler EngineError;

	public delegate void InfoEventHandler(object sender, EventArgs e);
	public event InfoEventHandler EngineInfo;

	public delegate void ResultsEventHandler(object sender, EventArgs e);
	public event ResultsEventHandler EngineResults;

	public delegate void OfferDrawEventHandler(object sender, EventArgs e);
	public event OfferDrawEventHandler EngineOfferDraw;

	public delegate void IllegalMoveEventHandler(object sender, EventArgs e);
	public event IllegalMoveEventHandler EngineIllegalMove;

	public delegate void TellOpponentEventHandler(object sender, EventArgs e);
	public event TellOpponentEventHandler EngineTellOpponent;

	public delegate void TellOthersEventHandler(object sender, EventArgs e);
	public event TellOthersEventHandler EngineTellOthers;

	public delegate void TellAllEventHandler(object sender, EventArgs e);
	public event TellAllEventHandler EngineTellAll;

	public delegate void TellUserEventHandler(object sender, EventArgs e);
	public event TellUserEventHandler EngineTellUser;

	public delegate void TellUserErrorEventHandler(object sender, EventArgs e);
	public event TellUserErrorEventHandler EngineTellUserError;

	public delegate void TellIcsEventHandler(object sender, EventArgs e);
	public event TellIcsEventHandler EngineTellIcs;

	public delegate void TellIcsNoAliasEventHandler(object sender, EventArgs e);
	public event TellIcsNoAliasEventHandler EngineTellIcsNoAlias;

	public delegate void AskUserEventHandler(object sender, EventArgs e);
	public event AskUserEventHandler EngineAskUser;

	/// <summary>
	/// Set by the first Dispose so that later calls, including the finalizer, do nothing.
	/// </summary>
	private bool disposed = false;

	public Xboard(IChessEngineEvents ievents, bool appconfig)
	{
            coCommandLine = "xboard";
            // Subscribing the listener first means the events below are not null when their Invoke
            // methods are bound. Each Command captures the invocation list as it stands at this
            // point, because delegates are immutable, so later AddEvents or RemoveEvents calls do
            // not change what these commands call.
            AddEvents(ievents);

	    // Without appconfig no commands are loaded, so processRow reports every engine line
	    // through EngineInfo until AddCommand adds patterns.
	    coManager = new CommandManager(this);

	    if(appconfig)
	    {
	    IDictionary path = ConfigurationSettings.GetConfig("XboardInterface/Path") as IDictionary;
	    // The "value" entry of the Path section is required here. The CommandLine section is
	    // optional and keeps "xboard" when it is missing or empty.
	    Filename = (string) path["value"];
	    IDictionary cmdList = ConfigurationSettings.GetConfig("XboardInterface/CommandLine") as IDictionary;
	    if(cmdList != null && cmdList.Count > 0)
		coCommandLine = (string) cmdList["value"];

	    // Commands are added to coManager in the order of these calls. The second argument is
	    // passed through unchanged as the Command's isCommand flag: false for results, draw offers
	    // and analysis, true for the rest.
	    ConfigureCommand("EngineMove", true, new Command.ConsumerEventHandler(EngineMove.Invoke));
	    ConfigureCommand("EngineIllegalMove", true, new Command.ConsumerEventHandler(EngineIllegalMove.Invoke));
	    ConfigureCommand("EngineError", true, new Command.ConsumerEventHandler(EngineError.Invoke));
	    ConfigureCommand("EngineResults", false, new Command.ConsumerEventHandler(EngineResults.Invoke));
	    ConfigureCommand("EngineOfferDraw", false, new Command.ConsumerEventHandler(EngineOfferDraw.Invoke));
	    ConfigureCommand("EngineInfo", true, new Command.ConsumerEventHandler(EngineInfo.Invoke));
	    ConfigureCommand("EngineTellOthers", true, new Command.ConsumerEventHandler(EngineTellOthers.Invoke));
	    ConfigureCommand("EngineTellAll", true, new Command.ConsumerEventHandler(EngineTellAll.Invoke));
	    ConfigureCommand("EngineTellUser", true, new Command.ConsumerEventHandler(EngineTellUser.Invoke));
	    ConfigureCommand("EngineTellUserError", true, new Command.ConsumerEventHandler(EngineTellUserError.Invoke));
	    ConfigureCommand("EngineAskUser", true, new Command.ConsumerEventHandler(EngineAskUser.Invoke));
	    ConfigureCommand("EngineTellIcs", true, new Command.ConsumerEventHandler(EngineTellIcs.Invoke));
	    ConfigureCommand("EngineAnalysis", false, new Command.ConsumerEventHandler(EngineAnalysis.Invoke));
	    }
	}


//Loads the regular expressions of a config section as commands.
private void ConfigureCommand(string section, bool isCommand, Command.ConsumerEventHandler cmd)
{
    NameValueCollection children = 
        ConfigurationSettings.GetConfig(
		String.Format("XboardInterface/{0}", section)) as NameValueCollection;
    // Every entry in the section becomes a separate command with the same handler. The entry's key
    // is ignored; only its value, the pattern, is used.
    for(int i = 0; i < children.Count;i++)
    {
	string pattern = children.Get(i);
	coManager.Add(new Command(pattern, RegexOptions.Compiled, isCommand, cmd));
    }
}

//Adds a command with the given regular expression for the event of that name.
public bool AddCommand(string commandName, string regularEx)
{
    // Each call adds regularEx once more. Any other name returns false, EngineTellOpponent and
    // EngineTellIcsNoAlias included.
    bool added = false;
    // The delegate is bound to the event's invocation list at the time of the call, just as in the
    // constructor, so listeners added later are not reached through this command.
    switch(commandName)
    {
    	case "EngineMove":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineMove.Invoke)));
    		added = true;
    		break;
    	case "EngineIllegalMove":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineIllegalMove.Invoke)));
    		added = true;
    		break;
    	case "EngineError":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineError.Invoke)));
    		added = true;
    		break;
    	case "EngineResults":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, false, new Command.ConsumerEventHandler(EngineResults.Invoke)));
    		added = true;
    		break;
    	case "EngineOfferDraw":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, false, new Command.ConsumerEventHandler(EngineOfferDraw.Invoke)));
    		added = true;
    		break;
    	case "EngineInfo":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineInfo.Invoke)));
    		added = true;
    		break;
    	case "EngineTellOthers":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellOthers.Invoke)));
    		added = true;
    		break;
    	case "EngineTellAll":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellAll.Invoke)));
    		added = true;
    		break;
    	case "EngineTellUser":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellUser.Invoke)));
    		added = true;
    		break;
    	case "EngineTellUserError":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellUserError.Invoke)));
    		added = true;
    		break;
    	case "EngineAskUser":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineAskUser.Invoke)));
    		added = true;
    		break;
    	case "EngineTellIcs":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellIcs.Invoke)));
    		added = true;
    		break;
    	case "EngineAnalysis":
    		coManager.Add(new Command(regularEx, RegexOptions.Compiled, false, new Command.ConsumerEventHandler(EngineAnalysis.Invoke)));
    		added = true;
    		break;
    }
    return added;
}

	/// <summary>
	/// Runs only when Dispose was never called, and it still calls Stop. Filename and the directory
	/// are not cleared on this path.
	/// </summary>
	~Xboard()
	{
	    Dispose(false);
	}

	/// <summary>
	/// Called with one row per engine output line, and only the first value, the line text, is
	/// read. Handlers run on whichever thread calls this method. It returns true in every case.
	/// </summary>
	public bool processRow(IList oColumnNames, IList oValues)
	{
	    string xboardCommand = (string) oValues[0];
	    if(!coManager.Process(xboardCommand))
	    {//whitout any grammar, process as command info.
		if(EngineInfo != null)
		{
		    ChessEventArgs ce = new ChessEventArgs(xboardCommand);
		    EngineInfo(this, ce);
		}
	    }
	    return true;
	}

	/// <summary>
	/// These reader hooks do nothing, so processRow is the only place where engine output is acted
	/// on.
	/// </summary>
	public void beginProducer()
	{
	}

	public void endProducer(int count)
	{
	}

	public void finished()
	{
	}

	public void beginConsumer()
	{
	}

	public void endConsumer(int count)
	{
	}

	/// <summary>
	/// Nothing happens when a process is already running. Otherwise a new Process, reader and
	/// thread replace any left over from an earlier run.
	/// </summary>
	public void Start()
	{
	    //XXX: is the engine running?
	    if(!IsRunning())
	    {
		coEngine = new Process();
		coInfo = new ProcessStartInfo();

		coReader = new ConsoleReader(coEngine);
		
		//XXX: connecting ThreadedReader to process info.
		coThread = new ThreadedReader(coReader);
		coThread.addEvents(this);

		coInfo.FileName = coFilename;
		coInfo.WorkingDirectory = coDirectory;
		coInfo.Arguments = coCommandLine;

		// Only input and output are redirected; standard error is not read. UseShellExecute must
		// be false for the redirection to work.
		coInfo.RedirectStandardInput = true;
		coInfo.RedirectStandardOutput = true;
		coInfo.UseShellExecute = false;
		coInfo.CreateNoWindow = true;

		coEngine.StartInfo = coInfo;
		// Reading starts after this line, once the redirected output stream exists.
		coEngine.Start();

		//XXX: start reading from process StdOut
		coThread.start();
	    }
	}

	public void Stop()
	{
	    try
	    {
		if(IsRunning() && coEngine != null)
		{
		    // Sends nopost and exit first if analysis is on, so the engine leaves analyze mode
		    // before it receives quit.
		    Analyze(false);
		    // XXX: is not nice to use kill, is better
		    //		try to quit gracefully writing "quit"
		    //		to the Xboard interface.
		    coEngine.StandardInput.WriteLine("quit");
		    coEngine.StandardInput.Flush();
		    // The engine gets a second to act on quit; Kill runs only if it has not exited by then.
		    if(!coEngine.WaitForExit(1000))
		    {
		        coEngine.Kill();
		    }
		}
	    }
	    catch(Exception)
	    {
	    }
	    finally
	    {
		// These are cleared even when quit or Kill throws, so IsRunning reports false afterwards
		// and Start can launch a new process that is not analyzing.
		coAnalyzing = false;
		coEngine = null;
		coInfo = null;
		coReader = null;
		coThread = null;
	    }
	}

	public void NewGame()
	{
	    if(IsRunning())
	    {
		// "new" is the protocol command that resets the engine to the starting position.
		coEngine.StandardInput.WriteLine("new");
		coEngine.StandardInput.Flush();
	    }
	}

	public void Ponder(bool turnOn)
	{
	    if(IsRunning())
	    {
		// In the protocol, "hard" turns pondering on and "easy" turns it off.
		if(turnOn)
		    coEngine.StandardInput.WriteLine("hard");
		else
		    coEngine.StandardInput.WriteLine("easy");

		coEngine.StandardInput.Flush();
	    }
	}

	public void Force()
	{
	    if(IsRunning())
	    {
		// After "force" the engine only records the moves it is sent and does not reply with moves
		// of its own.
		coEngine.StandardInput.WriteLine("force");
		coEngine.StandardInput.Flush();
	    }
	}

	// Analyze on, Analyze off for the Xboard interface.
	// is actually: post/analyze, nopost/exit, respectively
	// post = enable thinking output.
	// analyze = start thinking.
	public void Analyze(bool turnOn)
	{
	    if(IsRunning())
	    {
		// Repeated calls with the same value send nothing. Here coAnalyzing changes only while
		// the engine runs; Stop clears it.
		if(coAnalyzing && !turnOn)
		{
		    // The flag is cleared before the writes, so it reads false even if a write throws. On
		    // the turn-on path it is set only after the writes and the flush succeed.
		    coAnalyzing = false;
		    coEngine.StandardInput.WriteLine("nopost");
		    coEngine.StandardInput.WriteLine("exit");
		    coEngine.StandardInput.Flush();
		}
		else if(turnOn && !coAnalyzing)
		{
		    coEngine.StandardInput.WriteLine("post");
		    coEngine.StandardInput.WriteLine("analyze");
		    coEngine.StandardInput.Flush();
		    coAnalyzing = true;
		}
	    }
	}

	public void AddEvents(IChessEngineEvents ievents)
	{
	    // Each of the fifteen events gets the matching listener method. Calling this twice with
	    // the same listener subscribes it twice.
	    EngineMove += new MoveEventHandler(ievents.MakeMove);
	    EngineAnalysis += new AnalysisEventHandler(ievents.Analysis);
	    EngineError += new ErrorEventHandler(ievents.Error);
	    EngineInfo += new InfoEventHandler(ievents.Information);
	    EngineResults += new ResultsEventHandler(ievents.Results);
	    EngineOfferDraw += new OfferDrawEventHandler(ievents.OfferDraw);
	    EngineIllegalMove += new IllegalMoveEventHandler(ievents.IllegalMove);
	    EngineTellOpponent += new TellOpponentEventHandler(ievents.TellOpponent);
	    EngineTellOthers += new TellOthersEventHandler(ievents.TellOthers);
	    EngineTellAll += new TellAllEventHandler(ievents.TellAll);
	    EngineTellUser += new TellUserEventHandler(ievents.TellUser);
	    EngineTellUserError += new TellUserErrorEventHandler(ievents.TellUserError);
	    EngineTellIcs += new TellIcsEventHandler(ievents.TellIcs);
	    EngineTellIcsNoAlias += new TellIcsNoAliasEventHandler(ievents.TellIcsNoAlias);
	    EngineAskUser += new AskUserEventHandler(ievents.AskUser);
	}

	public void RemoveEvents(IChessEngineEvents ievents)
	{
	    // This works with new delegate objects because delegates compare equal when their target
	    // and method match. Removing a listener that was never added does nothing.
	    EngineMove -= new MoveEventHandler(ievents.MakeMove);
	    EngineAnalysis -= new AnalysisEventHandler(ievents.Analysis);
	    EngineError -= new ErrorEventHandler(ievents.Error);
	    EngineInfo -= new InfoEventHandler(ievents.Information);
	    EngineResults -= new ResultsEventHandler(ievents.Results);
	    EngineOfferDraw -= new OfferDrawEventHandler(ievents.OfferDraw);
	    EngineIllegalMove -= new IllegalMoveEventHandler(ievents.IllegalMove);
	    EngineTellOpponent -= new TellOpponentEventHandler(ievents.TellOpponent);
	    EngineTellOthers -= new TellOthersEventHandler(ievents.TellOthers);
	    EngineTellAll -= new TellAllEventHandler(ievents.TellAll);
	    EngineTellUser -= new TellUserEventHandler(ievents.TellUser);
	    EngineTellUserError -= new TellUserErrorEventHandler(ievents.TellUserError);
	    EngineTellIcs -= new TellIcsEventHandler(ievents.TellIcs);
	    EngineTellIcsNoAlias -= new TellIcsNoAliasEventHandler(ievents.TellIcsNoAlias);
	    EngineAskUser -= new AskUserEventHandler(ievents.AskUser);
	}

	public void Move(string move)
	{
	    if(IsRunning())
	    {
		// The text is written unchanged, so the caller must give the move in notation the engine
		// accepts.
		coEngine.StandardInput.WriteLine(move);
		coEngine.StandardInput.Flush();
	    }
	}

	public void SetBoard(string fen)
	{
	    if(IsRunning())
	    {
		// Sends the protocol's "setboard" command followed by the FEN string. Nothing is sent
		// while the engine is stopped.
		coEngine.StandardInput.WriteLine("setboard " + fen);
		coEngine.StandardInput.Flush();
	    }
	}

	public bool IsRunning()
	{
	    bool r = false;

	    //XXX: if coEngine is not null, so the process may
	    //	   exist and in case it doesn't, set to "not running".
	    if(coEngine != null)
	    {
		// A process that has exited on its own reports false here even before Stop has cleared
		// coEngine.
		r = !coEngine.HasExited;
	    }

	    return r;
	}

	public bool IsAnalyzing()
	{
	    // Reads only the local flag and never asks the engine.
	    return coAnalyzing;
	}

	public void Dispose()
	{
	    Dispose(true);
	    // The finalizer is not needed after an explicit Dispose, which has already run Stop.
	    GC.SuppressFinalize(this);
	}

	private void Dispose(bool disposing)
	{
	    if(!this.disposed)
	    {
		if(disposing)
		{
		    coFilename = null;
		    coDirectory = null;
		}

		// Stop runs on both paths, so the engine process is shut down whether Dispose was called
		// directly or by the finalizer.
		Stop();
		this.disposed = true;
	    }
	}
    }
}
