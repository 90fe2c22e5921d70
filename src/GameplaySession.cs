/*
 * Holds a recorded play session as timestamped entries in a growable array, where only the first
 * used slots are valid. The record methods append one entry each. Save writes a binary file
 * containing a version byte, a uint32 count, then 21 bytes per entry: a float time, a type byte
 * and four floats. Load reads that layout back into the same array. The file name comes from the
 * level name and the session's creation time.
 */
using System;
using System.IO;
using UnityEngine;

public class GameplaySession {
    /// <summary>
    /// Load rejects any file whose version byte is below 2.
    /// </summary>
    private const byte FILE_VERSION = 2;
    /// <summary>
    /// Starts with 10 slots and grows by 200 each time it is full. Slots at or beyond used hold
    /// leftover or default data.
    /// </summary>
    public GameplaySessionElement[] elements = new GameplaySessionElement[10];
    private string gameVersion;
    private DateTime startTime;
    public uint used = 0;

    public GameplaySession()
    {
        gameVersion = GameCore.VERSION;
        startTime = DateTime.Now;
    }

    private uint createElement() {
        if (used >= elements.Length)
        {
            // Array.Resize copies the existing entries into the larger array, so the sizes go 10,
            // 210, 410. At 210 slots the log shows 4410 bytes.
            Array.Resize<GameplaySessionElement>(ref elements, elements.Length + 200);
            // The logged size uses the 21 bytes an entry takes in the file.
            Debug.Log("GameRecorder - changed storage to: " + (elements.Length * 21) + " bytes.");
        }
        var index = used;
        used++;
        return index;
    }
	
    public void recordMouse(float time,float x,float y,float valnerelX, float valnerelY)
    {
        var target = createElement();
        elements[target].when = time;
        elements[target].what = GameplaySessionElementType.MOUSE_INPUT;
        elements[target].mouseX = x;
        elements[target].mouseY= y;
        elements[target].valnerelX = valnerelX;
        elements[target].valnerelY = valnerelY;
    }

    /// <summary>
    /// This records when the mouse is previously not pressed down
    /// </summary>
    public void recordMouseStart(float time, float x, float y,float valnerelX,float valnerelY) {
        var target = createElement();
        elements[target].when = time;
        elements[target].what = GameplaySessionElementType.MOUSE_INPUT_START;
        elements[target].mouseX = x;
        elements[target].mouseY = y;
        elements[target].valnerelX = valnerelX;
        elements[target].valnerelY = valnerelY;
    }

    public void recordMouseExit(float time, float x, float y, float valnerelX, float valnerelY) {
        var target = createElement();
        elements[target].when = time;
        elements[target].what = GameplaySessionElementType.MOUSE_INPUT_EXIT;
        elements[target].mouseX = x;
        elements[target].mouseY = y;
        elements[target].valnerelX = valnerelX;
        elements[target].valnerelY = valnerelY;
    }

    public void recordGamePause(float time)
    {
        // Entries without a position leave the mouse and Valnerel fields as the slot held them,
        // which is zero for a slot never used before.
        var target = createElement();
        elements[target].when = time;
        elements[target].what = GameplaySessionElementType.GAME_PAUSE;
    }

    public void recordGameContinue(float time)
    {
        var target = createElement();
        elements[target].when = time;
        elements[target].what = GameplaySessionElementType.GAME_CONT;
    }

    public void recordGameStart(float time)
    {
        var target = createElement();
        elements[target].when = time;
        elements[target].what = GameplaySessionElementType.GAME_START;
    }

    public void recordGameEnd(float time)
    {
        var target = createElement();
        elements[target].when = time;
        elements[target].what = GameplaySessionElementType.GAME_END;
    }

    private string getPath()
    {
        // Built from the persistent data folder, the loaded level name and the creation time
        // formatted as yyyyMMdd-HHmmss, plus .nrec. Two sessions created in the same second for
        // the same level get the same path.
        return Application.persistentDataPath + "/"+Application.loadedLevelName + "_"+ startTime.ToString("yyyyMMdd-HHmmss") + ".nrec";
    }

    public string getBasePath()
    {
        return Application.persistentDataPath + "/";
    }

    public void save()
    {
        var path = getPath();
        try
        {
            // File.Create replaces any existing file at the path. Only an IOException is caught
            // and logged; other exceptions pass up to the caller.
            using (var stream = File.Create(path))
            {

                var writer = new BinaryWriter(stream);
                writer.Write(FILE_VERSION);
                writer.Write(used);
                for (uint i = 0; i < used; i++)
                {
                    writeElement(i, writer);
                }
                Debug.Log("GameplaySession saved to: " + path);
            }
        }catch(IOException)
        {
            Debug.LogError("Error saving file: " + path);
        }
    }

    /// <summary>
    /// Writes fields in the order readElement reads them. Changing one without the other breaks
    /// existing files.
    /// </summary>
    private void writeElement(uint i,BinaryWriter writer)
    {
        writer.Write(elements[i].when);
        writer.Write((byte)elements[i].what);
        writer.Write(elements[i].mouseX);
        writer.Write(elements[i].mouseY);
        writer.Write(elements[i].valnerelX);
        writer.Write(elements[i].valnerelY);
    }
    private void readElement(byte version, uint i, BinaryReader reader)
    {
        elements[i].when = reader.ReadSingle();
        elements[i].what = (GameplaySessionElementType)reader.ReadByte();
        elements[i].mouseX = reader.ReadSingle();
        elements[i].mouseY = reader.ReadSingle();
        elements[i].valnerelX = reader.ReadSingle();
        elements[i].valnerelY = reader.ReadSingle();
    }

    public void load(string path)
    {
        // A missing file leaves the session empty without any error message.
        used = 0;
        if (File.Exists(path))
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    var reader = new BinaryReader(stream);
                    var version = reader.ReadByte();
                    // The exception is caught below, so an old file only logs an error and leaves
                    // used at 0.
                    if (version < 2)
                    {
                        throw new IOException("Old, incompatible format");
                    }
                    uint expectedSize = reader.ReadUInt32();
                    // If the file ends early, ReadSingle throws EndOfStreamException, which is an
                    // IOException. The catch then leaves used counting every entry read so far,
                    // plus the one whose read failed.
                    for (uint i = 0; i < expectedSize; i++)
                    {
                        uint index = createElement();
                        readElement(version, index, reader);
                    }
                    if (used != expectedSize)
                    {
                        throw new IOException("used != expected");
                    }
                }
            }
            catch(IOException)
            {
                Debug.LogError("Error loading file: " + path);
            }
        }
    }
}


/// <summary>
/// Stored as a single byte, so each name's position defines its value in saved files (MOUSE_INPUT
/// is 0, GAME_END is 6). Reordering the names changes what existing recordings mean.
/// </summary>
public enum GameplaySessionElementType
{
    MOUSE_INPUT,
    MOUSE_INPUT_START,
    MOUSE_INPUT_EXIT,
    GAME_PAUSE,
    GAME_CONT,
    GAME_START,
    GAME_END,
}
