/*
 * A Unity component for one point on the world map. Inspector fields set its game state,
 * neighbouring points, storyline link, a point to make available, texts and dialogue. Runtime
 * fields hold its open, locked or closed state, a replay value and three star flags. Links turns
 * the Inspector list into a lookup by game state the first time it is read, and Stars counts the
 * reached flags. GeneratePersistenceData and PopulatePersistenceData move the runtime progress to
 * and from a string dictionary under matching keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapPointDomain : MonoBehaviour
{
    public enum MapPointState
    {
        Open,
        Locked,
        Closed
    }

    [SerializeField]
    [Header("Main Setup:")]
    private GameState.STATE gameState;

    [SerializeField]
    private bool needKeysToUnlock;

    [SerializeField]
    private List<MapPointDomain> inspectorLinks;

    [SerializeField]
    [Space(10)]
    private MapPointDomain storylineLink;

    [SerializeField]
    private MapPointDomain makeAvailableMapPoint;

    [SerializeField]
    [Header("Main Setup:")]
    private string title;

    [SerializeField]
    private string subtitle;

    [SerializeField]
    [Multiline]
    private string description;

    [SerializeField]
    [Header("Index used in the linear search.:")]
    private int indexForLinearSearch;

    [SerializeField]
    [Header("World Map Dialogue")]
    private WorldMapManager.DialogLineStruct[] dialogue;

    private MapPointState mapPointState;
    private bool firstStarReached;
    private bool secondStarReached;
    private bool thirdStarReached;

    private int replay;

    /// <summary>
    /// Built by the Links getter on first read and then kept, so later edits to inspectorLinks do
    /// not show up in it.
    /// </summary>
    private Dictionary<GameState.STATE, MapPointDomain> links;

    #region Properties

    public List<MapPointDomain> InspectorLinks
    {
        get
        {
            return inspectorLinks;
        }
    }

    public Dictionary<GameState.STATE, MapPointDomain> Links
    {
        get
        {
            // Two linked points with the same GameState make Dictionary.Add throw
            // ArgumentException, and a null entry throws when its GameState is read. Because links
            // is assigned before it is filled, an exception midway leaves a partial dictionary
            // that later reads return as is.
            if (links == null)
            {
                links = new Dictionary<GameState.STATE, MapPointDomain>();

                this.inspectorLinks.ForEach(item =>
               {
                   links.Add(item.GameState, item);
               });
            }

            return links;
        }
    }

    public GameState.STATE GameState
    {
        get { return gameState; }
    }

    public MapPointDomain StorylineLink
    {
        get { return storylineLink; }
    }

    public string Title
    {
        get { return title; }
    }

    public string Subtitle
    {
        get { return subtitle; }
    }

    public string Description
    {
        get { return description; }
    }

    public int IndexForLinearSearch
    {
        get { return indexForLinearSearch; }
    }

    public int Replay
    {
        get
        {
            return replay;
        }
        set
        {
            replay = value;
        }
    }

    /// <summary>
    /// Ranges from 0 to 3, one per reached flag regardless of which: first and third reached gives
    /// 2.
    /// </summary>
    public int Stars
    {
        get
        {
            int total = 0;

            if (this.firstStarReached)
            {
                total++;
            }

            if (this.secondStarReached)
            {
                total++;
            }

            if (this.thirdStarReached)
            {
                total++;
            }

            return total;
        }
    }

    public bool NeedKeysToUnlock
    {
        get { return needKeysToUnlock; }
    }

    public MapPointState MapPointStatePropertie
    {
        get { return mapPointState; }
        set { mapPointState = value; }
    }

    public MapPointDomain MakeAvailableMapPoint
    {
        get { return makeAvailableMapPoint; }
    }

    public bool FirstStarReached
    {
        get { return firstStarReached; }
        set { firstStarReached = value; }
    }

    public bool SecondStarReached
    {
        get { return secondStarReached; }
        set { secondStarReached = value; }
    }

    public bool ThirdStarReached
    {
        get { return thirdStarReached; }
        set { thirdStarReached = value; }
    }

    public WorldMapManager.DialogLineStruct[] Dialogue
    {
        get { return dialogue; }
        set { dialogue = value; }
    }

    #endregion Properties

    #region All logic

    /// <summary>
    /// Values are stored as strings: the game state via EnumUtils.ParseToString, the map point
    /// state as its enum name, for example "Locked", and the booleans as "True" or "False".
    /// PopulatePersistenceData reads back the same key strings exactly as written, so any key must
    /// change in both methods together.
    /// </summary>
    public Dictionary<string, string> GeneratePersistenceData()
    {
        var data = new Dictionary<string, string>();

        data.Add("gameState", EnumUtils.ParseToString<GameState.STATE>(this.gameState));
        data.Add("mapPointState", Convert.ToString(this.MapPointStatePropertie));
        data.Add("replay", this.replay.ToString());
        data.Add("fristStarReached", this.firstStarReached.ToString());
        data.Add("secondStarReached", this.secondStarReached.ToString());
        data.Add("thirdStarReached", this.thirdStarReached.ToString());

        return data;
    }

    /// <summary>
    /// Restores every generated value except gameState, which keeps its Inspector setting. Missing
    /// keys and unparsable text are handled inside DictionaryUtils.SafeCastSelectValue.
    /// </summary>
    public void PopulatePersistenceData(Dictionary<string, string> data)
    {
        this.MapPointStatePropertie = DictionaryUtils.SafeCastSelectValue<MapPointState, string>(data, "mapPointState");
        this.Replay = DictionaryUtils.SafeCastSelectValue<int, string>(data, "replay");
        this.firstStarReached = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "fristStarReached");
        this.secondStarReached = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "secondStarReached");
        this.thirdStarReached = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "thirdStarReached");
    }

    #endregion All logic
}
