/*
 * Keeps every recorded play session in memory, both grouped by level name and in one list of all
 * sessions, and turns them into per-level and per-world summaries. A single shared SaveGame from
 * getCurrent holds this state. createSession adds sessions, getLevelOverview folds one level's
 * sessions into a LevelOverview, and getWorldOverview calls it for levels "<world>_1" to
 * "<world>_18". save writes all lists to one binary file, and load clears memory before reading
 * that file back, so sessions created before load are dropped. The record layout in writeSession
 * must stay in step with loadLevelSession_v2_to_v8.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Totals over one world's levels, filled by getWorldOverview; levelGroupBonusLevel holds one flag
/// per group of NUM_LEVELS_PER_GROUP levels.
/// </summary>
public class WorldOverview {
	public LevelOverview[] levelOverviews;
	public int numCollectedGems;
	public bool lastLevelCanBePlayed;
	public bool worldFinished;
	
	public int numLevels;
	
	public int score;
	public int numDeaths;
	
	public bool[] levelGroupBonusLevel;
}

public class SaveGame {
	
	public const int NUM_LEVELS_PER_WORLD = 18;
	/// <summary>
	/// 18 / 3 gives 6 levels per group, so a world has 3 groups.
	/// </summary>
	public const int NUM_LEVELS_PER_GROUP = (NUM_LEVELS_PER_WORLD/3);
	
	/// <summary>
	/// Created on the first getCurrent call and shared by every later caller.
	/// </summary>
	static SaveGame current;
	
	/// <summary>
	/// Appended to Application.persistentDataPath by getPath; the leading slash supplies the
	/// separator.
	/// </summary>
	const string SAVE_FILE = "/save.dat10";
	/// <summary>
	/// Written as the file's first byte; load passes it to the record reader, which uses it to
	/// decide which trailing fields exist.
	/// </summary>
	public const byte FILE_VERSION = 8;
	
	/// <summary>
	/// Looked up once, by the GameObject name "GameCore", in createSession; if none exists,
	/// sessions keep the default tester and demo flags.
	/// </summary>
	private GameCore gameCore;
	
	private SaveGame () { }
	
	public static SaveGame getCurrent () {
		if (current == null) {
			current = new SaveGame();
		}
		
		return current;
	}
	
	/// <summary>
	/// Level name to that level's sessions, in creation or file order; save writes this dictionary,
	/// not allSessions.
	/// </summary>
	private Dictionary<string, List<LevelSession>> sessions = new Dictionary<string, List<LevelSession>>();
	
	// these are all sessions of all levels.
	// sorted ascending by startTime.
	private List<LevelSession> allSessions = new List<LevelSession>(500);
	
	/// <summary>
	/// The new session goes into both collections, so the next save and every overview include it.
	/// </summary>
	public LevelSession createSession (string levelName) {
		List<LevelSession> list = getOrCreateSessionList(levelName);
		
		LevelSession session = new LevelSession();
		session.activeMetaData = new ActiveSessionMetaData();
		session.activeMetaData.levelName = levelName;
		
		session.gameVersion = GameCore.VERSION;
		
		if (gameCore == null) {
			GameObject gameCoreObject = GameObject.Find("GameCore");
			
			if (gameCoreObject != null) {
				gameCore = gameCoreObject.GetComponent<GameCore>();
			}
		}
		
		if (gameCore != null) {
			session.asTester = gameCore.isTester;
			session.asDemoMode = gameCore.demoMode;
		}
		
		allSessions.Add(session);
		
		session.levelName = levelName;
		list.Add(session);
		
		return session;
	}
	
	/// <summary>
	/// Returns the live list itself, which load clears and refills.
	/// </summary>
	public List<LevelSession> getAllSessions () {
		return allSessions;
	}
	
	private List<LevelSession> getOrCreateSessionList (string levelName) {
		List<LevelSession> list;
		if(!sessions.TryGetValue(levelName, out list)) {
			list = new List<LevelSession>();
			sessions[levelName] = list;
		}
		
		return list;
	}
	
	/// <summary>
	/// Unlike getOrCreateSessionList, an unknown level yields a new empty list that is not stored,
	/// so adding to it changes nothing saved.
	/// </summary>
	public List<LevelSession> getSessionList (string levelName) {
		List<LevelSession> list;
		if(!sessions.TryGetValue(levelName, out list)) {
			list = new List<LevelSession>();
		}
		
		return list;
	}
	
	public int getNumSessions (string levelName) {
		List<LevelSession> list;
		if(sessions.TryGetValue(levelName, out list)) {
			return list.Count;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Discarded and tester sessions are excluded, editor sessions are kept, and any other session
	/// counts only if its major version equals the current one. Example: current "2.1.0" and
	/// session "1.4.3" give "2" versus "1", so it is skipped. A version without exactly three parts
	/// gives null, and two nulls compare equal.
	/// </summary>
	private bool skipSession (LevelSession s) {
		
		if (s.discarded) {
			return true;
		}
		
		// skip testers
		if (s.asTester) {
			return true;
		}
		
		// debug sessions don't have any version infos, and we include them...
		if (s.gameVersion == "Unity_Editor") {
			return false;
		}

		// old sessions didn't save any version infos, skip them
		string currentMajor = splitRelevantVersionPart(GameCore.VERSION);
		string sessionMajor = splitRelevantVersionPart(s.gameVersion);
		
		if (currentMajor != sessionMajor) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the first dot-separated part only when the string has exactly three parts; otherwise
	/// it returns null.
	/// </summary>
	private string splitRelevantVersionPart (string version) {
		if (version == null) {
			return null;
		}
		
		try {
			// split "1.0.0" on each '.' -> only return "1" part
			string[] parts = version.Split('.');
			
			if (parts == null || parts.Length != 3) {
				return null;
			}
			
			return parts[0];
		} catch (System.Exception) {
		}
		
		return null;
	}
	
	/// <summary>
	/// Walks the level's sessions in list order, ignoring those skipSession rejects. Attempts are
	/// counted up to and including the first finished session, because firstFinishMode is only set
	/// after that session's check. Best bonus is kept as a pair with the highest ratio: 6/10 and
	/// then 8/10 keeps 8 and 10, and a later 5/5 replaces both.
	/// </summary>
	public LevelOverview getLevelOverview (string levelName, int levelIndex) {
		
		LevelOverview overview = new LevelOverview();
		List<LevelSession> sessions = getSessionList(levelName);
		
		bool firstFinishMode = false;
		
		TimeSpan playTime = new TimeSpan(0);
		LevelSession s = null;
		
		for (int i = 0; i < sessions.Count; i++) {
			s = sessions[i];
			
			if (skipSession(s)) {
				continue;
			}
			
			// add play time
			if (s.endTime > s.startTime) {
				// Only sessions that end after they start add time, and their recorded pause time
				// is then taken off.
				playTime += (s.endTime - s.startTime);
				
				// remove pause time
				if (s.pauseDuration.TotalSeconds > 0) {
					playTime -= s.pauseDuration;
				}
				
				overview.playTime = playTime;
			}
			
			
			if (!firstFinishMode) {
				if (s.endReason == "DIED" || 
						s.endReason == "FINISHED" || 
						s.endReason == "USER_RETRY") {
					
					overview.numAttemptsToFinish += 1;
				}
			}
			
			overview.numPlayed += 1;
			overview.levelFinished = (overview.levelFinished || s.hasFinishedLevel());
			
			if (s.hasFinishedLevel()) {
				overview.numFinish += 1;
				
				overview.collectedGems[0] = overview.collectedGems[0] || s.collectedGems[0];
				overview.collectedGems[1] = overview.collectedGems[1] || s.collectedGems[1];
				overview.collectedGems[2] = overview.collectedGems[2] || s.collectedGems[2];
				
				float relCollectedBonusNew = (s.bonusCount <= 0) ? 0 : (float)s.collectedBonus / s.bonusCount;
				float relCollectedBonusOld = (overview.bonusCount <= 0) ? 0 : (float)overview.maxCollectedBonus / overview.bonusCount;
					
				if (relCollectedBonusNew > relCollectedBonusOld) {
					overview.maxCollectedBonus = s.collectedBonus;
					overview.bonusCount = s.bonusCount;
				}
				
				firstFinishMode = true;
			} else {
				// not finished
				
				// store farest die session
				if (s.endReason == "DIED") {
					// The death with the largest diePositionX is kept; on equal positions, the
					// earlier one stays.
					if (overview.farestDieSession == null || overview.farestDieSession.diePositionX < s.diePositionX) {
						overview.farestDieSession = s;
					}
					
					overview.dieSessions.Add(s);
				}
				
				// store num die or retries
				if (s.endReason == "DIED" || s.endReason == "USER_RETRY") { 
					overview.numDeathOrRetry += 1;
				}
				
				if (s.endReason == "DIED") {
					overview.numDeath += 1;
				}
			}
			
			if (i == 0)
			{
				overview.lastPlayed = s.startTime;
			}
			else if (s.startTime > overview.lastPlayed)
			{
				overview.lastPlayed = s.startTime;
			}
			
		}
		
		// Only finished levels score. The bonus percent is clamped to 0..1 and multiplied by
		// levelIndex squared times 30; for example, level 2 at 50 percent gives floor(0.5 * 120) =
		// 60.
		if (overview.levelFinished) {
			// For level 3 the maximum is 3*3*30 = 270, and half the bonus gives 135.
			overview.score = Mathf.FloorToInt(Mathf.Clamp01(overview.getBonusPercent() / 100f) * (levelIndex * levelIndex * 30));
		}
		
		return overview;
	}
	
	public WorldOverview getWorldOverview (string worldName) {
		WorldOverview worldOverview = new WorldOverview();
		
		int levelGroupSize = NUM_LEVELS_PER_GROUP;
		int numLevels = NUM_LEVELS_PER_WORLD;
		
		var numGroups = Mathf.CeilToInt((float) numLevels / levelGroupSize); 
		
		worldOverview.levelOverviews = new LevelOverview[SaveGame.NUM_LEVELS_PER_WORLD];
		worldOverview.levelGroupBonusLevel = new bool[numGroups];
		
		worldOverview.worldFinished = true;

		int currentGroup = 0;
		bool currentGroupIsFinished = true;
		
		for (int lvlIdx = 0; lvlIdx < SaveGame.NUM_LEVELS_PER_WORLD; lvlIdx++) {
			worldOverview.levelOverviews[lvlIdx] = getLevelOverview(worldName + "_" + (lvlIdx + 1), lvlIdx + 1);	
			
			worldOverview.numCollectedGems += worldOverview.levelOverviews[lvlIdx].collectedGems[0] ? 1 : 0;
			worldOverview.numCollectedGems += worldOverview.levelOverviews[lvlIdx].collectedGems[1] ? 1 : 0;
			worldOverview.numCollectedGems += worldOverview.levelOverviews[lvlIdx].collectedGems[2] ? 1 : 0;
			
			if (!worldOverview.levelOverviews[lvlIdx].levelFinished) {
				worldOverview.worldFinished = false;
			}
			
			worldOverview.score += worldOverview.levelOverviews[lvlIdx].score;
			worldOverview.numDeaths += worldOverview.levelOverviews[lvlIdx].numDeath;
			
			// A group counts as bonus-complete only if every level in it was finished at least
			// once and its best collected bonus reached that level's bonus total.
			if (worldOverview.levelOverviews[lvlIdx].numFinish == 0 || worldOverview.levelOverviews[lvlIdx].maxCollectedBonus < worldOverview.levelOverviews[lvlIdx].bonusCount) {
				currentGroupIsFinished = false;
			}
			
			// Truncation puts lvlIdx 0..4 in group 0 and lvlIdx 5 in group 1. The flag for group 0
			// is stored while its last level, lvlIdx 5, is processed, after that level was checked
			// above. lvlIdx 17 gives 3 and stores group 2.
			var levelGroup = (int)((float)(lvlIdx + 1) / levelGroupSize);
			if (levelGroup != currentGroup) {
				worldOverview.levelGroupBonusLevel[currentGroup] = currentGroupIsFinished;
				currentGroupIsFinished = true;
			}
			
			currentGroup = levelGroup;
		}
		
		worldOverview.numLevels = SaveGame.NUM_LEVELS_PER_WORLD;
		
		return worldOverview;
	}
	
	/// <summary>
	/// Sessions are flagged rather than removed: skipSession then ignores them, and the flag is
	/// written with them on the next save.
	/// </summary>
	public void discardAllSavegames () {
		foreach(KeyValuePair<string, List<LevelSession>> entries in sessions) {
			foreach(LevelSession session in entries.Value) {
				session.discarded = true;
			}
		}
	}
	
	string getPath () {
		return Application.persistentDataPath + SAVE_FILE;
	}
	
	public void save () {
		saveGame();
	}
	
	void saveGame () {
		string path = getPath();
		
		try
		{
		// File.Create replaces any existing save file.
		using (FileStream targetStream = File.Create(path))
		{
			BinaryWriter writer = new BinaryWriter(targetStream);
			
			// version
			writer.Write(FILE_VERSION);
			
			int numLevels = sessions.Count;
			
			// Layout: version byte, int32 level count, then for each level its name, an int32
			// session count and that many session records.
			writer.Write(numLevels);
			
			foreach(KeyValuePair<string, List<LevelSession>> entries in sessions) {
				string levelName = entries.Key;
				List<LevelSession> levelSessions = entries.Value;
				
				if (levelSessions.Count > 0) {
					writer.Write(levelName);
					
					writer.Write(levelSessions.Count);
					
					foreach(LevelSession session in levelSessions) {
						writeSession(session, writer);
					}
				}
			}

			Debug.Log("saved to: " + path);
		}
		} catch (IOException)
		{
			// Only IOException is caught here; other exceptions reach the caller.
			Debug.LogError("Error saving file: " + path);
		}
	}
	
	/// <summary>
	/// Field order here is the record format, read back in the same order by
	/// loadLevelSession_v2_to_v8. Null strings are written as empty because
	/// BinaryWriter.Write(string) rejects null.
	/// </summary>
	public static void writeSession (LevelSession s, BinaryWriter writer) {
		writer.Write(s.collectedBonus);
		writer.Write(s.bonusCount);
		
		// version number since #1
		writer.Write(3);
		
		writer.Write(s.collectedGems[0]);
		writer.Write(s.collectedGems[1]);
		writer.Write(s.collectedGems[2]);
		
		writer.Write(s.diePositionX);
		writer.Write(s.diePositionY);
		writer.Write(s.startTime.Ticks);
		writer.Write(s.endTime.Ticks);
		writer.Write(s.numPauses);
		writer.Write(s.pauseDuration.Ticks);
		
		if (s.endReason == null) {
			writer.Write(string.Empty);
		} else {
			writer.Write(s.endReason);
		}
		
		writer.Write(s.continued);
		
		if (s.gameVersion == null) {
			writer.Write(string.Empty);
		} else {
			writer.Write(s.gameVersion);
		}
		
		writer.Write(s.avrgFPS);
		writer.Write(s.discarded);
		
		// version number since #4
		writer.Write(s.finishLinePosition);
		
		// version number since #5
		writer.Write(s.asTester);
		
		// version number since #6
		writer.Write(s.asDemoMode);
		writer.Write(s.valnerelStartPositionX);
		
		// version number since #7
		writer.Write(s.overwrittenPercent);
		
	}
	
	/// <summary>
	/// Memory is cleared first, so a missing or unreadable file leaves no sessions.
	/// </summary>
	public void load () {
		sessions.Clear();
		allSessions.Clear();
		
		if (File.Exists(getPath()))	{
		
			try
			{
			using (FileStream fileStream = File.OpenRead(getPath()))
			{
				// version
				int version = fileStream.ReadByte();
				
				if (version == 1) {
					//old
					throw new IOException("Unsupported version!");
				}
				
				BinaryReader reader = new BinaryReader(fileStream);
				int numSessionLists = reader.ReadInt32();
				
				for (int j = 0; j < numSessionLists; j++) {
					string sessionListName = reader.ReadString();
					int numSessions = reader.ReadInt32();
					
					List<LevelSession> lsessions = new List<LevelSession>(numSessions); 
					
					for (int i = 0; i < numSessions; i++) {
						// A session is added to allSessions as soon as it is read. If reading
						// fails partway through a level, those sessions remain there, while that
						// level's list is not added to the dictionary.
						LevelSession s = loadLevelSession_v2_to_v8(reader, version);
						s.levelName = sessionListName;
						
						allSessions.Add(s);
						lsessions.Add(s);
					}
					
					// Dictionary.Add throws ArgumentException if a level name appears twice, and
					// that exception is not caught here.
					sessions.Add(sessionListName, lsessions);
				}
			}
			
			} catch (IOException)
			{
				Debug.LogError("Error loading file: " + getPath());
			}
		}
		
		// Load appends level by level, so this sort restores the ascending startTime order that
		// allSessions is meant to keep.
		allSessions.Sort(delegate(LevelSession a, LevelSession b) { 
			return a.startTime.CompareTo(b.startTime); 
		});
		
	}
	
	
	/// <summary>
	/// Reads one record in writeSession's order; fields after gameVersion are read only when the
	/// file's version byte says they exist.
	/// </summary>
	public static LevelSession loadLevelSession_v2_to_v8 (BinaryReader reader, int version) {
		LevelSession s = new LevelSession();
		
		s.collectedBonus = reader.ReadInt32();
		s.bonusCount = reader.ReadInt32();
		
		// Read so the stream stays aligned; the value is not used afterwards.
		int fileFormatVersion = reader.ReadInt32();
		
		s.collectedGems[0] = reader.ReadBoolean();
		s.collectedGems[1] = reader.ReadBoolean();
		s.collectedGems[2] = reader.ReadBoolean();
		
		s.diePositionX = reader.ReadSingle();
		s.diePositionY = reader.ReadSingle();
		
		// Only ticks are stored, so DateTimeKind is not in the file and is set to UTC on load.
		s.startTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
		s.endTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
		s.numPauses = reader.ReadInt32();
		s.pauseDuration = new TimeSpan(reader.ReadInt64());
		s.endReason = reader.ReadString();
		s.continued = reader.ReadBoolean();
		
		s.gameVersion = reader.ReadString();
		
		if (version >= 3) {
			s.avrgFPS = reader.ReadSingle();
			s.discarded = reader.ReadBoolean();
		}
		
		if (version >= 4) {
			s.finishLinePosition = reader.ReadSingle();
		}
		
		if (version >= 5) {
			s.asTester = reader.ReadBoolean();
		}
		
// version 6 and 7 are broken because they dont have any numbers as marker for the binary version. 
// so once we read a version 6 state, we cant seperate it from an early version 7 version.
// so we ignore version 6 at all, and hope people who used it dont miss their version 6 savegames.
#pragma warning disable 0162, 0429
		if (version == 6 || version == 7) {
			if (version >= 6) {
				s.asDemoMode = reader.ReadBoolean();
				s.valnerelStartPositionX = reader.ReadSingle();
				// currently not needed
				reader.ReadBoolean();
			}
			
			if (version >= 7) {
				s.overwrittenPercent = reader.ReadInt32();				
			}
		}
#pragma warning restore 0162, 0429
		
		// Version 8 reads these three fields in one block, matching what writeSession writes after
		// asTester.
		if (version >= 8) {
			s.asDemoMode = reader.ReadBoolean();
			s.valnerelStartPositionX = reader.ReadSingle();
			s.overwrittenPercent = reader.ReadInt32();
		}
		
		return s;
	}
}
