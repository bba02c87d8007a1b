// Enums the game uses that are not declared in any other file; their order is the ids that
// data and saves store.
public enum Hero { Boopon, Eira, Molika, Cleola, TheFool, MAX_COUNT }

public enum CurrencyType { Gold, Diamond }

public enum GridAttr { None = 0, Jail, Stone }

public enum ArmorType { None = 0, Lock, Shield }

public enum Purchase { DoubleGold, SmallDiamond, MediumDiamond, BigDiamond, MegaDiamond, SmallGold, MediumGold, BigGold, StarterPack, ProgressPack, ValuePack }

public enum SpellType { None = -1, empty = 0, ShieldUp, Broom, Shuffle, HighValueUp, LowValueUp }

public enum BlockerType { None = 0, Wood, Mud }

public enum TutorialState { PrepareGuide = 0, AllDone }

public enum TickType { Time = 0, Step }

public enum GoalType { GetScore, ClearAnyCoins, SpawnAnyCoins, ClearAll, ClearLock, ClearShield, ClearWood, ClearSpecificCoin, SpawnSpecificCoin, Survival }

public enum DropItemType { Bomb, Eliminate }

public enum Difficulty { Normal = 0 }

public enum ItemType { None = 0, Coin, Blocker, DropItem }

public enum GameMode { Quest, Arcade, Normal }

public enum UpgradeType { HeroUpgrade, SpellUpgrade }
