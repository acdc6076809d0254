using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public class Game_Ambients
{
	#region DataStuct
	private const string LIGHTCOMMAND 		= "light";
	private const string HEARTCOMMAND_1 	= "heart";
	private const string HEARTCOMMAND_2 	= "rate";

	private const string HANNALOCATION 		= "setlocation";

	private const char   XYSPLITCHAR = '/';
	private const string XYSPLITSTRING = "/";
	/// <summary>
	/// The lookahead splits before each keyword without consuming it, so "light red heart rate
	/// fast" becomes "light red " and "heart rate fast".
	/// </summary>
	private const string COMMANDSTARTS 		= @"(?=" + LIGHTCOMMAND + "|" + HEARTCOMMAND_1 + "|" + HANNALOCATION + ")";

	private const string DOCHAIN 	= "to";
	private const string FADE 		= "fade";

	#endregion DataStruct

	public static Action<string, string> onCommandResolveError;
	public static Action<string, string> onCommandResolved;

	private readonly Story_Holder 		channel;
	private readonly HeartMonitorManager heartMonitor;
	private readonly HeartRates 		rates;
	private readonly MoodHandler 		gradients;
	private readonly GridKoordinates    coordinates;

	/// <summary>
	/// Holds the raw text of the last command passed to Resolve, in its original casing.
	/// </summary>
	private string lastCommandResolved = string.Empty;

	public Game_Ambients(Story_Holder channel, HeartMonitorManager heartMonitor, GridKoordinates coordinates)
	{
		this.channel = channel;
		this.heartMonitor = heartMonitor;
		this.coordinates = coordinates;

		rates 		= new HeartRates(channel);	// The pre send commands to light up a heart rate
		gradients	= new MoodHandler(channel);		// the presend commands to light up a color
	}

	/// <summary>
	/// Resolves the command based on the GameManager
	/// </summary>
	/// <param name="command">Command.</param>
	public bool Resolve(string command, Story_Node node, int loopID)
	{
		if(string.IsNullOrEmpty(command))
		{
			return false;
		}

		if(Debug_Settings.I.showDetailedDebugLogs)
		{
			Debug.Log("Resolving command: " + command);
		}
		var commandsToLight = PrepareCommand(command, ref lastCommandResolved);

		bool somethingResolved = false;

		foreach(var c in commandsToLight)
		{
			// Missing prePre Command
			if(c.Count == 0)
				continue;

			if(c.Count == 1 && string.IsNullOrEmpty(c[0]))
			{
				LogResolveError("The command: " + command + " ; has a space at the beginning");
				continue;
			}

			// One resolved piece makes the whole call return true, and later pieces still run.
			somethingResolved |= ResolveSingleCommand(c);
		}
			
		return somethingResolved;
	}

	/// <summary>
	/// Resolves the single command.
	/// </summary>
	/// <returns>The single command.</returns>
	/// <param name="commandBits">Command bits.</param>
	bool ResolveSingleCommand(List<string> commandBits)
	{
		var tCommand = commandBits.Dequeue();

		if(tCommand.Equals(LIGHTCOMMAND))
		{	// Commands with light:

			List<MoodHandler.Mood> colors = new List<MoodHandler.Mood>();

			if(commandBits.Count == 0)
			{
				LogResolveError("The light command was not followed by a mood");
				return false;
			}

			// light a color fade to another
			// colors are resolved until: not chained or fast end with end
			// one start color is always resolved 
			do // Resolve all color names and introduce removing chained
			{
				// Prevent creating colors ahead of time:
				if(commandBits[0].Equals(DOCHAIN))
					commandBits.Dequeue();

				colors.Add(gradients.GetMood(commandBits));
			}
			while(commandBits.Count > 0 && commandBits[0].Equals(DOCHAIN));

			// A single mood is set at once, while a chain of two or more needs "fade" followed by
			// an integer length.
			if(colors.Count == 1)
			{
				MoodManager.I.SetMood(colors[0]);
			}
			else
			{ // There should be a fade after color list here
				tCommand = commandBits.Dequeue();

				if(FADE.Equals(tCommand))
				{
					int length = 0;
					if(!int.TryParse(commandBits[0], out length))
					{
						LogResolveError("The fade command was not followed by integer");
						return false;
					}

					MoodManager.I.SetMoodsOverTime(colors, length);
				}
				else
				{
					LogResolveError("Despite a Mood chain of " + colors.Count +" there is no fade command");
					return false;
				}
			}

			return true;
		}
		else if(tCommand.Equals(HEARTCOMMAND_1))
		{	// Commands with heartRates:
			// "heart" alone is the split keyword, so "rate" must be the next word.
			if(commandBits.Count == 0 || !commandBits[0].Equals(HEARTCOMMAND_2))
			{
				LogResolveError("The current command queue was missing the word rate");
				return false;
			}

			commandBits.Dequeue(); // remove the Heart preRate command

			List<HeartMonitorManager.HeartRate> heartRates = new List<HeartMonitorManager.HeartRate>();

			// change the height rate over time fade:
			// heart rate
			// chained heart rate resolved until: not chained or fast end with end
			// one start heart rate is always resolved 
			do // Resolve all heart rates and introduce removing chained
			{
				// prevent removing a chain from being resolved ahead if time:
				if(commandBits[0].Equals(DOCHAIN))
					commandBits.Dequeue();

				heartRates.Add(rates.GetHeartRateCommand(commandBits));
			}
			while(commandBits.Count > 0 && commandBits[0].Equals(DOCHAIN));

			if(heartRates.Count == 1)
			{
				heartMonitor.SetMood(heartRates[0]);
			}
			else
			{ // There should be a fade after color list here
				tCommand = commandBits.Dequeue();

				if(FADE.Equals(tCommand))
				{
					int length = 0;
					if(!int.TryParse(commandBits[0], out length))
					{
						LogResolveError("The fade command was not followed by integer");
						return false;
					}

					heartMonitor.SetHeartRatesOverTime(heartRates, length);
				}
				else
				{
					LogResolveError("Despite a heart rate chain of " + heartRates.Count +" there is no fade command");
					return false;
				}
			}

			return true;
		}
		else if(tCommand.Equals(HANNALOCATION))
		{	// set Hannas location on the grid:
			// The comparison is lowercase because PrepareCommand lowercased the whole command.
			if(!commandBits[0].Equals("hanna"))
			{
				LogResolveError("The setlocation command for hanna does not provide the location");
				return false;
			}

			commandBits.Dequeue();

			if(commandBits.Count == 0)
			{
				LogResolveError("The setlocation command for hanna does not provide the location");
				return false;
			}

			if(commandBits.Count > 1)
			{
				string r = string.Empty;
				foreach(string s in commandBits)
				{
					r += s;
				}
				LogResolveError("The \"setlocation hanna\" command is too long, too many parameters follow the setlocation command: " + r);
				return false;
			}

			tCommand = commandBits.Dequeue();

			// The "x/y" form, e.g. "3/7", sets grid coordinates 3 and 7; any other single word is
			// passed on as a location name.
			if(tCommand.Contains(XYSPLITSTRING))
			{
				string[] xyCoord = tCommand.Split(XYSPLITCHAR);
				if(xyCoord.Length != 2)
				{
					LogResolveError("the setlocation command with coordinates does not provide X and Y only");
					return false;
				}
				int x = -1;
				int y = -1;

				if (!int.TryParse(xyCoord[0], out x)) x = -1;
				if (!int.TryParse(xyCoord[1], out y)) y = -1;
				if(x == -1 || y == -1)
				{
					LogResolveError("coordinates are wrong values: x: " + xyCoord[0] +  " y: " + xyCoord[1]);
					return false;
				}
				coordinates.SetHannaToKoordinate(x, y);
			}
			else
			{
				coordinates.SetHannaLocation(tCommand);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Preparses the commands.
	/// </summary>
	/// <returns>The commands.</returns>
	/// <param name="command">Command.</param>
	/// <param name="currentCheckedCommand">Current checked command.</param>
	List<List<string>> PrepareCommand(string command, ref string currentCheckedCommand)
	{
		// The original text is stored before it is lowercased and stripped.
		currentCheckedCommand = command;

		command = command.ToLower();

		// Remove strange characters from the string
		command = command.Replace("<", string.Empty);
		command = command.Replace(">", string.Empty);

		// A keyword at position 0 produces an empty first element, which is skipped below.
		string[] commandStarts = Regex.Split(command, COMMANDSTARTS);

		List<List<string>> returnList = new List<List<string>>();
		// each of these commandStarts is executable via the GameManager

		foreach(var c in commandStarts)
		{
			if(string.IsNullOrEmpty(c))
				continue;
			
			var returnComs = new List<string>();

			string[] wordsOfCommand = c.Split(' ');

			for(int i = 0; i < wordsOfCommand.Length; i++)
			{
				if(string.IsNullOrEmpty(wordsOfCommand[i]))
				{
					continue;
				}
				returnComs.Add(wordsOfCommand[i]);
			}
			returnList.Add(returnComs);
		}
		return returnList;
	}

	void LogResolveError(string error)
	{
		// all error messages are gathering in DebugUILog
		Debug.LogError("Game: " + error);

		if(onCommandResolveError != null)
		{
			// all error messages are gathering in DebugUILog
			onCommandResolveError(channel.identifier, "Command-Resolver: " + error);
		}
	}

	void LogResolveSuccess(string success)
	{
		if(Debug_Settings.I.showDetailedDebugLogs)
		{
			Debug.Log("Game: " + success);
		}

		if(onCommandResolved != null)
		{
			onCommandResolved(channel.identifier, "Command-Resolver: " + success);
		}
	}
}
