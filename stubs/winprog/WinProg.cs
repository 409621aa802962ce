// Stand-in for the Windows programs the code starts (one copy standing at each path, named as the program):
// - the boot launchers <root>/rheaBoot/rheaPcVMCboot.exe, <root>/calvivelBoot/calvivelPcVMCboot.exe and the
//   upgrader <exe>/driver/GpuUpgrader.exe start the program again once the caller has exited
//   (GpuUpgrader: "-w N" waits N seconds, "-e FILE" is what to start, "-wd DIR" its working folder);
// - every other one (uwfmgr, ewfmgr, shutdown, rundll32, chkntfs, explorer, cmd.exe, video tools) records its
//   command line and succeeds.
// Each one appends what it was asked to the file named by STANDIN_LOG (default standin.log in the working folder).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

class WinProg
{
	// the command line of the program to start again, handed from one launcher to the next
	const string RESTART = "STANDIN_RESTART";
	// the file holding the id of the program's running process
	const string PIDFILE = "STANDIN_APP_PIDFILE";

	static int Main(string[] args)
	{
		string name = Path.GetFileName(typeof(WinProg).Assembly.Location);
		Record(name + " " + string.Join(" ", args));
		string lower = name.ToLower();
		if (lower != "rheapcvmcboot.exe" && lower != "calvivelpcvmcboot.exe" && lower != "gpuupgrader.exe")
			return 0;

		// the program to start again and the process to wait for: as run.sh or a previous launcher hands them over,
		// else the caller (the parent process) itself
		string restart = Environment.GetEnvironmentVariable(RESTART);
		string pidFile = Environment.GetEnvironmentVariable(PIDFILE);
		int caller = string.IsNullOrEmpty(pidFile) || !File.Exists(pidFile) ? ParentPid() : int.Parse(File.ReadAllText(pidFile));
		if (string.IsNullOrEmpty(restart) && caller == 1)
		{
			Record(name + ": the caller has already exited, nothing to start again");
			return 1;
		}
		if (string.IsNullOrEmpty(restart))
			// started without a working folder of its own, a program shares its caller's
			restart = Environment.CurrentDirectory + "\n" + File.ReadAllText("/proc/" + caller + "/cmdline").TrimEnd('\0').Replace('\0', '\n');
		string[] callerCmd = restart.Split('\n').Skip(1).ToArray();

		int wait = 0;
		string exe = null, wd = null;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "-w") int.TryParse(args[++i], out wait);
			else if (args[i] == "-e") exe = args[++i];
			else if (args[i] == "-wd") wd = args[++i];
		}

		// a launcher started by another one finds its own id in the file: the caller of the first has exited
		while (caller != Process.GetCurrentProcess().Id && Running(caller))
			Thread.Sleep(200);
		Thread.Sleep(wait * 1000);

		ProcessStartInfo psi;
		// "-e" names the caller itself (under Mono its main module is the runtime, the first word of its command line)
		if (exe != null && !callerCmd.Any(a => RealPath(a) == RealPath(exe)))
		{
			psi = new ProcessStartInfo(exe);
			if (wd != null) psi.WorkingDirectory = wd;
			psi.EnvironmentVariables[RESTART] = restart;
		}
		else
		{
			string[] cmd = restart.Split('\n');
			psi = new ProcessStartInfo(cmd[1], string.Join(" ", cmd.Skip(2).Select(a => a.IndexOf(' ') < 0 ? a : "\"" + a + "\"")));
			psi.WorkingDirectory = cmd[0];
		}
		psi.UseShellExecute = false;
		Record(name + " starts " + psi.FileName + " " + psi.Arguments + " in " + psi.WorkingDirectory);
		using (Process p = Process.Start(psi))
		{
			if (!string.IsNullOrEmpty(pidFile))
				File.WriteAllText(pidFile, p.Id + "\n");
			p.WaitForExit();
			return p.ExitCode;
		}
	}

	static int ParentPid()
	{
		string stat = File.ReadAllText("/proc/self/stat");
		return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
	}

	// alive and not a zombie
	static bool Running(int pid)
	{
		try
		{
			string stat = File.ReadAllText("/proc/" + pid + "/stat");
			return stat.Substring(stat.LastIndexOf(')') + 2, 1) != "Z";
		}
		catch (IOException) { return false; }
	}

	// the file a name stands for: found on PATH when it has no folder, links followed
	static string RealPath(string name)
	{
		string path = name.IndexOf('/') >= 0 ? Path.GetFullPath(name) : (Environment.GetEnvironmentVariable("PATH") ?? "")
			.Split(':').Select(d => Path.Combine(d, name)).FirstOrDefault(File.Exists) ?? Path.GetFullPath(name);
		return File.Exists(path) ? Mono.Unix.UnixPath.GetCompleteRealPath(path) : path;
	}

	static void Record(string line)
	{
		string log = Environment.GetEnvironmentVariable("STANDIN_LOG");
		File.AppendAllText(string.IsNullOrEmpty(log) ? "standin.log" : log, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line + "\n");
	}
}
