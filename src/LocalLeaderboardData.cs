/*
 * Keeps three lists of name/time pairs, for shotgun, machinegun and railgun, loaded lazily from a
 * binary file under persistentDataPath on first access and written back by SaveData. The file
 * holds each board in the order shotgun, machinegun, railgun: an Int32 count, then that many
 * string/single pairs. Reading and writing must keep that same order. A missing file or any read
 * failure gives empty boards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

[Serializable]
internal class LocalLeaderboardData {
	static LocalLeaderboardData data;
	static LocalLeaderboardData Data {
		get {
			// Loads only on first access. Later calls share the same object, so the board
			// properties return the live lists that AddTime changes.
			if (data == null) {
				data = LoadData();
			}
			
			return data;
		}
	}
	
	public static List<LeaderboardNameTimePair> LocalShotgunBoard {
		get {
			return Data.ShotgunBoard;
		}
	}
	public static List<LeaderboardNameTimePair> LocalMachinegunBoard {
		get {
			return Data.MachinegunBoard;
		}
	}
	public static List<LeaderboardNameTimePair> LocalRailgunBoard {
		get {
			return Data.RailgunBoard;
		}
	}
	
	public static int AddShotgunTime(string name, float time) {
		return Data.AddTime(Data.ShotgunBoard, name, time);
	}
	public static int AddMachinegunTime(string name, float time) {
		return Data.AddTime(Data.MachinegunBoard, name, time);
	}
	public static int AddRailgunTime(string name, float time) {
		return Data.AddTime(Data.RailgunBoard, name, time);
	}
	
	private static LocalLeaderboardData LoadData() {
		LocalLeaderboardData ret = null;
		if (File.Exists(Application.persistentDataPath + "/Leaderboard.STRAFE")) {
			try {
				using (FileStream file = File.Open(Application.persistentDataPath + "/Leaderboard.STRAFE", FileMode.Open)) {
					BinaryReader reader = new BinaryReader(file);
					ret = new LocalLeaderboardData();
					ReadBoard(reader, ret.ShotgunBoard);
					ReadBoard(reader, ret.MachinegunBoard);
					ReadBoard(reader, ret.RailgunBoard);
				}
			} catch {
				Debug.LogWarning("Malformed Leaderboard Data!");
				ret = new LocalLeaderboardData();
			}
		} else {
			ret = new LocalLeaderboardData();
		}
		
		return ret;
	}
	
	public static void SaveData() {
		// Going through Data means saving before anything has been read still loads the file
		// first, then rewrites it.
		LocalLeaderboardData data = Data;
		
		// File.Create overwrites an existing file completely.
		using (FileStream file = File.Create(Application.persistentDataPath + "/Leaderboard.STRAFE")) {
			BinaryWriter writer = new BinaryWriter(file);
			WriteBoard(writer, data.ShotgunBoard);
			WriteBoard(writer, data.MachinegunBoard);
			WriteBoard(writer, data.RailgunBoard);
			writer.Flush();
		}
	}
	
	private static void ReadBoard(BinaryReader reader, List<LeaderboardNameTimePair> board) {
		int count = reader.ReadInt32();
		for (int i = 0; i < count; ++i) {
			LeaderboardNameTimePair pair = new LeaderboardNameTimePair();
			pair.Name = reader.ReadString();
			pair.Time = reader.ReadSingle();
			board.Add(pair);
		}
	}
	
	private static void WriteBoard(BinaryWriter writer, List<LeaderboardNameTimePair> board) {
		writer.Write(board.Count);
		foreach (LeaderboardNameTimePair pair in board) {
			// Null names are written as empty strings, because BinaryWriter.Write(string) throws
			// on null.
			writer.Write(pair.Name ?? string.Empty);
			writer.Write(pair.Time);
		}
	}
	
	public List<LeaderboardNameTimePair> ShotgunBoard = new List<LeaderboardNameTimePair>();
	public List<LeaderboardNameTimePair> MachinegunBoard = new List<LeaderboardNameTimePair>();
	public List<LeaderboardNameTimePair> RailgunBoard = new List<LeaderboardNameTimePair>();
	
	//result is the index of the pair, in the board, on success, or -1 otherwise
	private int AddTime(List<LeaderboardNameTimePair> board, string name, float time) {
		LeaderboardNameTimePair data;
		
		data = new LeaderboardNameTimePair();
		data.Name = name;
		data.Time = time;
		board.Add(data);
		// Sorts in ascending time, so the fastest run is at index 0. List.Sort is not stable, so
		// entries with equal times may swap places.
		board.Sort(SortBoard);
		
		// Keeps the best five. For example, a sixth time slower than the other five is dropped
		// here, and the search below then returns -1.
		while (board.Count > 5) {
			board.RemoveAt(board.Count - 1);
		}
		
		for (int i = 0; i < board.Count; ++i) {
			data = board[i];
			// Returns the first entry that matches both name and time. If an identical name and
			// time already ranks higher, that earlier index is returned.
			if (data.Name == name && data.Time == time) {
				return i;
			}
		}
		
		return -1;
	}
	
	private int SortBoard(LeaderboardNameTimePair a, LeaderboardNameTimePair b) {
		if (a.Time == b.Time) {
			return 0;
		} else if (a.Time < b.Time) {
			return -1;
		} else {
			return 1;
		}
	}
}
