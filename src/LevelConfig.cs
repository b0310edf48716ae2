/*
 * Holds a fixed table of level descriptions and maps a level index either to its preview image or
 * to loading its scene by name. Indexes outside the table give a null image and make Load do
 * nothing.
 */
using UnityEngine;

public class LevelDescr
{
    public LevelDescr(string _Name, string _Scene, string _Image, Vector2 _Coord)
    {
        Name = _Name;
        Scene = _Scene;
        Image = _Image;
        Coord = _Coord;
        // The shorter constructor always makes a visible level.
        Hidden = false;
    }

    public LevelDescr(string _Name, string _Scene, string _Image, Vector2 _Coord, bool _Hidden)
    {
        Name = _Name;
        Scene = _Scene;
        Image = _Image;
        Coord = _Coord;
        Hidden = _Hidden;
    }

    public string Name    { get; private set; }
    public string Scene   { get; private set; }
    public string Image   { get; private set; }
    public Vector2 Coord  { get; private set; }
    public bool Hidden { get; private set; }
}

public class LevelConfig
{
    /// <summary>
    /// Array position is the level number used by GetImage, Load and the menu; the menu finds the
    /// tutorial by its Scene, not by its Name.
    /// </summary>
    private static LevelDescr[] m_Levels = new LevelDescr[]
    {
        new LevelDescr("Factory 1",  "Factory_1",  "Levels/Level0/Image", new Vector2(10, 70)), 
        new LevelDescr("Factory 2",  "Factory_2",  "Levels/Level0/Image", new Vector2(110, -20)), 
        new LevelDescr("Old City 1",  "OldCity_1",  "Levels/Level0/Image", new Vector2(-30, -50)), 
        new LevelDescr("Old City 2",  "OldCity_2",  "Levels/Level0/Image", new Vector2(-30, 50)),
        new LevelDescr("Turorial", "Tutorial", "Levels/Level0/Image", new Vector2(30, 50), true)
    };

    public static LevelDescr[] Levels
    {
        // Returns the shared array itself, so a change a caller makes to it changes the table for
        // every other caller.
        get { return m_Levels; }
    }

    public static Texture GetImage(int _Level)
    {
        if (_Level >= 0 && _Level < m_Levels.Length)
        {
            return Resources.Load(m_Levels[_Level].Image) as Texture;
        }
        return null;
    }

    public static void Load(int _Level)
    {
        if (_Level >= 0 && _Level < m_Levels.Length)
        {
            Application.LoadLevel(m_Levels[_Level].Scene);
        }
    }
}
