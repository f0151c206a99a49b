// Robot difficulty; NONE = let the game mode choose.
public enum EAI_TYPE {
    NONE = 0,
    LOW = 1,
    MIDDILE = 2,
    VERY_HARD = 3,
}
