// The game's enums, named after what the scripts, the data files and the scenes use.

// The hero is Hero; the other names scripts use for it point at the same value.
public enum ItemType
{
    NONE,
    Hero,
    Chouchou = Hero,
    Player = Hero,
    Normal = Hero,
    Empty = Hero,
    Monster,
    DistanceMonster,
    Bonus,
    Bush,
    Explosive,
    Hit,
    IceBlock,
    Wall,
}

// FxManager pools the effects by (int)fx - 1; COUNT is "no effect" for the triggers.
public enum FX
{
    None = 0,
    Nothing = 0,
    Hit,
    Death,
    Bang,
    Bush,
    FrozenBush,
    Ice,
    RockExplosion,
    ElectricCloud,
    HitFireA,
    HitFireB,
    Combo3,
    Combo4,
    Combo5,
    ComboTrailx3,
    ComboTrailx4,
    ComboTrailx5,
    TileHighlight,
    WarningHighlight,
    LevelUp,
    Stats,
    StarBurst,
    GoldBurst,
    UnlockItem,
    COUNT
}

public enum ShopItemType { Weapon, Shield, Spell }

public enum SpellName
{
    NONE,
    SPELL_HEAL,
    SPELL_HEAL2,
    SPELL_SHIELD,
    SPELL_FIREBOLT,
    SPELL_FIREBALL,
    SPELL_PUSH,
    SPELL_PUSH2,
    SPELL_ICE,
    SPELL_FROSTBLAST,
    SPELL_KB,
    SPELL_SL,
    SPELL_DEBUG_KILL,
    SPELL_DEBUG_TELEPORT,
}

// The spell book's category toggles map to (SpellType)(i + 1); None shows every spell.
public enum SpellType { None, Attack, Defense, Utility }

public enum LegendaryType { KB_Sword, KB_Shield, SL_Sword, SL_Shield }

// One asset bundle per chapter, named after the lower-cased value.
public enum ChapterBundle { Chapter0, Chapter1, Chapter2 }

public enum PositionTarget { Center, Left, Right, Up, Down }

// What ShaoLu's shards put in Game.BackgroundItemsByPos: Empty is the flat ground's height, IceShard blocks moves.
public enum BackgroundType { Empty, IceShard }
