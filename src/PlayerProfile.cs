/*
 * Holds one player's saved progress: currencies, hero and spell levels, quest ratings, energy,
 * unlocks and a snapshot of a game in progress. The constructor sizes its arrays from
 * Game.spellInfos, Game.levelInfos and the Hero enum, so that data must be loaded before a profile
 * is created. UpdateStar works out the star total from the quest ratings.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerProfile
{
    public class ContinueInfo
    {
        public GameMode mode;
        public int totalScore;

        //Update after finishing each move
        public int goalCount;
        public int levelStep;
        public float levelTimer;
        public Difficulty difficulty;

        //Only useful to quest mode
        public int curLevel;
        public float curProgress;

        //Only useful to arcade
        public BoardPattern currentPattern;
        public int levelID = -1;
    }

    public bool isNewAccount = true;

    public bool gotStarterPack;

    public TutorialState tutorialState;

    public int star;
    public int gold;
    public int diamond;

    public bool isDoubleGold;

    public int[] heroLevel;
    public int currentHero;

    public int[] spellLevels;
    public int[] spellUsage;

    //Quest State
    public int[] questRating;
    public bool hasAD = true;

    /// <summary>
    /// These initializers read Game.MaxEnergy and the current local time when the profile is built.
    /// </summary>
    public int energy = Game.MaxEnergy;
    public long energyCheckTime = System.DateTime.Now.Ticks;

    public int unlockedQuest;
    public int rewardToGiveIndex;

    public int tutorialProgress;

    public List<int> unlockedHeroes = new List<int>();
    public List<int> unlockedSpells = new List<int>();

    public string ignoreUpdateVersion = string.Empty;

    public ContinueInfo continueInfo;

    public int arcadeHeadstartIdx = 0;

    public PlayerProfile()
    {
        // spell
        var spellCount = Game.spellInfos.Length;
        spellLevels = new int[spellCount];
        spellUsage = new int[spellCount];

        // quest
        var questCount = Game.levelInfos.Length;
        questRating = new int[questCount];
        for(int i = 0; i < questCount; ++i)
        {
            // A rating of -1 marks a quest that has not been rated yet, and it adds zero stars in
            // UpdateStar.
            questRating[i] = -1;
        }

        // hero
        var heroCount = (int)Hero.MAX_COUNT;
        // The hero count comes from the Hero enum and is not read from hero data.
        heroLevel = new int[heroCount];
    }

    public void UpdateStar()
    {
        var starCount = 0;
        for(int i = 0; i < questRating.Length; ++i)
        {
            // Each rating from 0 to 2 is worth one to three stars. For example, ratings {2, 0, -1}
            // give 3 + 1 + 0 = 4 stars.
            starCount += questRating[i] + 1;
        }

        star = starCount;
    }
}
