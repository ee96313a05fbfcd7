namespace Lanrovik.Engines {
  using System;
  using System.Collections;
  using System.Collections.Specialized;
  using System.Configuration;
  using System.Diagnostics;
  using System.IO;
  using System.Runtime.CompilerServices;
  using System.Text.RegularExpressions;
  using Lanrovik.Threading;
  
  //
  // UCIboard engine interface.
  //
  public class UCIboard :
    IThreadedReaderEvents, IChessEngine, IDisposable
  {
    // The engine process.
    private System.Diagnostics.Process coEngine;
    
    // Engine information.
    private System.Diagnostics.ProcessStartInfo coInfo;

    // The reader for stdin and stdout.
    private ConsoleReader coReader;
    
    // The output thread.
    private ThreadedReader coThread;
    
    // Engine command manager.
    private CommandManager coManager;
    
    // Engine executable.
    private string coFilename;
    
    // Engine directory.
    private string coDirectory;

    private string coCommandLine;

    // Is the engine in analysis mode.
    private bool coAnalyzing;

    // Event handlers.
    public delegate void AnalysisEventHandler(object sender, System.EventArgs e);
    public delegate void AskUserEventHandler(object sender, System.EventArgs e);
    public delegate void ErrorEventHandler(object sender, System.EventArgs e);
    public delegate void IllegalMoveEventHandler(object sender, System.EventArgs e);
    public delegate void InfoEventHandler(object sender, System.EventArgs e);
    public delegate void MoveEventHandler(object sender, System.EventArgs e);
    public delegate void OfferDrawEventHandler(object sender, System.EventArgs e);
    public delegate void ResultsEventHandler(object sender, System.EventArgs e);
    public delegate void TellAllEventHandler(object sender, System.EventArgs e);
    public delegate void TellIcsEventHandler(object sender, System.EventArgs e);
    public delegate void TellIcsNoAliasEventHandler(object sender, System.EventArgs e);
    public delegate void TellOpponentEventHandler(object sender, System.EventArgs e);
    public delegate void TellOthersEventHandler(object sender, System.EventArgs e);
    public delegate void TellUserErrorEventHandler(object sender, System.EventArgs e);
    public delegate void TellUserEventHandler(object sender, System.EventArgs e);

    //
    // Gets or sets the engine command line arguments.
    //
    public string CommandLine {
      get { return coCommandLine; }
      set { coCommandLine = value; }
    }
    
    //
    // Gets or sets the path to the engine's executable.
    //
    public string Filename {
      get { return coFilename; }
      
      set {
        // The directory is derived from the path and used as the engine's working directory in
        // Start. For example, "C:\engines\engine.exe" gives "C:\engines". A path with no directory
        // part gives an empty string, and a null path gives null.
        coFilename = value;
        coDirectory = Path.GetDirectoryName(coFilename);
      }
    }

    //
    // Registered for an "engine move" event.
    //
    public event MoveEventHandler EngineMove;
    
    //
    // Registered for an "engine analysis" event.
    //
    public event AnalysisEventHandler EngineAnalysis;
    
    //
    // Registered for an "engine error" event.
    //
    public event ErrorEventHandler EngineError;
    
    //
    // Registered for an "engine information" event.
    //
    public event InfoEventHandler EngineInfo;
    
    //
    // Registered for an "engine result" event.
    //
    public event ResultsEventHandler EngineResults;
    
    //
    // Registered for an "engine offers draw" event.
    //
    public event OfferDrawEventHandler EngineOfferDraw;
    
    //
    // Registered for an "engine illegal move" event.
    //
    public event IllegalMoveEventHandler EngineIllegalMove;
    
    //
    // Registered for an "engine direct communication" event.
    //
    public event TellOpponentEventHandler EngineTellOpponent;
    
    //
    // Registered for an "engine communication with other programs" event.
    //
    public event TellOthersEventHandler EngineTellOthers;
    
    //
    // Registered for an "engine communication with all interfaces"
    // event.
    //
    public event TellAllEventHandler EngineTellAll;

    //
    // Registered for an "engine tell command" event.
    //
    public event TellUserEventHandler EngineTellUser;

    //
    // Registered for an "engine tell error" event.
    //
    public event TellUserErrorEventHandler EngineTellUserError;
    
    //
    // Registered for an "engine ask for user input" event.
    //
    public event AskUserEventHandler EngineAskUser;
    
    //
    // Registered for an "engine tell ics" event.
    //
    public event TellIcsEventHandler EngineTellIcs;
    
    //
    // Registered for an "engine tell ics no alias" event.
    //
    public event TellIcsNoAliasEventHandler EngineTellIcsNoAlias;
    
    //
    // Construct a new instance of the "Xboard" chess engine interface.
    // The appconfig flag indicates whether the user is using the
    // application's configuration file for engine communication.
    //
    public UCIboard(IChessEngineEvents ievents, bool appconfig) {
      coCommandLine = "xboard";
      
      // This must run before the ConfigureCommand calls below. Creating a ConsumerEventHandler
      // from an event copies that event's current invocation list. If the event has no handlers,
      // the creation throws. Handlers added later through AddEvents, or removed through
      // RemoveEvents, do not reach commands already added.
      AddEvents(ievents);

      coManager = new CommandManager(this);
      
      if (appconfig) {
        // Setup path to engine.
        IDictionary dict = ConfigurationSettings.GetConfig("UCIInterface/Path") as IDictionary;
        // Configuration returns strings, so the executable path is read as a string. Assigning
        // through Filename rather than the field also sets the working directory.
        Filename = (string)dict["value"];
        
        // Setup command line arguments for engine.
        dict = ConfigurationSettings.GetConfig("UCIInterface/CommandLine") as IDictionary;
        // The command line section is optional. When it is absent or empty, the default of
        // "xboard" set above stays in place.
        if (dict != null && dict.Count > 0) {
          coCommandLine = (string)dict["value"];
        }

        // Populate the engine command matcher with commands that the
        // Xboard interface understands.
        // First the engine commands.
        ConfigureCommand("EngineMove", true, new Command.ConsumerEventHandler(EngineMove));
        ConfigureCommand("EngineIllegalMove", true, new Command.ConsumerEventHandler(EngineIllegalMove));
        ConfigureCommand("EngineError", true, new Command.ConsumerEventHandler(EngineError));
        ConfigureCommand("EngineResults", false, new Command.ConsumerEventHandler(EngineResults));
        ConfigureCommand("EngineOfferDraw", false, new Command.ConsumerEventHandler(EngineOfferDraw));
        ConfigureCommand("EngineInfo", true, new Command.ConsumerEventHandler(EngineInfo));
        ConfigureCommand("EngineTellOthers", true, new Command.ConsumerEventHandler(EngineTellOthers));
        ConfigureCommand("EngineTellAll", true, new Command.ConsumerEventHandler(EngineTellAll));
        ConfigureCommand("EngineTellUser", true, new Command.ConsumerEventHandler(EngineTellUser));
        ConfigureCommand("EngineTellUserError", true, new Command.ConsumerEventHandler(EngineTellUserError));
        ConfigureCommand("EngineAskUser", true, new Command.ConsumerEventHandler(EngineAskUser));
        ConfigureCommand("EngineTellIcs", true, new Command.ConsumerEventHandler(EngineTellIcs));
        ConfigureCommand("EngineAnalysis", false, new Command.ConsumerEventHandler(EngineAnalysis));
      }
      
    }
    
    //
    // Helper method to read command information from the application's
    // configuration file.  The command is added to the engine command matcher.
    //
    private void ConfigureCommand(string section, bool isCommand, Command.ConsumerEventHandler cmd) {
      // Every value in the section is treated as one regular expression. Each value becomes its
      // own Command that shares the same handler and isCommand flag. For example, a section with
      // three values adds three commands.
      NameValueCollection list =
        ConfigurationSettings.GetConfig("XboardInterface/" + 
                                        section) as NameValueCollection;
      for (int i = 0; i < list.Count; i++) {
        string regularExSetting = list.Get(i);
        coManager.Add(new Command(regularExSetting, RegexOptions.Compiled, isCommand, cmd));
      }
    }
    
    // 
    // For user defined engine commands that the application does not
    // natively support this method allows users to add the command to
    // the engine command matcher.  A regular expression must be provided
    // that will allow the command interface to extract the relevant
    // information.  This information will then be made accessible to
    // the user by processing the event that is associated with the
    // command.
    //
    public bool AddCommand(string commandName, string regularEx) {
      bool retValue = false;
      switch (commandName) {
        case "EngineMove":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineMove)));
          retValue = true;
          break;
        case "EngineIllegalMove":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineIllegalMove)));
          retValue = true;
          break;
        case "EngineError":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineError)));
          retValue = true;
          break;
        case "EngineResults":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, false, new Command.ConsumerEventHandler(EngineResults)));
          retValue = true;
          break;
        case "EngineOfferDraw":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, false, new Command.ConsumerEventHandler(EngineOfferDraw)));
          retValue = true;
          break;
        case "EngineInfo":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineInfo)));
          retValue = true;
          break;
        case "EngineTellOthers":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellOthers)));
          retValue = true;
          break;
        case "EngineTellAll":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellAll)));
          retValue = true;
          break;
        case "EngineTellUser":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellUser)));
          retValue = true;
          break;
        case "EngineTellUserError":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellUserError)));
          retValue = true;
          break;
        case "EngineAskUser":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineAskUser)));
          retValue = true;
          break;
        case "EngineTellIcs":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, true, new Command.ConsumerEventHandler(EngineTellIcs)));
          retValue = true;
          break;
        case "EngineAnalysis":
          coManager.Add(new Command(regularEx, RegexOptions.Compiled, false, new Command.ConsumerEventHandler(EngineAnalysis)));
          retValue = true;
          break;
      }
      return retValue;
    }
    
    //
    // Deconstruct this instance of the engine interface.
    // This calls the Stop() method which will terminate communication
    // with the chess engine.
    //
    ~UCIboard() {
      // Passing false skips clearing the path fields but still runs Stop.
      Dispose(false);
    }

    //
    // This interface (processRow) provides the engine with a mechanism to
    // recieve output from the engine represented as a row of information.
    // This row is a specific column name and value correlation as supplied
    // through a db driven engine.
    //
    public bool processRow(System.Collections.IList oColumnNames, System.Collections.IList oValues) {
      // Only the first value of the row is used, as the raw engine output line.
      string data = (string)oValues[0];

      // A line that no configured command matches is still passed on as EngineInfo. That way
      // unrecognised engine output is not silently dropped.
      if (!coManager.Process(data)) {
        if (EngineInfo != null) {
          ChessEventArgs e = new ChessEventArgs(data);
          EngineInfo(this, e);
        }
      }
      
      // Always returns true, whether or not a command matched.
      return true;
    }

    public void beginProducer() {}
    
    public void endProducer(int count) {}
    
    public void finished() {}
    
    public void beginConsumer() {}
    public void endConsumer(int count) {}

    // Start the engine.
    public void Start() {
      // Start does nothing while a process is alive. A new process is only created after Stop or
      // after the engine exits on its own.
      if (!IsRunning()) {
        coEngine = new System.Diagnostics.Process();
        coInfo = new System.Diagnostics.ProcessStartInfo();
        // The reader and its thread are bound to this Process object before it starts. The thread
        // is started only after the process, because the output stream exists only once the
        // process is running.
        coReader = new ConsoleReader(coEngine);
        coThread = new ThreadedReader(coReader);
        coThread.addEvents(this);
        coInfo.FileName = coFilename;
        coInfo.WorkingDirectory = coDirectory;
        coInfo.Arguments = coCommandLine;
        coInfo.RedirectStandardInput = true;
        coInfo.RedirectStandardOutput = true;
        // Redirecting standard input and output requires UseShellExecute to be false.
        coInfo.UseShellExecute = false;
        coInfo.CreateNoWindow = true;
        coEngine.StartInfo = coInfo;
        coEngine.Start();
        coThread.start();
      }
    }

    //
    // Terminate communication with the chess engine process.
    //
    public void Stop() {
      try {
        if (IsRunning() && coEngine != null) {
          // Analysis mode is left first, so "nopost" and "exit" are sent ahead of "quit".
          Analyze(false);
          coEngine.StandardInput.WriteLine("quit");
          coEngine.StandardInput.Flush();
          // The engine gets a second to exit on "quit"; one that has not exited by then is killed.
          if (!coEngine.WaitForExit(1000)) {
            coEngine.Kill();
          }
        }
      } catch (Exception) {
        // Ok, swallow the exception because the process may have died.
      } finally {
        // The fields are cleared even when writing to the engine fails. IsRunning then returns
        // false, and a later Start builds a fresh process that is not analyzing.
        coAnalyzing = false;
        coEngine = null;
        coInfo = null;
        coReader = null;
        coThread = null;
      }
    }
    
    //
    // The method informs the engine that the next move will be of
    // the start of a new game.
    //
    public void NewGame() {
      if (IsRunning()) {
        coEngine.StandardInput.WriteLine("new");
        coEngine.StandardInput.Flush();
      }
    }

    //
    // Instructs the engine to turn the ponder mode on and off.
    // Pondering occurs during the opponents turn.
    //
    public void Ponder(bool turnOn) {
      if (IsRunning()) {
        coEngine.StandardInput.WriteLine(turnOn ? "hard" : "easy");
        coEngine.StandardInput.Flush();
      }
    }

    // Puts the chess engine into force.
    public void Force() {
      if (IsRunning()) {
        coEngine.StandardInput.WriteLine("force");
        coEngine.StandardInput.Flush();
      }
    }
    
    //
    // Method that determines whether the chess engine will enter
    // or exit analysis mode.
    //
    public void Analyze(bool turnOn) {
      if (IsRunning()) {
        // The flag stops a repeated call with the same value from sending the commands again. Here
        // it only changes while the engine is running; Stop clears it.
        if (coAnalyzing && turnOn == false) {
          coAnalyzing = false;
          
          coEngine.StandardInput.WriteLine("nopost");
          coEngine.StandardInput.WriteLine("exit");
          coEngine.StandardInput.Flush();
          
        } else if (turnOn && !coAnalyzing) {
          // "post" is sent before "analyze" so that output is turned on when analysis begins.
          // Leaving analysis mirrors this order with "nopost" then "exit".
          coEngine.StandardInput.WriteLine("post");
          coEngine.StandardInput.WriteLine("analyze");
          coEngine.StandardInput.Flush();
          
          // The flag is set only after the commands have been written and flushed. If the write
          // throws, the flag stays false.
          coAnalyzing = true;
        }
      }
    }

    // 
    // Registers event handlers to handle chess engine events.
    //
    public void AddEvents(IChessEngineEvents ievents) {
      // Each call adds another set of handlers. Registering the same object twice makes every
      // event reach it twice.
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

    //
    // Unregisters event handlers to handle chess engine events.
    //
    public void RemoveEvents(IChessEngineEvents ievents) {
      // Removal matches by target and method, so it undoes one earlier AddEvents for the same
      // object.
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

    //
    // Passes a message (command) to the chess engine.
    //
    public void Move(string move) {
      if (IsRunning()) {
        // The text is written to the engine as is, with no checking, followed by a newline.
        coEngine.StandardInput.WriteLine(move);
        coEngine.StandardInput.Flush();
      }
    }
    
    //
    // Sets a specific position for a chess game represented in fen format.
    //
    public void SetBoard(string fen) {
      if (IsRunning()) {
        // The FEN string is appended after a single space without being checked.
        coEngine.StandardInput.WriteLine("setboard " + fen);
        coEngine.StandardInput.Flush();
      }
    }

    //
    // Method that determines whether the chess engine has been
    // started.
    //
    public bool IsRunning() {
      bool retValue = false;
      if (coEngine != null) {
        // This returns false both before the first Start and after the engine process has exited.
        retValue = !coEngine.HasExited;
      }
      return retValue;
    }
    
    //
    // Method that determines whether the chess engine is analyzing
    // a position.
    //
    public bool IsAnalyzing() {
      return coAnalyzing;
    }
    
    public void Dispose() {
      Dispose(true);
      // The finalizer is suppressed because Stop has already run on this path.
      GC.SuppressFinalize(this);
    }
    
    private bool disposed = false;
    /// <summary>
    /// Stop runs on both paths, so the engine process is ended even when only the finalizer reaches
    /// this. The disposed flag keeps a second call from stopping again.
    /// </summary>
    private void Dispose(bool disposing) {
      // Check to see if Dispose has already been called.
      if (!this.disposed) {
        // If disposing equals true, dispose all managed 
        // and unmanaged resources.
        if (disposing) {
          // Dispose managed resources.
          coFilename = null;
          // Clearing the path means Start cannot relaunch the engine after Dispose until Filename
          // is set again.
          coDirectory = null;
        }
        
        // Call the appropriate methods to clean up 
        // unmanaged resources here.
        // If disposing is false, 
        // only the following code is executed.
        Stop();

        // Note disposing has been done.
        disposed = true;
      }
    }
  }
}
